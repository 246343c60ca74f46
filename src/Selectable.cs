/*
 * Something in the world the player can interact with. Activate with an InventoryManager either
 * picks the object up as ItemAmount of ItemID, or, when a Container is set, opens the transfer
 * menu on it. With a null manager it only invokes OnInteract.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BrireLor
{
    public class Selectable : MonoBehaviour
    {
        public string InstanceID;
        public string DroppableKey;
        public string StationKey;
        public string ArchitectureKey;
        public int ItemID;
        public int ItemAmount;
        public Sprite Icon;
        public string Name = "Selectable";
        public string Interaction = "Interact with";
        public UnityEvent OnInteract;
        public Container Container;
        public bool Danger = false;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Activate(InventoryManager inventoryManager)
        {
            if (inventoryManager != null)
            {
                if (Container == null)
                {
                    // The instance is removed from both InstanceManager collections so it is no
                    // longer tracked before the object is destroyed.
                    inventoryManager.InstanceManager.WorldObjectInstances.Remove(inventoryManager.InstanceManager.GetWorldObjectInstanceByID(InstanceID));
                    inventoryManager.InstanceManager.WorldObjectInstanceIDs.Remove(InstanceID);
                    inventoryManager.SelectedItemID = ItemID;
                    // The pickup's amount is lent to SelectedAmount for the AddItem call, then set
                    // back to 1 for later menu actions.
                    inventoryManager.SelectedAmount = ItemAmount;
                    inventoryManager.AddItem();
                    inventoryManager.SelectedAmount = 1;
                    Destroy(gameObject);
                }
                else
                {
                    inventoryManager.OpenTransferMenu(Container);
                }
            }
            else
            {
                if (OnInteract != null) { OnInteract.Invoke(); }
            }
        }
    }
}
