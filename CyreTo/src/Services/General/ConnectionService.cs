/*
 * Reports the device's network state by forwarding the connected flag and change-event
 * subscriptions to the connectivity plugin's shared instance, so handlers attach to that plugin
 * directly.
 */
using CyreTo.Contracts.Services.General;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace CyreTo.Services.General
{
    public class ConnectionService : IConnectionService
    {
        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        public event ConnectivityChangedEventHandler ConnectivityChanged
        {
            add { CrossConnectivity.Current.ConnectivityChanged += value; }
            remove { CrossConnectivity.Current.ConnectivityChanged -= value; }
        }
    }
}
