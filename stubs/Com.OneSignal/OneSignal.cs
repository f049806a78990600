// Stand-in for Com.OneSignal (a push service, not reachable here): the init chain keeps the
// handlers, IdsAvailable reports this install's id (a GUID kept in $CYRETO_DATA_DIR/onesignal.id,
// default <LocalApplicationData>/CyreTo) with no push token, and Receive/Open let the host or a test
// deliver a notification to the handlers.
using System;
using System.IO;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
    public sealed class OneSignal
    {
        private static readonly object _lock = new object();

        private NotificationReceived _notificationReceived;
        private NotificationOpened _notificationOpened;

        public static OneSignal Current { get; } = new OneSignal();

        /// <summary>
        /// The app id is ignored and nothing registers with OneSignal's service, unlike the SDK,
        /// where StartInit's app id names the app the device subscribes under.
        /// </summary>
        public Builder StartInit(string appId)
        {
            return new Builder(this);
        }

        public void IdsAvailable(IdsAvailableCallback callback)
        {
            string id;

            lock (_lock)
            {
                var dataDir = Environment.GetEnvironmentVariable("CYRETO_DATA_DIR");

                if (string.IsNullOrEmpty(dataDir))
                {
                    dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyreTo");
                }

                var path = Path.Combine(dataDir, "onesignal.id");

                if (File.Exists(path))
                {
                    id = File.ReadAllText(path).Trim();
                }
                else
                {
                    id = Guid.NewGuid().ToString();
                    Directory.CreateDirectory(dataDir);
                    File.WriteAllText(path, id);
                }
            }

            callback(id, null);
        }

        public void Receive(OSNotification notification)
        {
            _notificationReceived?.Invoke(notification);
        }

        public void Open(OSNotificationOpenedResult result)
        {
            _notificationOpened?.Invoke(result);
        }

        public sealed class Builder
        {
            private readonly OneSignal _oneSignal;
            private NotificationReceived _notificationReceived;
            private NotificationOpened _notificationOpened;

            internal Builder(OneSignal oneSignal)
            {
                _oneSignal = oneSignal;
            }

            public Builder HandleNotificationReceived(NotificationReceived handler)
            {
                _notificationReceived = handler;
                return this;
            }

            public Builder HandleNotificationOpened(NotificationOpened handler)
            {
                _notificationOpened = handler;
                return this;
            }

            public void EndInit()
            {
                _oneSignal._notificationReceived = _notificationReceived;
                _oneSignal._notificationOpened = _notificationOpened;
            }
        }
    }
}
