using CyreTo.Contracts.Services.General;
using Plugin.Messaging;

namespace CyreTo.Services.General
{
    /// <summary>
    /// Calls the shop's customer service number through the phone dialer.
    /// </summary>
    public class PhoneService : IPhoneService
    {
        private const string ShopPhoneNumber = "920000000";

        public void MakePhoneCall()
        {
            CrossMessaging.Current.PhoneDialer.MakePhoneCall(ShopPhoneNumber);
        }
    }
}
