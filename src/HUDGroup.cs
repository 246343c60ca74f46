namespace BrireLor
{
    /// <summary>
    /// The HUD's areas that HUDManager.DisplayUIGroup shows for a while.
    /// </summary>
    public enum HUDGroup
    {
        NotificationArea,
        BigNotificationArea
    }
}
