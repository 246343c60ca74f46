/*
 * A list row that, on Activate, makes its item the manager's selection and uses it through
 * ActivateItem.
 */
using UnityEngine;

namespace BrireLor
{
    public class InventoryRow : MonoBehaviour
    {
        public InventoryManager InventoryManager;
        public int ItemID;

        void Start()
        {
        }

        void Update()
        {
        }

        public void Activate()
        {
            InventoryManager.SelectedItemID = ItemID;
            InventoryManager.ActivateItem();
        }
    }
}
