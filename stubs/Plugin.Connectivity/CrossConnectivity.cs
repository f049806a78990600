// Stand-in for Plugin.Connectivity: CrossConnectivity.Current reports connected unless the host or
// a test calls SetConnected(false); a change raises ConnectivityChanged.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Connectivity _current = new Connectivity();

        public static IConnectivity Current => _current;

        public static void SetConnected(bool isConnected)
        {
            _current.Set(isConnected);
        }

        private sealed class Connectivity : IConnectivity
        {
            private readonly object _lock = new object();
            /// <summary>
            /// Starts at true and never asks the machine's network, unlike the plugin, which reads
            /// the platform's connectivity.
            /// </summary>
            private bool _isConnected = true;

            public bool IsConnected
            {
                get { lock (_lock) { return _isConnected; } }
            }

            public event ConnectivityChangedEventHandler ConnectivityChanged;

            public void Set(bool isConnected)
            {
                lock (_lock)
                {
                    if (_isConnected == isConnected)
                    {
                        return;
                    }

                    _isConnected = isConnected;
                }

                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
            }
        }
    }
}
