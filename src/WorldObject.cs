using System;

namespace BrireLor
{
    /// <summary>
    /// A world object as a save file holds it: which template it comes from (one of the three
    /// keys), its instance ID and where it stands.
    /// </summary>
    [Serializable]
    public class WorldObject
    {
        public string WorldObjectInstanceID;
        public string FriendlyName;
        public string DroppableKey;
        public string StationKey;
        public string ArchitectureKey;
        public float PositionX, PositionY, PositionZ;
        public float RotationX, RotationY, RotationZ;
    }
}
