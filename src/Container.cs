using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Holds items as item ID to amount; rows are shown in the dictionary's order.
    /// </summary>
    public class Container : MonoBehaviour
    {
        public string Name = "Container";
        public Dictionary<int, int> Contents = new Dictionary<int, int>();
        public InventoryManager InventoryManager;

        public void AddItem(int id, int amount)
        {
            Contents[id] = Contents.ContainsKey(id) ? Contents[id] + amount : amount;
        }

        /// <summary>
        /// The entry goes at zero; an owner's manager is given so that an item that leaves it is
        /// no longer worn. A chest that gives passes null.
        /// </summary>
        public void RemoveItem(int id, int amount, InventoryManager manager)
        {
            if (!Contents.ContainsKey(id)) { return; }
            Contents[id] -= amount;
            if (Contents[id] <= 0)
            {
                Contents.Remove(id);
                if (manager != null && System.Array.IndexOf(manager.ApparrelManager.CurrentlyActiveIDs, id) >= 0)
                {
                    manager.GetItemByID(id).GetComponent<InventoryItem>().Activate(manager.ApparrelManager);
                }
            }
        }

        /// <summary>
        /// The item ID at that row, or 0, "nothing selected", when there is no such row.
        /// </summary>
        public int GetIDByOwnedIndex(int index)
        {
            int i = 0;
            foreach (int id in Contents.Keys)
            {
                if (i == index) { return id; }
                i++;
            }
            return 0;
        }
    }
}
