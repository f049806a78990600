using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CyreTo.Constants;
using CyreTo.Views;
using ShopServer;
using Xunit;

namespace CyreTo.Tests
{
    /// <summary>Cart and checkout (issue 10, jobs 15 to 20), in the app's default Arabic.</summary>
    public class CartAndCheckoutTests : AppTest
    {
        private const string Added = "» Toast: تمت إضافة المنتج إلى السلة.";
        private const string OutOfStock = "غير متوفر في المخزون";
        private const string RequiredFields = "يرجى تعبئة جميع الحقول المطلوبة.";
        private const string OrderSucceeded = "تم إرسال طلبك بنجاح.";
        private const string OrderFailed = "تعذر إتمام طلبك.";
        private const string PayMyBill = "[ ادفع فاتورتي ]";

        [Fact]
        public async Task AddToCartAsGuestShowsTheToastAndTheBadgeCountsTheItems()
        {
            await AddDailyLenses("acuvue-moist.jpg", "acuvue-trueye.jpg");

            Assert.Equal(new[] { "ACU-MOIST-30", "ACU-TRUEYE-90" }, GuestCart().Items.Select(x => x.Sku));
            await Back();
            await Back();
            await Shows("circle_xxl) 2 السلة");
        }

        [Fact]
        public async Task AddingMoreThanTheStockShowsOutOfStockFromTheListAndTheCart()
        {
            int stock = Store.ProductBySku("ACU-MOIST-30").Qty;
            Store.SetStock("ACU-MOIST-30", 1);
            try
            {
                await AddDailyLenses("acuvue-moist.jpg");
                await TapAfter("acuvue-moist.jpg", "add_to_cart2");
                await Shows(OutOfStock);
                await Tap("موافق");
                await OpenCart();
                await TapAfter("acuvue-moist.jpg", "plus_icon");
                await Shows(OutOfStock);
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

            await TapAfter("acuvue-moist.jpg", "plus_icon");
            await Shows("450٫00");
            await TapAfter("acuvue-moist.jpg", "minus_icon");
            await TapAfter("acuvue-moist.jpg", "minus_icon");
            await Shows("355٫00");
            Assert.Equal(1, GuestCart().Items.First().Qty);

            Assert.DoesNotContain("delete_icon", Text);
            await Tap("تعديل سلتي");
            await TapAfter("acuvue-moist.jpg", "delete_icon");
            await TapAfter("acuvue-trueye.jpg", "delete_icon");
            await Shows("لا توجد منتجات.");
            Assert.Contains("circle_xxl) 0 السلة", Text);
            Assert.DoesNotContain(PayMyBill, Text);
            Assert.Empty(GuestCart().Items);
        }

        [Fact]
        public async Task GuestCheckoutWithAnAddressShippingAndPaymentPlacesTheOrder()
        {
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            await Tap(PayMyBill);
            await Tap(PayMyBill);
            await Shows(RequiredFields);
            await Tap("موافق");

            string email = NewEmail();
            await Tap("إضافة عنوان جديد");
            await FillGuestAddress(email, lastName: "");
            await Tap("إضافة جديد");
            await Shows(RequiredFields);
            await Tap("موافق");
            await Type("Last name", "Ali");
            await Tap("إضافة جديد");
            await Shows("Riyadh - King Fahd Road - 00966 501234567");

            await Pick("طريقة الشحن", 1);
            await Shows("الإجمالي  125٫00");
            await Pick("طريقة الدفع", 0);
            await Tap(PayMyBill);
            await Shows(OrderSucceeded);

            Order order = Store.OrdersOf(email).Single();
            Assert.Equal(("pending", "smsashipping_smsashipping", "cashondelivery", 125.0), (order.Status, order.ShippingMethod, order.Payment, order.GrandTotal));
            Assert.Equal("ACU-MOIST-30", order.Lines.Single().Sku);
            Assert.Equal(("Sara Ali", "3000"), (order.Shipping.Firstname + " " + order.Shipping.Lastname, order.Shipping.Postcode));
        }

        [Fact]
        public async Task GuestAddressNeedsASaudiZoneButNoZoneElsewhereAndAnEmail()
        {
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            await Tap(PayMyBill);
            await Tap("إضافة عنوان جديد");
            string email = NewEmail();
            await FillGuestAddress(email, zone: false);
            await Tap("إضافة جديد");
            await Shows(RequiredFields);
            await Tap("موافق");

            await Pick("Country", 1);
            await Shows("00971");
            Assert.DoesNotContain("Zone", Text);
            await Type("Email:", "");
            await Tap("إضافة جديد");
            await Shows(RequiredFields);
            await Tap("موافق");

            await Type("Email:", email);
            await Tap("إضافة جديد");
            await Shows("Riyadh - King Fahd Road - 00971 501234567");
            Assert.Equal(("AE", email), (Global.GuestAddress.country_id, Global.GuestAddress.email));
        }

        [Fact]
        public async Task SignedInCheckoutWithTheSavedAddressPlacesTheOrder()
        {
            Customer customer = NewCustomer();
            await Tap("حسابي");
            await Tap("سجل الدخول هنا");
            await Type("البريد الإلكتروني", customer.Email);
            await Type("Entry : ", customer.Password);
            await Tap("[ تسجيل الدخول ]");
            await AddDailyLenses("acuvue-trueye.jpg");
            lock (Store.Sync)
            {
                Assert.Equal("ACU-TRUEYE-90", Store.CustomerCart(customer).Items.Single().Sku);
            }

            await OpenCart();
            await Tap(PayMyBill);
            await Shows("عنوان الشحن: Mona Saleh : Jeddah - Tahlia Street 5 - 00966 555000111");
            await Pick("طريقة الشحن", 0);
            await Shows("الإجمالي  285٫00");
            await Pick("طريقة الدفع", 0);
            await Tap(PayMyBill);
            await Shows(OrderSucceeded);

            Order order = Store.OrdersOf(customer.Email).Single();
            Assert.Equal((customer.Id, "tablerate_bestway", 285.0), (order.CustomerId, order.ShippingMethod, order.GrandTotal));
            Assert.Equal(("Jeddah", "Tahlia Street 5"), (order.Shipping.City, order.Shipping.Street[0]));
        }

        [Fact]
        public async Task PaidOnlinePaymentShowsSuccessAndTheOrderGoesToProcessing()
        {
            string email = await GuestCheckoutWithPayTabs(paid: true);

            await Shows(OrderSucceeded);
            Order order = Store.OrdersOf(email).Single();
            Assert.Equal("processing", order.Status);
            Assert.Equal("processing", order.History.Last().Status);
            Payment payment = Store.Payments.Last();
            Assert.Equal(order.Id.ToString(), payment.OrderId);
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

            await Shows(OrderFailed);
            Assert.Equal("pending_payment", Store.OrdersOf(email).Single().Status);
            await Tap("متابعة التسوق");
            await Shows("banner-bella.jpg");
            Assert.Equal("HomeView", Screen.CurrentPage.GetType().Name);
            Assert.Contains("tab_menu_home_selected", Text);
        }

        /// <summary>Adds each product (by its image) of the daily lenses list to the cart.</summary>
        private async Task AddDailyLenses(params string[] images)
        {
            await Shows("contact-lenses.jpg");
            await Tap("contact-lenses.jpg");
            await Tap("daily.jpg");
            foreach (string image in images)
            {
                await TapAfter(image, "add_to_cart2");
                await Shows(Added);
            }
        }

        /// <summary>Home's cart tab, from wherever the app is.</summary>
        private async Task OpenCart()
        {
            while (Screen.CurrentPage.GetType() != typeof(HomeView))
            {
                await Back();
            }
            await Tap("tab_menu_cart");
        }

        private async Task FillGuestAddress(string email, string lastName = "Ali", bool zone = true)
        {
            await Type("First name", "Sara");
            if (lastName != "")
            {
                await Type("Last name", lastName);
            }
            await Type("Telephone", "501234567");
            if (email != "")
            {
                await Type("Email:", email);
            }
            if (zone)
            {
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
            string email = NewEmail();
            await AddDailyLenses("acuvue-moist.jpg");
            await OpenCart();
            await Tap(PayMyBill);
            await Tap("إضافة عنوان جديد");
            await FillGuestAddress(email);
            await Tap("إضافة جديد");
            await Pick("طريقة الشحن", 0);
            await Shows("PayTabs");
            await Pick("طريقة الدفع", 1);
            if (paid)
            {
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

        /// <summary>Taps the first control showing <paramref name="text"/> at or after the line showing <paramref name="anchor"/>.</summary>
        private Task TapAfter(string anchor, string text)
        {
            string screen = Text;
            int at = screen.IndexOf(anchor, StringComparison.Ordinal);
            int line = at < 0 ? -1 : screen.LastIndexOf('\n', at) + 1;
            int found = line < 0 ? -1 : screen.IndexOf(text, line, StringComparison.Ordinal);
            Match number = found < 0 ? null : Regex.Matches(screen.Substring(line, found - line), @"\[(\d+)\]").LastOrDefault();
            Assert.True(number != null, $"No \"{text}\" after \"{anchor}\" on:\n{screen}");
            return Screen.Run("tap " + number.Groups[1].Value);
        }

        private static string NewEmail() => "guest-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        private static Cart GuestCart()
        {
            lock (Store.Sync)
            {
                return Store.Carts.Single(c => c.Masked == Global.GuestQuoteID);
            }
        }

        /// <summary>A customer of this test with one saved (default) address in Jeddah.</summary>
        private static Customer NewCustomer()
        {
            lock (Store.Sync)
            {
                var address = new ShopServer.Address
                {
                    Id = Store.NextId(), Firstname = "Mona", Lastname = "Saleh", Telephone = "00966 555000111",
                    Street = { "Tahlia Street 5" }, City = "Jeddah", RegionId = 602, Region = "Makkah", Postcode = "23434", CountryId = "SA"
                };
                var customer = new Customer
                {
                    Id = Store.NextId(), Email = NewEmail(), Password = "Mona@1234", Firstname = "Mona", Lastname = "Saleh",
                    DefaultBilling = address.Id, DefaultShipping = address.Id, Addresses = { address }
                };
                Store.Customers.Add(customer);
                return customer;
            }
        }
    }
}
