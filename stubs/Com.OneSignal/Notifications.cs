// Stand-in for Com.OneSignal.Abstractions: the notification types and callbacks the app's push
// handlers take.
using System.Collections.Generic;

namespace Com.OneSignal.Abstractions
{
    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class OSNotification
    {
        public enum DisplayType
        {
            None,
            InAppAlert,
            Notification
        }

        public OSNotificationPayload payload;
        public DisplayType displayType;
    }

    /// <summary>
    /// Keeps only title, body and additionalData of the many fields OneSignal's payload carries.
    /// </summary>
    public class OSNotificationPayload
    {
        public string title;
        public string body;
        public Dictionary<string, object> additionalData;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
        public OSNotificationAction action;
    }

    public class OSNotificationAction
    {
        public string actionID;
    }
}
