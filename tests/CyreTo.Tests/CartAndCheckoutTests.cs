/*
 * Drives the app's cart and checkout through its rendered screen, in the Arabic culture the
 * resources have once the app runs, and checks each step against what the shop server's store
 * records: cart items, orders, statuses and payments. The private helpers chain together.
 * AddDailyLenses opens the daily lenses list and adds products by their image, and OpenCart backs
 * up to home and opens its cart tab. FillGuestAddress fills the guest address form, and
 * GuestCheckoutWithPayTabs runs a whole guest order up to the online payment. Amounts appear with
 * the Arabic decimal separator, as in 355٫00.
 */
using System.Linq;
using System.Threading.Tasks;
using CyreTo.Constants;
using CyreTo.Views;
using ShopServer;
using Xunit;
using R = CyreTo.AppResources.Resources;

namespace CyreTo.Tests
{
    /// <summary>Cart and checkout (issue 10, jobs 15 to 20), in the app's default Arabic.</summary>
    public class CartAndCheckoutTests : AppTest
    {
        // Read when used: the resources' culture is the app's (Arabic) once it has started.
        private static string Added => "» Toast: " + R.ProductAddedToCart;
        /// <summary>
        /// The button as the screen renders it, brackets included, so taps and the absence check
        /// below match the button itself rather than any other text holding the same words.
        /// </summary>
        private static string PayMyBill => "[ " + R.PayMyBill + " ]";

        [Fact]
        public async Task AddToCartAsGuestShowsTheToastAndTheBadgeCountsTheItems()
        {
            await AddDailyLenses("acuvue-moist.jpg", "acuvue-trueye.jpg");

            // Both items are in the guest's cart on the server, in the order they were added.
            Assert.Equal(new[] { "ACU-MOIST-30", "ACU-TRUEYE-90" }, GuestCart().Items.Select(x => x.Sku));
            await Back();
            await Back();
            // Two steps back return to home, where the count rendered after the cart badge image
            // is 2, one for each product added.
            await Shows("circle_xxl) 2 السلة");
        }

        [Fact]
        public async Task AddingMoreThanTheStockShowsOutOfStockFromTheListAndTheCart()
        {
            int stock = Store.ProductBySku("ACU-MOIST-30").Qty;
            // Stock 1 lets the first add succeed and makes every further unit exceed the stock.
            // The store is shared by the whole test run, so the finally block restores the old
            // quantity.
            Store.SetStock("ACU-MOIST-30", 1);
            try
            {
                await AddDailyLenses("acuvue-moist.jpg");
                await TapAfter("acuvue-moist.jpg", "add_to_cart2");
                await Dismiss(R.OutOfStock);
                await OpenCart();
                await TapAfter("acuvue-moist.jpg", "plus_icon");
                await Shows(R.OutOfStock);
                // Neither the list's second add nor the cart's plus reached the server cart, which
                // still holds one unit.
                Assert.Equal(1, GuestCart().Items.Single().Qty);
            }
            finally
            {
                Store.SetStock("ACU-MOIST-30", stock);
            }
        }

        [Fact]
        public async Task CartTabChangesQuantitiesDeletesInEditModeAndSaysWhenEmpty()
        {
            await AddDailyLenses("acuvue-moist.jpg", "acuvue-trueye.jpg");
            await OpenCart();
            await Shows("355٫00");

            // The moist lenses at quantity 2 raise the total from 355 to 450, so one unit counts
            // 95 and the true-eye item 260. The first minus brings the total back to 355, and the
            // second, at quantity 1, leaves the quantity at 1.
            await TapAfter("acuvue-moist.jpg", "plus_icon");
            await Shows("450٫00");
            await TapAfter("acuvue-moist.jpg", "minus_icon");
            await TapAfter("acuvue-moist.jpg", "minus_icon");
            await Shows("355٫00");
            Assert.Equal(1, GuestCart().Items.First().Qty);

            // Delete buttons only appear once the cart is in edit mode.
            Assert.DoesNotContain("delete_icon", Text);
            await Tap(R.EditMyCart);
            await TapAfter("acuvue-moist.jpg", "delete_icon");
            await TapAfter("acuvue-trueye.jpg", "delete_icon");
            await Shows(R.NoItemsFound);
            Assert.Contains("circle_xxl) 0 السلة", Text);
            Assert.DoesNotContain(PayMyBill, Text);
            Assert.Empty(GuestCart().Items);
        }

        [Fact]
        public async Task GuestCheckoutWithAnAddressShippingAndPaymentPlacesTheOrder()
        {
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            // The first tap leaves the cart for checkout, and the second, made there with no
            // address yet, is refused with the required-fields dialog.
            await Tap(PayMyBill);
            await Tap(PayMyBill);
            await Dismiss(R.RequiredFields);

            string email = NewEmail("guest-");
            await Tap(R.AddNewAddress);
            // An empty last name must also be refused; the address is accepted only once it is
            // typed.
            await FillGuestAddress(email, lastName: "");
            await Tap(R.AddNew);
            await Dismiss(R.RequiredFields);
            await Type("Last name", "Ali");
            await Tap(R.AddNew);
            // The summary shows city, street and telephone, the telephone prefixed with the dial
            // code of the form's default country.
            await Shows("Riyadh - King Fahd Road - 00966 501234567");

            await Pick(R.ShippingMethod, 1);
            // With shipping method 1, the single 95 item totals 125.
            await Shows("الإجمالي  125٫00");
            await Pick(R.PaymentMethod, 0);
            await Tap(PayMyBill);
            await Shows(R.OrderSucceeded);

            Order order = Store.OrdersOf(email).Single();
            Assert.Equal(("pending", "smsashipping_smsashipping", "cashondelivery", 125.0), (order.Status, order.ShippingMethod, order.Payment, order.GrandTotal));
            Assert.Equal("ACU-MOIST-30", order.Lines.Single().Sku);
            // FillGuestAddress types no postcode, so the 3000 checked here is not one the test
            // entered.
            Assert.Equal(("Sara Ali", "3000"), (order.Shipping.Firstname + " " + order.Shipping.Lastname, order.Shipping.Postcode));
        }

        [Fact]
        public async Task GuestAddressNeedsASaudiZoneButNoZoneElsewhereAndAnEmail()
        {
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            await Tap(PayMyBill);
            await Tap(R.AddNewAddress);
            string email = NewEmail("guest-");
            // Leaving the zone unpicked is refused for the default Saudi country.
            await FillGuestAddress(email, zone: false);
            await Tap(R.AddNew);
            await Dismiss(R.RequiredFields);

            // Picking the second country changes the dial code to 00971 and removes the zone
            // field. The cleared e-mail is still refused, so the e-mail is required whatever the
            // country.
            await Pick("Country", 1);
            await Shows("00971");
            Assert.DoesNotContain("Zone", Text);
            await Type("Email:", "");
            await Tap(R.AddNew);
            await Dismiss(R.RequiredFields);

            await Type("Email:", email);
            await Tap(R.AddNew);
            await Shows("Riyadh - King Fahd Road - 00971 501234567");
            Assert.Equal(("AE", email), (Global.GuestAddress.country_id, Global.GuestAddress.email));
        }

        [Fact]
        public async Task SignedInCheckoutWithTheSavedAddressPlacesTheOrder()
        {
            Customer customer = NewCustomer(withAddress: true);
            await SignIn(customer.Email, customer.Password, fromProfileTab: true);
            await AddDailyLenses("acuvue-trueye.jpg");
            // The signed-in customer's cart is kept on the server under the customer. The store is
            // locked while it is read.
            lock (Store.Sync)
            {
                Assert.Equal("ACU-TRUEYE-90", Store.CustomerCart(customer).Items.Single().Sku);
            }

            await OpenCart();
            await Tap(PayMyBill);
            // The customer's saved default address is already selected, so no address is entered.
            await Shows("عنوان الشحن: Mona Saleh : Jeddah - Tahlia Street 5 - 00966 555000111");
            await Pick(R.ShippingMethod, 0);
            // The 260 item with shipping method 0 totals 285.
            await Shows("الإجمالي  285٫00");
            await Pick(R.PaymentMethod, 0);
            await Tap(PayMyBill);
            await Shows(R.OrderSucceeded);

            Order order = Store.OrdersOf(customer.Email).Single();
            Assert.Equal((customer.Id, "tablerate_bestway", 285.0), (order.CustomerId, order.ShippingMethod, order.GrandTotal));
            Assert.Equal(("Jeddah", "Tahlia Street 5"), (order.Shipping.City, order.Shipping.Street[0]));
        }

        [Fact]
        public async Task PaidOnlinePaymentShowsSuccessAndTheOrderGoesToProcessing()
        {
            string email = await GuestCheckoutWithPayTabs(paid: true);

            await Shows(R.OrderSucceeded);
            Order order = Store.OrdersOf(email).Single();
            Assert.Equal("processing", order.Status);
            Assert.Equal("processing", order.History.Last().Status);
            Payment payment = Store.Payments.Last();
            Assert.Equal(order.Id.ToString(), payment.OrderId);
            // The payment page's web view is read on the app's UI thread, through its Android
            // renderer, to get the address the browser ended on. That address must be the PayTabs
            // callback carrying the reference of the last payment.
            string address = await Screen.OnUi(() =>
            {
                var browser = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.OfType<WebFormPaymentView>().Single().FindByName("wbBrowser") as Xamarin.Forms.WebView;
                return ((Xamarin.Forms.Platform.Android.WebViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(browser)).Control.Url;
            });
            Assert.Equal("https://shop.example/paytabsexpress/ipn/callback/?payment_reference=" + payment.PId, address);
        }

        [Fact]
        public async Task UnpaidOnlinePaymentShowsFailureAndContinueShoppingReturnsHome()
        {
            string email = await GuestCheckoutWithPayTabs(paid: false);

            await Shows(R.OrderFailed);
            // Without MarkPaid the payment stays unpaid and the order waits in pending_payment.
            Assert.Equal("pending_payment", Store.OrdersOf(email).Single().Status);
            await Tap(R.ContinueShopping);
            await Shows("banner-bella.jpg");
            // Continue shopping lands on the home page with its home tab selected.
            Assert.Equal("HomeView", Screen.CurrentPage.GetType().Name);
            Assert.Contains("tab_menu_home_selected", Text);
        }

        /// <summary>Adds each product (by its image) of the daily lenses list to the cart.</summary>
        private async Task AddDailyLenses(params string[] images)
        {
            await OpenDailyLenses();
            foreach (string image in images)
            {
                // Waiting for the toast after each tap makes one add finish before the next tap,
                // and confirms that each add was accepted.
                await TapAfter(image, "add_to_cart2");
                await Shows(Added);
            }
        }

        /// <summary>Home's cart tab, from wherever the app is.</summary>
        private async Task OpenCart()
        {
            // Steps back one page at a time until home is the current page, whatever checkout or
            // list page is open.
            while (Screen.CurrentPage.GetType() != typeof(HomeView))
            {
                await Back();
            }
            await Tap("tab_menu_cart");
        }

        private async Task FillGuestAddress(string email, string lastName = "Ali", bool zone = true)
        {
            await Type("First name", "Sara");
            // An empty last name skips typing, leaving the field empty for the required-fields
            // check.
            if (lastName != "")
            {
                await Type("Last name", lastName);
            }
            await Type("Telephone", "501234567");
            await Type("Email:", email);
            if (zone)
            {
                // Picks the first zone of the default country's list.
                await Pick("Zone", 0);
            }
            await Type("Street", "King Fahd Road");
            await Type("City", "Riyadh");
        }

        /// <summary>
        /// A guest orders one item paid through PayTabs; the pay page sends the browser straight
        /// back, so a payment to be paid is marked paid as its page appears. Returns the e-mail.
        /// </summary>
        private async Task<string> GuestCheckoutWithPayTabs(bool paid)
        {
            string email = NewEmail("guest-");
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            await Tap(PayMyBill);
            await Tap(R.AddNewAddress);
            await FillGuestAddress(email);
            await Tap(R.AddNew);
            await Pick(R.ShippingMethod, 0);
            // The payment methods, PayTabs among them, are shown once a shipping method is picked,
            // so index 1 can be picked next.
            await Shows("PayTabs");
            await Pick(R.PaymentMethod, 1);
            if (paid)
            {
                // The handler is attached on the UI thread before the tap, so the payment is
                // marked paid as soon as the payment page appears, before the browser returns.
                await Screen.OnUi(() => Xamarin.Forms.Application.Current.PageAppearing += (s, page) =>
                {
                    if (page is WebFormPaymentView)
                    {
                        Store.MarkPaid();
                    }
                });
            }
            await Tap(PayMyBill);
            return email;
        }
    }
}
