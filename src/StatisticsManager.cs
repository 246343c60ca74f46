using System;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Holds an actor's stats, its voice and its inventory, and brings stamina back each frame.
    /// </summary>
    public class StatisticsManager : MonoBehaviour
    {
        public Statistics Stats = new Statistics();
        public AudioSource AudioSource;
        public InventoryManager Inventory;

        /// <summary>
        /// Lowers stamina by the whole amount, even below 0, so that what is overspent is still
        /// spent after the next frame's recovery; when it runs out and staggerWhenSpent is set, the
        /// actor is staggered.
        /// </summary>
        public void ExpendStamina(float amount, bool staggerWhenSpent)
        {
            Stats.Stamina -= amount;
            if (staggerWhenSpent && Stats.Stamina <= 0) { Stats.Staggered = true; }
        }

        // Update is called once per frame
        void Update()
        {
            Stats.Stamina = Math.Min(Stats.MaxStamina, Stats.Stamina + Stats.StaminaRecoveryRate);
        }
    }
}
