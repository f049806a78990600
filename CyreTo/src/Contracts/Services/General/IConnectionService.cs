/*
 * Reports current connectivity and exposes the plugin's ConnectivityChanged event.
 */
using Plugin.Connectivity.Abstractions;

namespace CyreTo.Contracts.Services.General
{
    public interface IConnectionService
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
