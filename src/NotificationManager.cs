/*
 * Sends notices to the HUD. Unless debug is set, a big notice shows the big area; any other notice
 * stores its text on the HUD and shows the normal area. Both pass 2.0 as DisplayUIGroup's second
 * argument.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrireLor
{
    public class NotificationManager : MonoBehaviour
    {
        public HUDManager hudManager;

        public void Notify(string notificationText, string subtext = "", bool bigNotification = false, bool debug = false)
        {
            if (debug == false)
            {
                if (bigNotification == true)
                {
                    hudManager.DisplayUIGroup(HUDGroup.BigNotificationArea, 2.0f);
                }
                else
                {
                    hudManager.Notification = notificationText;
                    hudManager.DisplayUIGroup(HUDGroup.NotificationArea, 2.0f);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
