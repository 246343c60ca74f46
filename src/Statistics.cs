using System;

namespace BrireLor
{
    /// <summary>
    /// An actor's saved stats; a new instance is a new game's player, named as MetaData's default
    /// "Player Character".
    /// </summary>
    [Serializable]
    public class Statistics
    {
        public string FirstName = "Player";
        public string LastName = "Character";
        public string ActorInstanceID;
        public int Level = 1;
        public int Gold = 0;
        public float Health = 100f;
        public float MaxHealth = 100f;
        public float Stamina = 100f;
        public float MaxStamina = 100f;
        public float Magic = 100f;
        public float MaxMagic = 100f;
        public float CarryWeight = 0f;
        public float MaxCarryWeight = 100f;
        // Both are per frame: stamina comes back by the recovery rate, and a sprint spends the cost.
        public float StaminaRecoveryRate = 0.1f;
        public float SprintCost = 0.5f;
        public bool Alive = true;
        public bool Staggered = false;
        public bool IsPlayer = false;
    }
}
