// Stand-in for Plugin.Messaging: the phone dialer hands "tel:<number>" to Device.OpenUri, which the
// Android host shows as one line on the device screen; no call is made.
using System;
using Xamarin.Forms;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public sealed class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public sealed class PhoneDialer
    {
        public void MakePhoneCall(string number)
        {
#pragma warning disable CS0618 // Device.OpenUri is the hand-over point the Android host shows
            Device.OpenUri(new Uri("tel:" + number));
#pragma warning restore CS0618
        }
    }
}
