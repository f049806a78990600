using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Host;
using Android.OS;
using CyreTo.Constants;
using CyreTo.Models;
using CyreTo.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreTo.Tests
{
    /// <summary>
    /// One shop server for the test run, on a port chosen before the app reads its settings
    /// (ApiConstants reads CYRETO_SHOP_URL and the other bases once per process).
    /// </summary>
    public static class Shop
    {
        private static readonly Lazy<ShopServer.Server> _server = new Lazy<ShopServer.Server>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = ShopServer.Server.StartAsync(port).GetAwaiter().GetResult();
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

        /// <summary>The number of the control shown before the first place <paramref name="text"/> appears.</summary>
        protected int Number(string text)
        {
            string screen = Screen.Render();
            foreach (string line in screen.Split('\n'))
            {
                int at = line.IndexOf(text, StringComparison.Ordinal);
                if (at < 0)
                {
                    continue;
                }
                Match number = Regex.Matches(line.Substring(0, at + text.Length), @"\[(\d+)\]").LastOrDefault();
                if (number != null)
                {
                    return int.Parse(number.Groups[1].Value);
                }
            }
            throw new Xunit.Sdk.XunitException($"No control shows \"{text}\" on:\n{screen}");
        }

        protected Task Tap(string text) => Screen.Run("tap " + Number(text));

        protected Task Type(string text, string value) => Screen.Run($"type {Number(text)} {value}");

        protected Task Toggle(string text) => Screen.Run("toggle " + Number(text));

        protected Task Pick(string text, int index) => Screen.Run($"pick {Number(text)} {index}");

        protected Task Back() => Screen.Run("back");

        protected async Task Shows(string text, int seconds = 10)
        {
            Assert.True(await Screen.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"\"{text}\" not shown on:\n{Screen.Render()}");
        }
    }
}
