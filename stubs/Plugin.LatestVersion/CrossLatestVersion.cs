// Stand-in for Plugin.LatestVersion (the app store): OpenAppInStore hands
// "market://details?id=<package>" to Device.OpenUri, which the Android host shows as one line on
// the device screen; nothing is opened. The package is the running Application's namespace.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static LatestVersion Current { get; } = new LatestVersion();
    }

    public sealed class LatestVersion
    {
        public Task OpenAppInStore()
        {
#pragma warning disable CS0618 // Device.OpenUri is the hand-over point the Android host shows
            Device.OpenUri(new Uri("market://details?id=" + Application.Current?.GetType().Namespace));
#pragma warning restore CS0618
            return Task.CompletedTask;
        }
    }
}
