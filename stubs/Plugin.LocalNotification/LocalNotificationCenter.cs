// Stand-in for Plugin.LocalNotification (LocalNotificationCenter, NotificationActionEventArgs): no notifications
// are shown here; the host reports a tap on one with LocalNotificationCenter.Current.ReportTap().
using Plugin.LocalNotification.EventArgs;

namespace Plugin.LocalNotification.EventArgs
{
    /// <summary>
    /// What the user did with a notification.
    /// </summary>
    public class NotificationActionEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whether the notification itself was tapped.
        /// </summary>
        public bool IsTapped { get; set; }
    }

    /// <summary>
    /// Handles a notification action.
    /// </summary>
    public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);
}

namespace Plugin.LocalNotification
{
    /// <summary>
    /// The device's local notifications.
    /// </summary>
    public class NotificationService
    {
        /// <summary>
        /// Raised when the user taps a notification.
        /// </summary>
        public event NotificationActionTappedEventHandler NotificationActionTapped;

        /// <summary>
        /// Host hook: the user tapped a notification.
        /// </summary>
        public void ReportTap()
        {
            NotificationActionTapped?.Invoke(new NotificationActionEventArgs { IsTapped = true });
        }
    }

    /// <summary>
    /// Gives the notification service.
    /// </summary>
    public static class LocalNotificationCenter
    {
        /// <summary>
        /// The notification service of this device.
        /// </summary>
        public static NotificationService Current { get; } = new NotificationService();
    }
}
