using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Knows the current player instance and the calendar, and connects the player to the running
    /// game: its Motor, InventoryManager and StatisticsManager run only while connected.
    /// </summary>
    public class RuntimeManager : MonoBehaviour
    {
        public GameObject PlayerActorInstance;
        public Calendar Calendar;

        public void PopulateReferences()
        {
            SetPlayerConnected(true);
        }

        public void DePopulateReferences()
        {
            SetPlayerConnected(false);
        }

        // With no player yet, or one that has been destroyed, there is nothing to connect.
        void SetPlayerConnected(bool connected)
        {
            if (!PlayerActorInstance) { return; }
            PlayerActorInstance.GetComponentInChildren<Motor>().enabled = connected;
            PlayerActorInstance.GetComponentInChildren<InventoryManager>().enabled = connected;
            PlayerActorInstance.GetComponentInChildren<StatisticsManager>().enabled = connected;
        }
    }
}
