/*
 * Drives the running app through the base class's helpers (tap, type, pick, toggle, dismiss a
 * dialog, wait for text) and then checks the shop server's records through Store, taking lock
 * (Store.Sync) around reads and edits of its customers and carts. Most tests start from a fresh
 * customer made by NewCustomer, so they share no account. The order tests use the demo customer's
 * orders and shipments instead, and the two tests that change shared state (a shipment's carrier,
 * the connection) restore it in a finally block. The nested Requests class records the app's
 * HttpClient requests, so a test can check which requests overlapped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;
using R = CyreTo.AppResources.Resources;

namespace CyreTo.Tests
{
    /// <summary>Jobs 21 to 36: the account, the settings and the shop's content pages.</summary>
    public class AccountAndSettingsTests : AppTest
    {
        /// <summary>
        /// The guest cart ends up with eight lines: the first is added by tapping in the app and
        /// the other seven are put straight into the server's guest cart. Signing in must move all
        /// of them into the account.
        /// </summary>
        [Fact]
        public async Task SignInMovesTheGuestCartIntoTheAccount()
        {
            string email = NewCustomer().Email;
            await OpenDailyLenses();
            await Tap("add_to_cart2");
            await Back();
            await Back();
            // Kept in SKU order, because the final assertion sorts the account's lines by SKU
            // before comparing. Skip(1) leaves out the first line, which the tap above already put
            // in the cart.
            var lines = new[] { ("ACU-MOIST-30", 1), ("AOSEPT-360", 1), ("BIOTRUE-300", 1), ("EYE-DROPS", 1), ("LENS-CASE", 1), ("RENU-120", 2), ("SYSTANE-10", 1), ("TRAVEL-KIT", 1) };
            lock (Store.Sync)
            {
                foreach (var (sku, qty) in lines.Skip(1))
                {
                    GuestCart().Items.Add(new ShopServer.CartLine { ItemId = Store.NextId(), Sku = sku, Qty = qty });
                }
            }

            // The first sign-in fails on the wrong password. Only the password field is retyped
            // before the second try, so the email the app already has is reused.
            await SignIn(email, "Wrong@1234");
            await Dismiss(R.InvalidUsernamePassword);
            await Type("Entry : ", CustomerPassword);
            // Only the successful sign-in is recorded. The assertion looks for any request ending
            // in /totals that started while a request to /carts/mine was still in flight.
            using (var requests = new Requests())
            {
                await Tap("[ " + R.menuSIGNIN);
                // The account's count is read once every item has been moved.
                Assert.DoesNotContain(requests.Started, r => r.Request.EndsWith("/totals") && r.InFlight.Any(f => f.Contains("/carts/mine")));
            }

            // The badge counts units, not lines: seven lines of 1 plus RENU-120 at 2 give 9.
            await Shows("circle_xxl) 9 ");
            lock (Store.Sync)
            {
                Assert.Equal(lines, Store.CustomerCart(CustomerOf(email)).Items.Select(l => (l.Sku, l.Qty)).OrderBy(x => x.Item1));
                Assert.Empty(GuestCart().Items);
            }
        }

        [Fact]
        public async Task SignInWithAnEmptyFieldAsksForTheRequiredFields()
        {
            // Only the email is filled and the password is left empty, so the form is refused and
            // the login view stays open.
            await Menu(R.menuSIGNIN);
            await Type(R.Email, DemoEmail);
            await Tap("[ " + R.menuSIGNIN);
            await Dismiss(R.RequiredFields);
            Assert.Contains("== LoginView ==", Text);
        }

        [Fact]
        public async Task ForgotPasswordSendsTheResetEmailForAKnownAddress()
        {
            await Menu(R.menuSIGNIN);
            await Tap(R.ForgotPassword);
            await Type(R.EnterYourEmail, DemoEmail);
            await Tap("[ " + R.Send);
            await Dismiss(R.EmailSent);
            // After the sent dialog, the reset form is gone, so its prompt no longer shows.
            Assert.DoesNotContain(R.EnterYourEmail, Text);
        }

        [Fact]
        public async Task ForgotPasswordRefusesAMalformedAndAnUnknownAddress()
        {
            await Menu(R.menuSIGNIN);
            await Tap(R.ForgotPassword);
            // A malformed address gives InvalidEmail and leaves the form open for the second try.
            // An address that no customer has gives FaildTryAgain, after which the form closes.
            await Type(R.EnterYourEmail, "demo.shop.example");
            await Tap("[ " + R.Send);
            await Dismiss(R.InvalidEmail);
            await Type(R.EnterYourEmail, "nobody@shop.example");
            await Tap("[ " + R.Send);
            await Dismiss(R.FaildTryAgain);
            Assert.DoesNotContain(R.EnterYourEmail, Text);
        }

        /// <summary>
        /// Fills all five sign-up fields and submits, so each call replaces whatever an earlier
        /// attempt left in the form.
        /// </summary>
        private async Task FillSignUp(string email, string password, string confirm)
        {
            await Type(R.FirstName, "Lina");
            await Type(R.LastName, "Haddad");
            await Type(R.Email, email);
            await Type("Entry Password", password);
            await Type("Confirm Password", confirm);
            await Tap("[ " + R.Create_an_account);
        }

        [Fact]
        public async Task CreateAnAccountThenSignedIn()
        {
            string email = NewEmail("n");
            await Menu(R.menuSIGNIN);
            await Tap(R.Create_an_account);
            // Turns the newsletter switch on, which is checked at the end through Subscribed.
            await Toggle("Switch:");
            // The confirmation differs by one trailing character. Only that field is retyped
            // afterwards, so the other fields must keep their values for the second submit to
            // succeed.
            await FillSignUp(email, CustomerPassword, CustomerPassword + "x");
            await Dismiss(R.PasswordAndConfirmInvalid);
            await Type("Confirm Password", CustomerPassword);
            await Tap("[ " + R.Create_an_account);

            await Shows("== HomeView ==");
            await Tap("tab_menu_profile");
            await Shows("Lina Haddad");
            Assert.True(CustomerOf(email).Subscribed);
        }

        [Fact]
        public async Task CreateAnAccountRefusesAnInvalidEmailAWeakPasswordAndATakenEmail()
        {
            await Menu(R.menuSIGNIN);
            await Tap(R.Create_an_account);
            // The three refusals come in turn: a malformed email, a password the app rejects as
            // weak, and then the demo customer's email, which the server refuses because it is
            // already taken. After all three the register view is still shown.
            await FillSignUp("lina.shop.example", CustomerPassword, CustomerPassword);
            await Dismiss(R.InvalidEmail);
            await FillSignUp("lina@shop.example", "lina1234", "lina1234");
            await Dismiss(R.PasswordStrenthError);
            await FillSignUp(DemoEmail, CustomerPassword, CustomerPassword);
            await Dismiss(R.FaildTryAgain);
            Assert.Contains("== RegisterView ==", Text);
        }

        [Fact]
        public async Task SignOutTurnsTheMenuBackToSignInAndEmptiesTheBadge()
        {
            string email = NewCustomer().Email;
            lock (Store.Sync)
            {
                // Two units are put in the account's own cart before sign-in, so the badge shows 2
                // after sign-in and 0 after sign-out.
                Store.CustomerCart(CustomerOf(email)).Items.Add(new ShopServer.CartLine { ItemId = Store.NextId(), Sku = "RENU-120", Qty = 2 });
            }
            await SignIn(email);
            await Shows("circle_xxl) 2 ");

            await Menu(R.menuSIGNOUT);
            await Dismiss(R.LogoutSuccessfully);
            await Shows("circle_xxl) 0 ");
            await Tap("nav_bar_hamburg");
            Assert.Contains(R.menuSIGNIN, Text);
            Assert.DoesNotContain(R.menuSIGNOUT, Text);
        }

        [Fact]
        public async Task EditTheProfilesNamesEmailAndNewsletter()
        {
            string email = NewCustomer().Email;
            // The "x" prefix makes the new address differ from every other customer's, so
            // CustomerOf can find the customer by it afterwards.
            string newEmail = "x" + email;
            await SignIn(email);
            await Tap("tab_menu_profile");
            await Type(R.FirstName, "Huda");
            await Type(R.LastName, "Karim");
            await Type(R.Email, newEmail);
            // The switch starts off for a new customer; the assertion expects Subscribed to be
            // true once it is toggled.
            await Toggle("Switch: off");
            await Tap("[ " + R.Update);
            await Dismiss(R.DataUpdated);

            var customer = CustomerOf(newEmail);
            Assert.Equal(("Huda", "Karim", true), (customer.Firstname, customer.Lastname, customer.Subscribed));
        }

        [Fact]
        public async Task EditTheProfileRefusesAnEmptyNameAndAnInvalidEmail()
        {
            string email = NewCustomer().Email;
            await SignIn(email);
            await Tap("tab_menu_profile");
            await Type(R.LastName + ":", "");
            await Tap("[ " + R.Update);
            await Dismiss(R.RequiredFields);
            await Type(R.LastName + ":", "Karim");
            await Type(R.Email, "nora.shop.example");
            await Tap("[ " + R.Update);
            await Dismiss(R.InvalidEmail);
            // Both updates above were refused, so the server still holds the customer's original
            // last name.
            Assert.Equal("Saleh", CustomerOf(email).Lastname);

            // Once the account's token no longer works, the update says it failed, and a profile
            // opened then, which has no names, asks for them.
            lock (Store.Sync)
            {
                CustomerOf(email).Created = "2025-06-01 10:00:00";
            }
            // The valid email is typed back first, so the next refusal comes from the server and
            // not from the app's own email check.
            await Type(R.Email, email);
            await Tap("[ " + R.Update);
            await Dismiss(R.FaildTryAgain);

            await Menu(R.menuSIGNOUT);
            await Dismiss(R.LogoutSuccessfully);
            await SignIn(email);
            lock (Store.Sync)
            {
                CustomerOf(email).Created = "2025-06-02 10:00:00";
            }
            await Tap("tab_menu_profile");
            await Tap("[ " + R.Update);
            await Dismiss(R.RequiredFields);
        }

        /// <summary>
        /// Fills the old, new and confirmation fields and submits; each call overwrites all three.
        /// </summary>
        private async Task ChangePassword(string old, string password, string confirm)
        {
            await Type(R.OldPassword, old);
            await Type(R.NewPassword, password);
            await Type(R.ReConfirmNewPassword, confirm);
            await Tap("[ " + R.Update);
        }

        [Fact]
        public async Task ChangeThePasswordRefusesAWeakOneAndKeepsAStrongOne()
        {
            string email = NewCustomer().Email;
            await SignIn(email);
            await Tap("tab_menu_profile");
            await Tap(R.ChangePassword);
            // An all-lowercase password is refused as weak. The stronger one is saved on the
            // server, and the form closes, so its old-password prompt is gone.
            await ChangePassword(CustomerPassword, "abcdefgh", "abcdefgh");
            await Dismiss(R.PasswordStrenthError);
            await ChangePassword(CustomerPassword, "New@54321", "New@54321");
            await Dismiss(R.DataUpdated);
            Assert.Equal("New@54321", CustomerOf(email).Password);
            Assert.DoesNotContain(R.OldPassword, Text);
        }

        [Fact]
        public async Task ChangeThePasswordAsksForTheOldOneAMatchingConfirmationAndTheRightOldOne()
        {
            string email = NewCustomer().Email;
            await SignIn(email);
            await Tap("tab_menu_profile");
            await Tap(R.ChangePassword);
            // Refused first for the empty old password, then for a confirmation that differs by
            // its last digit, then by the server for a wrong old password. The stored password
            // stays unchanged through all three.
            await ChangePassword("", "New@54321", "New@54321");
            await Dismiss(R.OldPasswordRequired);
            await ChangePassword(CustomerPassword, "New@54321", "New@54320");
            await Dismiss(R.PasswordAndConfirmInvalid);
            await ChangePassword("Wrong@1234", "New@54321", "New@54321");
            await Dismiss(R.FaildTryAgain);
            Assert.Equal(CustomerPassword, CustomerOf(email).Password);
        }

        [Fact]
        public async Task SavedAddressesAreAddedEditedAndDeleted()
        {
            string email = NewCustomer().Email;
            await SignIn(email);
            await Tap("tab_menu_profile");
            await Tap(R.Addresses);
            await Tap(R.AddNewAddress);
            await Type("Last name", "Saleh");
            await Type("Telephone", "501112233");
            await Type("Street", "Olaya St 5");
            await Type("City", "Riyadh");
            await Tap("[ " + R.AddNew);
            // The first submit lacks the first name and the zone, so it is refused. Pick then
            // selects the zone entry at index 1.
            await Dismiss(R.RequiredFields);
            await Type("First name", "Nora");
            await Pick("Zone", 1);
            await Tap("[ " + R.AddNew);
            await Dismiss(R.DataUpdated);
            await Shows("Nora Saleh SA , Makkah , Riyadh Olaya St 5 , 00966 501112233");

            // The first Update opens the saved address for editing and the second one submits the
            // changed city.
            await Tap("[ " + R.Update);
            await Type("City", "Jeddah");
            await Tap("[ " + R.Update);
            await Dismiss(R.DataUpdated);
            await Shows("SA , Makkah , Jeddah");
            Assert.Equal("Jeddah", CustomerOf(email).Addresses.Single().City);

            await Tap("delete_icon");
            // Deleting reports through a toast, not a dialog, so there is nothing to dismiss.
            await Shows("» Toast: " + R.DataUpdated);
            Assert.DoesNotContain("Nora Saleh", Text);
            Assert.Empty(CustomerOf(email).Addresses);
        }

        /// <summary>Signs in as the demo customer and opens <paramref name="list"/> (current orders or history) of the profile tab.</summary>
        private async Task OpenDemoOrders(string list)
        {
            await SignIn(DemoEmail, DemoPassword);
            await Tap("tab_menu_profile");
            await Tap(list);
        }

        [Fact]
        public async Task CurrentOrdersReorderIntoTheCartAndTrackWithTheCarrier()
        {
            await OpenDemoOrders(R.CurrentOrder);
            // The demo customer's order 2 is the current order; order 1 appears only in the
            // history.
            await Shows("#000000002  في المعالجة");
            Assert.DoesNotContain("#000000001", Text);

            await Tap("[ " + R.TrackOrder);
            // The tracking page URL is built from the shipment's carrier and its tracking number.
            await Shows("WebView http://www.smsaexpress.com/arabic/TrackAr.aspx?tracknumbers=290012345678");
            await Tap("navbar_back_trans");

            // Sums over all of the account's lines with that SKU, so the check holds whether a
            // reorder adds a new line or raises the quantity of an existing one.
            int Qty(string sku) => Store.CustomerCart(CustomerOf(DemoEmail)).Items.Where(l => l.Sku == sku).Sum(l => l.Qty);
            int before;
            lock (Store.Sync)
            {
                before = Qty("RENU-360") + Qty("ACU-OASYS-6");
            }
            await Tap("[ " + R.ReOrder);
            await Dismiss(R.DataUpdated);
            Assert.Contains("tab_menu_cart_selected", Text);
            lock (Store.Sync)
            {
                // The reordered order holds one unit each of RENU-360 and ACU-OASYS-6, so the
                // total rises by 2. The app then switches to the cart tab.
                Assert.Equal(before + 2, Qty("RENU-360") + Qty("ACU-OASYS-6"));
            }
        }

        [Fact]
        public async Task TrackingWithoutACarrierPageSaysNoTrackingFound()
        {
            // Changes the shared demo shipment in place; the finally block restores the carrier
            // that the other order tests expect.
            var track = Store.Shipments.Single(s => s.OrderId == 2).Tracks[0];
            track.Carrier = "custom";
            try
            {
                await OpenDemoOrders(R.CurrentOrder);
                await Tap("[ " + R.TrackOrder);
                await Dismiss(R.NoTrackingFound);
                Assert.Contains("== OrderCurrentView ==", Text);
                // A missing carrier gives the same message as an unknown one, and the app stays on
                // the current order view.
                track.Carrier = null;
                await Tap("[ " + R.TrackOrder);
                await Dismiss(R.NoTrackingFound);
                Assert.Contains("== OrderCurrentView ==", Text);
            }
            finally
            {
                track.Carrier = "smsashipping";
            }
        }

        [Fact]
        public async Task OrderHistoryListsTheCompletedOrders()
        {
            await OpenDemoOrders(R.History);
            // The history lists only completed orders, and its tracking uses the other shipment's
            // carrier.
            await Shows("#000000001  complete");
            Assert.DoesNotContain("#000000002", Text);
            await Tap("[ " + R.TrackOrder);
            await Shows("WebView https://www.aramex.com/ar/track/track-shipments/track-results?ShipmentNumber=44556677889");
        }

        [Fact]
        public async Task OrderListsOfACustomerWithoutOrdersSayNoItemsFound()
        {
            // A new customer has no orders, so both lists show the empty message.
            await SignIn(NewCustomer().Email);
            await Tap("tab_menu_profile");
            await Tap(R.CurrentOrder);
            await Shows(R.NoItemsFound);
            await Tap("navbar_back_trans");
            await Tap(R.History);
            await Shows(R.NoItemsFound);
        }

        [Fact]
        public async Task OrderDetailsShowAddressPaymentShippingAndTotals()
        {
            await OpenDemoOrders(R.CurrentOrder);
            await Tap("[ " + R.ViewOrder);
            await Shows("== OrderDetailsView ==");
            // Each expected line is checked as a substring of the screen text. The totals add up
            // as 35 + 120 = 155 subtotal, and 155 + 30 shipping = 185.
            foreach (string line in new[] { "Renu Multi-Purpose Solution 360 ml  الكمية  1  35 SAR", "Acuvue Oasys 6 Pack  الكمية  1  120 SAR",
                "Sara Ahmed\ndemo@shop.example\nRiyadh - King Fahd Road 12\n00966 512345678", "paytabs_express",
                R.ShippingAmountTitle + "  30 SAR", R.SubTotal + "  155 SAR", R.TotalTitle + "  185 SAR" })
            {
                Assert.Contains(line, Text);
            }
        }

        [Fact]
        public async Task TheLanguageSwitchesTextsDirectionAndStoreAndSurvivesARestart()
        {
            // Chooses English and confirms it. Names, tab labels, product text and the page
            // direction all switch to left-to-right.
            await Menu("English");
            await Tap("[ " + R.ChangeLanguage);
            await Shows("Contact Lenses");
            Assert.Equal(FlowDirection.LeftToRight, await Screen.OnUi(() => Screen.CurrentPage.FlowDirection));
            Assert.Matches(@"\(image tab_menu_home_selected\) Home .*Profile", Text);
            await Tap("contact-lenses.jpg");
            await Tap("daily.jpg");
            await Shows("1-Day Acuvue Moist 30 Pack\n  Acuvue\n  95.00 SAR");

            // Launch restarts the app; the English texts and direction must survive the restart.
            await Launch();
            await Shows("Contact Lenses");
            Assert.Equal(FlowDirection.LeftToRight, await Screen.OnUi(() => Screen.CurrentPage.FlowDirection));
            await Menu("About Us");
            await Shows("We sell contact lenses");
            await Tap("navbar_back_trans");

            // Switching back to Arabic checks that the direction returns to right-to-left.
            await Menu("العربية");
            await Tap("[ " + R.ChangeLanguage);
            await Shows("العدسات اللاصقة");
            Assert.Equal(FlowDirection.RightToLeft, await Screen.OnUi(() => Screen.CurrentPage.FlowDirection));
        }

        [Fact]
        public async Task TheCurrencyChangesToDollarsAndBack()
        {
            await Menu(R.menuSETTINGS);
            await Tap(R.ChangeCurrencyToDollar);
            await Tap("contact-lenses.jpg");
            await Tap("daily.jpg");
            // The daily lens priced 95.00 SAR is shown as 25.65 dollars, a rate of 0.27. Switching
            // back to riyals restores the 95.00 price.
            await Shows("25٫65 " + R.CurrencyDollar);
            Assert.Contains("70٫20 " + R.CurrencyDollar, Text);

            await Tap("tab_menu_home");
            await Menu(R.menuSETTINGS);
            await Tap(R.ChangeCurrencyToSaudiRiyal);
            await Tap("contact-lenses.jpg");
            await Tap("daily.jpg");
            await Shows("95٫00 " + R.Currency);
        }

        [Fact]
        public async Task TheNotificationsChoiceIsKeptAndGatesPushAlerts()
        {
            // Hands a notification to the OneSignal instance on the app's side, as a push would
            // arrive.
            Task Push() => Screen.Run(() => OneSignal.Current.Receive(new OSNotification { payload = new OSNotificationPayload { title = "News", body = "Hello" } }));
            await Menu(R.menuSETTINGS);
            await Push();
            // With notifications on, which is the default, the push shows as a dialog; once the
            // switch is turned off, the push shows nothing.
            await Dismiss("-- dialog --\nNews\nHello");
            await Toggle("Switch: on");
            await Push();
            Assert.DoesNotContain("Hello", Text);
            // Each relaunch checks that the last choice was stored: off after the first relaunch,
            // on again after the second.
            await Launch();
            await Menu(R.menuSETTINGS);
            await Shows("Switch: off");
            await Toggle("Switch: off");
            await Launch();
            await Menu(R.menuSETTINGS);
            await Shows("Switch: on");
        }

        [Fact]
        public async Task AboutPrivacyAndTermsShowTheStoresPages()
        {
            foreach (var (item, text) in new[] { (R.menuABOUTUS, "نبيع العدسات اللاصقة"), (R.menuPRIVACYPOLICY, "سياسة الخصوصية\n"), (R.menuTERMS, "الشروط والأحكام\n") })
            {
                await Menu(item);
                // Every page must report its local asset as loaded. When the expected text ends
                // with a newline (the two title lines), the text must also follow directly after
                // the loaded line. The About text is only required to appear somewhere.
                await Shows("WebView file:///android_asset/ (loaded)\n" + (text.EndsWith("\n") ? text : ""));
                Assert.Contains(text, Text);
                await Tap("navbar_back_trans");
            }
        }

        [Fact]
        public async Task ContactUsOpensTheStoresContactPageAndItsPostSaysSent()
        {
            await Menu(R.menuContactUs);
            // The contact page is opened on the shop server with the Arabic store code and the
            // mobile flag.
            Assert.Contains($"WebView {Shop.Server.BaseUrl}contact/?ismobile=1&___store=ar (loaded)", Text);
            Page page = Screen.CurrentPage;
            // Pointing the web view at the form's post address stands for sending the form. The
            // app then shows EmailSent and returns home.
            await Screen.OnUi(() => page.FindByName<WebView>("wbBrowser2").Source = Shop.Server.BaseUrl + "contact/index/post");
            await Dismiss(R.EmailSent);
            await Shows("== HomeView ==");
        }

        [Fact]
        public async Task OfflineScreensSayToCheckTheConnection()
        {
            // With the connection off, each screen reached here reports that the connection must
            // be checked, and sign-in stays on the login view. The finally block turns the
            // connection back on even when an assertion fails.
            CrossConnectivity.SetConnected(false);
            try
            {
                await Tap("contact-lenses.jpg");
                await Dismiss(R.CheckInternetConnection);
                await Menu(R.menuSETTINGS);
                await Dismiss(R.CheckInternetConnection);
                await Tap("navbar_back_trans");
                await Menu(R.menuABOUTUS);
                await Dismiss(R.CheckInternetConnection);
                await Tap("navbar_back_trans");
                await SignIn(DemoEmail, DemoPassword);
                await Dismiss(R.CheckInternetConnection);
                Assert.Contains("== LoginView ==", Text);
                await Tap(R.ForgotPassword);
                await Type(R.EnterYourEmail, DemoEmail);
                await Tap("[ " + R.Send);
                await Dismiss(R.CheckInternetConnection);
            }
            finally
            {
                CrossConnectivity.SetConnected(true);
            }
        }

        /// <summary>The app's HTTP requests, from the HttpClient diagnostics: each one started, with
        /// those still in flight at the time.</summary>
        private sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            /// <summary>
            /// Holds the subscription to DiagnosticListener.AllListeners and one subscription per
            /// HttpClient listener; Dispose ends them all.
            /// </summary>
            private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            /// <summary>
            /// Names of the requests that have started and not yet stopped.
            /// </summary>
            private readonly List<string> _inFlight = new List<string>();

            /// <summary>
            /// Subscribing to AllListeners reports the listeners that already exist and then each
            /// new one as it is created.
            /// </summary>
            public Requests() => _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));

            public List<(string Request, string[] InFlight)> Started { get; } = new List<(string, string[])>();

            public void OnNext(DiagnosticListener listener)
            {
                // The HttpClient handler listener is picked by name, and all other listeners are
                // ignored. The lock guards the list, because listeners may be reported from other
                // threads.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    lock (_subscriptions)
                    {
                        _subscriptions.Add(listener.Subscribe(this));
                    }
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                // The event payload types are not public, so the Request property is read by
                // reflection. Events without one are skipped.
                if (e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage request)
                {
                    // Method plus path, without the query. Remove drops only the first equal
                    // entry, so two identical requests in flight still show one name until both
                    // have stopped.
                    string name = request.Method + " " + request.RequestUri.AbsolutePath;
                    lock (_inFlight)
                    {
                        if (e.Key.EndsWith(".Start"))
                        {
                            // The snapshot is taken before the request adds itself, so a request
                            // never appears in its own in-flight list.
                            Started.Add((name, _inFlight.ToArray()));
                            _inFlight.Add(name);
                        }
                        else if (e.Key.EndsWith(".Stop"))
                        {
                            _inFlight.Remove(name);
                        }
                    }
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }

            /// <summary>
            /// Ends every subscription, so no more requests are recorded after the using block in
            /// the test.
            /// </summary>
            public void Dispose() => _subscriptions.ForEach(s => s.Dispose());
        }
    }
}
