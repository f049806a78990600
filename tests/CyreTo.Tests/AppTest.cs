using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Host;
using Android.OS;
using CyreTo.Constants;
using CyreTo.Models;
using CyreTo.Services;
using Xunit;
using R = CyreTo.AppResources.Resources;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreTo.Tests
{
    /// <summary>
    /// One shop server for the test run, on a free port; its address is set for the app before the
    /// first launch (ApiConstants reads CYRETO_SHOP_URL and the other bases once per process).
    /// </summary>
    public static class Shop
    {
        private static readonly Lazy<ShopServer.Server> _server = new Lazy<ShopServer.Server>(() =>
        {
            var server = ShopServer.Server.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("CYRETO_SHOP_URL", server.BaseUrl);
            Environment.SetEnvironmentVariable("CYRETO_PAYMENT_URL", server.BaseUrl);
            Environment.SetEnvironmentVariable("CYRETO_COUNTRY_URL", server.BaseUrl);
            return server;
        });

        public static ShopServer.Server Server => _server.Value;

        public static ShopServer.Store Store => Server.Store;
    }

    /// <summary>
    /// Base of the tests that run the app: each test starts on a fresh phone (its own data folder)
    /// through the Android stand-in, against the shop server, and drives it through the screen.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        /// <summary>The shop's demo customer, who has orders.</summary>
        protected const string DemoEmail = "demo@shop.example";

        protected const string DemoPassword = "Demo@1234";

        /// <summary>The password of the customers <see cref="NewCustomer"/> adds.</summary>
        protected const string CustomerPassword = "Secret@123";

        protected Screen Screen { get; private set; }

        protected string DataFolder { get; private set; }

        protected static ShopServer.Store Store => Shop.Store;

        public virtual async Task InitializeAsync()
        {
            _ = Shop.Server;
            // The test host polls its parent process every 100 ms on the thread pool, which the
            // screen's default 200 ms of quiet never outlasts: each command would wait 10 s.
            Screen.Quiet = TimeSpan.FromMilliseconds(80);
            DataFolder = Path.Combine(Path.GetTempPath(), "cyreto-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("CYRETO_DATA_DIR", DataFolder);
            await Launch();
        }

        public async Task DisposeAsync()
        {
            await Screen.Close();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Starts the app as a new process would, keeping the phone's data folder.</summary>
        protected async Task Launch(Bundle extras = null)
        {
            if (Screen != null)
            {
                await Screen.Close();
            }
            ForgetProcessState();
            Screen = await Screen.Launch(typeof(CyreTo.Droid.MainActivity).Assembly, extras);
            Assert.True(await Screen.WaitFor("[", TimeSpan.FromSeconds(20)), Screen.Render());
        }

        /// <summary>The app's static state, which a new process would start without.</summary>
        private static void ForgetProcessState()
        {
            Global.ParentChildCategoryList = null;
            Global.IsCartUpdated = false;
            Global.SolutionItem = null;
            Global.GuestAddress = null;
            Global.AdminToken = "";
            Global.UserProfile = null;
            Global.CartCountFirstLoad = "0";
            Global.GuestQuoteID = "";
            Global.FromBack = false;
            Global.TempUserPaymentEmail = null;
            Global.TempUserAddressId = 0;
            Global.IsAskedForUpdate = false;
            Global.IsTabDetailsPage = false;
            Global.IsPaymentFinished = false;
            typeof(Global).GetProperty(nameof(Global.NotificationToken)).SetValue(null, null);
            Helper.StoreLanguage = null;
            Helper.ChangeLanguageFlag = false;
            Helper.CancelCachingAfterLanguChanged = false;
            Helper.CurrentCurrency = null;
            Helper.CurrentRate = 0;
            ApiConstants.AllowNotification = false;
            ApiConstants.itemListWishList = new System.Collections.Generic.List<Item>();
            ApiConstants.UserItemListWishList = new System.Collections.Generic.List<Item>();
            ApiConstants.itemListCartList = new System.Collections.Generic.List<Item>();
        }

        protected string Text => Screen.Render();

        /// <summary>
        /// The number of the control shown before <paramref name="text"/> on its line: the first
        /// such line, or with <paramref name="after"/>, the first from the line showing that on.
        /// </summary>
        protected int Number(string text, string after = null)
        {
            string screen = Screen.Render();
            string[] lines = screen.Split('\n');
            int start = after == null ? 0 : Array.FindIndex(lines, l => l.Contains(after, StringComparison.Ordinal));
            for (int i = start; start >= 0 && i < lines.Length; i++)
            {
                int at = lines[i].IndexOf(text, StringComparison.Ordinal);
                if (at < 0)
                {
                    continue;
                }
                Match number = Regex.Matches(lines[i].Substring(0, at + text.Length), @"\[(\d+)\]").LastOrDefault();
                if (number != null)
                {
                    return int.Parse(number.Groups[1].Value);
                }
            }
            string where = after == null ? "" : $" from the line showing \"{after}\"";
            throw new Xunit.Sdk.XunitException($"No control shows \"{text}\"{where} on:\n{screen}");
        }

        protected Task Tap(string text) => Screen.Run("tap " + Number(text));

        /// <summary>Taps the first control showing <paramref name="text"/> from the line showing <paramref name="anchor"/> on.</summary>
        protected Task TapAfter(string anchor, string text) => Screen.Run("tap " + Number(text, anchor));

        protected Task Type(string text, string value) => Screen.Run($"type {Number(text)} {value}");

        protected Task Toggle(string text) => Screen.Run("toggle " + Number(text));

        protected Task Pick(string text, int index) => Screen.Run($"pick {Number(text)} {index}");

        protected Task Back() => Screen.Run("back");

        protected async Task Shows(string text, int seconds = 10)
        {
            Assert.True(await Screen.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"\"{text}\" not shown on:\n{Screen.Render()}");
        }

        /// <summary>Waits for the dialog showing <paramref name="message"/> and answers it with its OK button.</summary>
        protected async Task Dismiss(string message)
        {
            await Shows(message);
            await Tap("[ " + R.OK);
        }

        /// <summary>Opens the drawer and taps <paramref name="item"/>.</summary>
        protected async Task Menu(string item)
        {
            await Tap("nav_bar_hamburg");
            await Tap(item);
        }

        /// <summary>
        /// Signs in on the login page, opened from the drawer or, with
        /// <paramref name="fromProfileTab"/>, from the profile tab's link.
        /// </summary>
        protected async Task SignIn(string email, string password = CustomerPassword, bool fromProfileTab = false)
        {
            if (fromProfileTab)
            {
                await Tap(R.PROFILE);
                await Tap(R.LoginHereOrCreateNewAccount);
            }
            else
            {
                await Menu(R.menuSIGNIN);
            }
            await Type(R.Email, email);
            await Type("Entry : ", password);
            await Tap("[ " + R.menuSIGNIN);
        }

        /// <summary>Home's contact lenses, then their daily lenses list.</summary>
        protected async Task OpenDailyLenses()
        {
            await Shows("contact-lenses.jpg");
            await Tap("contact-lenses.jpg");
            await Tap("daily.jpg");
        }

        // ---- the shop's data ----

        /// <summary>An e-mail address no customer or order of the shop has yet.</summary>
        protected static string NewEmail(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10) + "@shop.example";

        /// <summary>
        /// A customer of the shop (Mona Saleh) with no orders or cart, and with no address or,
        /// with <paramref name="withAddress"/>, one saved (default) address in Jeddah.
        /// </summary>
        protected static ShopServer.Customer NewCustomer(bool withAddress = false)
        {
            lock (Store.Sync)
            {
                var customer = new ShopServer.Customer
                {
                    Id = Store.NextId(), Email = NewEmail("c"), Password = CustomerPassword, Firstname = "Mona", Lastname = "Saleh", Created = ShopServer.Store.Now
                };
                if (withAddress)
                {
                    var address = new ShopServer.Address
                    {
                        Id = Store.NextId(), Firstname = "Mona", Lastname = "Saleh", Telephone = "00966 555000111",
                        Street = { "Tahlia Street 5" }, City = "Jeddah", RegionId = 602, Region = "Makkah", Postcode = "23434", CountryId = "SA"
                    };
                    customer.Addresses.Add(address);
                    customer.DefaultBilling = address.Id;
                    customer.DefaultShipping = address.Id;
                }
                Store.Customers.Add(customer);
                return customer;
            }
        }

        protected static ShopServer.Customer CustomerOf(string email)
        {
            lock (Store.Sync)
            {
                return Store.Customers.Single(c => c.Email == email);
            }
        }

        /// <summary>The shop's cart of this phone's guest (there must be exactly one).</summary>
        protected static ShopServer.Cart GuestCart()
        {
            lock (Store.Sync)
            {
                return Store.Carts.Single(c => c.Masked == Global.GuestQuoteID);
            }
        }
    }
}
