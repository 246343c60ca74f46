using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// One item's data, as a child of the ItemDictionary; DroppableKey names its world template.
    /// </summary>
    public class InventoryItem : MonoBehaviour
    {
        public int ID;
        public string FriendlyName;
        public string Description;
        public string[] Effects = new string[0];
        public float PhysicalWeight;
        public int MonetaryValue;
        public int PhysicalCondition;
        public int MaxPhysicalCondition;
        public string DroppableKey;

        /// <summary>
        /// Puts the item on or takes it off. A new array is assigned, so an array handed to the
        /// manager by its caller is never changed.
        /// </summary>
        public void Activate(ApparrelManager apparrelManager)
        {
            List<int> ids = new List<int>(apparrelManager.CurrentlyActiveIDs);
            if (!ids.Remove(ID)) { ids.Add(ID); }
            apparrelManager.CurrentlyActiveIDs = ids.ToArray();
            apparrelManager.UpdateApparrel();
        }
    }
}
