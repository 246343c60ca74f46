using UnityEngine;
using UnityEngine.UI;

namespace BrireLor
{
    /// <summary>
    /// The player's HUD: UIWrapper is its root, and each HUDGroup has an area that DisplayUIGroup
    /// shows for a number of seconds of game time.
    /// </summary>
    public class HUDManager : MonoBehaviour
    {
        public GameObject UIWrapper;
        public GameObject NotificationArea;
        public GameObject BigNotificationArea;
        public Text NotificationLabel;
        public string Notification;

        // Seconds left for each group's area, by HUDGroup
        float[] groupSecondsLeft = new float[2];

        public void DisplayUIGroup(HUDGroup group, float seconds)
        {
            NotificationLabel.text = Notification;
            groupSecondsLeft[(int)group] = seconds;
            GroupArea(group).SetActive(true);
        }

        // Update is called once per frame
        void Update()
        {
            foreach (HUDGroup group in new[] { HUDGroup.NotificationArea, HUDGroup.BigNotificationArea })
            {
                if (groupSecondsLeft[(int)group] > 0)
                {
                    groupSecondsLeft[(int)group] -= Time.deltaTime;
                    if (groupSecondsLeft[(int)group] <= 0) { GroupArea(group).SetActive(false); }
                }
            }
        }

        GameObject GroupArea(HUDGroup group)
        {
            return group == HUDGroup.NotificationArea ? NotificationArea : BigNotificationArea;
        }
    }
}
