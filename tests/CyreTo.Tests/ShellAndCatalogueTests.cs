/*
 * Drives the app through xUnit tests that read the rendered screen as text (Text) and act on it
 * with taps, typing and picks. The tests cover start-up language and layout direction, the drawer,
 * the tabs and cart badge, the update prompt, push notification handlers, custom renderers, and
 * catalogue browsing, search, product details and favourites. Several tests edit the shared Store
 * data under the Store.Sync lock and undo the edit in a finally block, so that later tests see the
 * data they expect even after a failure. The helpers at the end find a tile by the bracketed index
 * that comes before its text in Text, and find controls by walking the logical element tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Controls;
using CyreTo.Droid;
using CyreTo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace CyreTo.Tests
{
    /// <summary>Jobs 1 to 14 of issue 10: start and shell, catalogue.</summary>
    public class ShellAndCatalogueTests : AppTest
    {
        // ---- Start and shell ----

        [Fact]
        public async Task LaunchShowsArabicHomeRightToLeftThenEnglishOnceChosen()
        {
            await Shows("العدسات اللاصقة");
            Assert.Contains("(image banner-bella.jpg)", Text);
            // The four tab labels must appear in this order, which is the reverse of the English
            // order checked after the relaunch, as the right-to-left page puts them.
            Assert.Matches("حسابي.*السلة.*العروض.*الرئيسية", Text);
            Assert.DoesNotContain("-- dialog --", Text);
            // The page's FlowDirection is read through Screen.OnUi, as every page and renderer
            // read in this class is.
            Assert.Equal(FlowDirection.RightToLeft, await Screen.OnUi(() => Screen.CurrentPage.FlowDirection));

            await Screen.OnUi(() =>
            {
                // The language choice is written to Application.Current.Properties and saved
                // before Launch runs again, so that the new start reads "en". Without the save,
                // the relaunch would come up in Arabic again.
                Application.Current.Properties["CurrentLanguage"] = "en";
                return Application.Current.SavePropertiesAsync();
            });
            await Launch();

            await Shows("Contact Lenses");
            Assert.Matches("Home.*Offers.*Cart.*Profile", Text);
            Assert.Equal(FlowDirection.LeftToRight, await Screen.OnUi(() => Screen.CurrentPage.FlowDirection));
        }

        [Fact]
        public async Task DrawerListsTheMenuShowsTheVersionAndOpensPoweredBy()
        {
            await Tap("nav_bar_hamburg");

            await Shows("تسجيل الدخول");
            foreach (string entry in new[] { "الإعدادات", "من نحن", "سياسة الخصوصية", "الشروط والأحكام", "اتصل بنا", "English" })
            {
                Assert.Contains(entry, Text);
            }
            // The version line is the AppVersion resource followed by "1.0", the installed version
            // that AnswerUpdatePrompt also sets.
            Assert.Contains(Resources.AppVersion + "1.0", Text);

            await Tap("بدعم من");
            // Lines starting with "» Opened" in Text record a link that the app asked to open.
            Assert.Contains("» Opened http://www.telsatro.com/", Text);
        }

        [Fact]
        public async Task TabsSwitchAndTheCartBadgeShowsTheCount()
        {
            await Tap("العروض");
            await Shows("أكيوفيو أوازيس 6 عدسات");
            // Adding one product from the Offers tab must put 1 in the cart tab's badge.
            await TapAfter("أكيوفيو أوازيس 6 عدسات", "add_to_cart2");
            await Shows("(image circle_xxl) 1 السلة");

            await Tap("السلة");
            await Shows("أكيوفيو أوازيس 6 عدسات");
            Assert.Contains("tab_menu_cart_selected", Text);

            await Tap("حسابي");
            await Shows("سجل الدخول هنا");

            await Tap("الرئيسية");
            await TapItem("العدسات اللاصقة");
            await Shows("عدسات يومية");
            // The badge count of 1 must still show after moving through the other tabs and into a
            // category page.
            Assert.Contains("(image circle_xxl) 1 السلة", Text);
        }

        [Fact]
        public async Task UpdatePromptOffersTheStoreOnceForANewerAndroidVersion()
        {
            // A newer, non-mandatory version answered with OK opens the store once. Back on Home,
            // the prompt message must not show again.
            await AnswerUpdatePrompt("2.0", false, Resources.OK, async () =>
            {
                await Shows("العناية بالعدسات");
                Assert.DoesNotContain(Resources.AppVersionMsg, Text);
            });
        }

        [Fact]
        public async Task MandatoryUpdateOpensTheStoreAfterLaterAndAsksAgain()
        {
            // A mandatory update answered with Later still opens the store, and the prompt must
            // come back on Home.
            await AnswerUpdatePrompt("1.5", true, Resources.Later, () => Shows(Resources.AppVersionMsg));
        }

        [Fact]
        public async Task PushIdIsKeptAndNotificationsReachTheHandlers()
        {
            // The stored push id is trimmed, which drops a trailing newline in the file, before it
            // is compared with Global.NotificationToken.
            string id = File.ReadAllText(Path.Combine(DataFolder, "onesignal.id")).Trim();
            Assert.Equal(id, Global.NotificationToken);

            var log = new StringWriter();
            TextWriter console = Console.Out;
            // The handlers log to Console, so its output is sent to a StringWriter for the asserts
            // below. The finally block restores the old writer so that a failure does not leave
            // the console redirected for other tests.
            Console.SetOut(log);
            try
            {
                OneSignal.Current.Receive(new OSNotification
                {
                    payload = new OSNotificationPayload { body = "New colours arrived" },
                    displayType = OSNotification.DisplayType.Notification
                });
                // The opened result carries extra data and an action id, and the asserts below
                // expect both of them to reach the opened handler's log.
                OneSignal.Current.Open(new OSNotificationOpenedResult
                {
                    notification = new OSNotification
                    {
                        payload = new OSNotificationPayload
                        {
                            body = "Weekend sale",
                            additionalData = new Dictionary<string, object> { ["discount"] = "15%" }
                        }
                    },
                    action = new OSNotificationAction { actionID = "shop-now" }
                });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("HandleNotificationReceived: New colours arrived", log.ToString());
            Assert.Contains("HandleNotificationOpened: Weekend sale", log.ToString());
            Assert.Contains("15%", log.ToString());
            Assert.Contains("Pressed ButtonId: shop-now", log.ToString());
        }

        [Fact]
        public async Task RenderersRoundTheEntryAndStyleTheSwitch()
        {
            await Tap("nav_bar_search");
            RoundedEntry entry = await Find<RoundedEntry>();
            var entryRenderer = (RoundedEntryRenderer)Platform.GetRenderer(entry);
            var background = Assert.IsType<GradientDrawable>(entryRenderer.Control.Background);
            // The entry's corner radius is 20 density-independent units turned into pixels. For
            // example, a density of 2.0 gives 40.
            Assert.Equal(20 * entryRenderer.Context.Resources.DisplayMetrics.Density, background.CornerRadius);
            Assert.Equal(1, background.StrokeWidth);

            // The test backs out of the search page before the settings menu entry is opened.
            await Back();
            await Menu(Resources.menuSETTINGS);
            CustomSwitch notifications = await Find<CustomSwitch>();
            var switchRenderer = (CustomSwitchRenderer)Platform.GetRenderer(notifications);
            // The switch's native control must be built on a ContextThemeWrapper that carries the
            // SwitchStyle theme.
            Assert.Equal(Resource.Style.SwitchStyle, Assert.IsType<ContextThemeWrapper>(switchRenderer.Control.Context).ThemeResId);
        }

        [Fact]
        public async Task RendererAlignsTheAddressPickers()
        {
            // The address pages are reached only with a signed-in account, so the test signs in
            // from the Profile tab first.
            await SignIn(DemoEmail, DemoPassword, fromProfileTab: true);
            await Tap("حسابي");
            await Tap("العناوين");
            await Tap("إضافة عنوان جديد");

            CustomPicker country = await Find<CustomPicker>();
            var renderer = (CustomPickerRenderer)Platform.GetRenderer(country);
            // The country picker's native control must be right-aligned and have no background.
            Assert.Equal(GravityFlags.Right, renderer.Control.Gravity);
            Assert.Null(renderer.Control.Background);
        }

        // ---- Catalogue ----

        [Fact]
        public async Task HomeBannersTurnAndATapOpensTheProduct()
        {
            await Shows("(image banner-bella.jpg)");
            // Tapping the "○" indicator moves the banner carousel on to the second banner.
            await Tap("○");
            await Shows("(image banner-acuvue.jpg)");

            await Tap("banner-acuvue.jpg");
            await Shows("== ItemDetailView ==");
            await Shows("أكيوفيو أوازيس للاستجماتيزم");
        }

        [Fact]
        public async Task CategoriesLeadThroughSubCategoriesToProducts()
        {
            await TapItem("العدسات اللاصقة");
            await Shows("== LensCategoryView ==");
            Assert.Contains("عدسات شهرية", Text);

            await TapItem("عدسات يومية");
            await Shows("== FilterItemsView ==");
            Assert.Contains("أكيوفيو مويست اليومية 30 عدسة", Text);
            Assert.Contains("أكيوفيو تروآي اليومية 90 عدسة", Text);
            // Only the products of the chosen sub-category are listed, so a product from another
            // sub-category must be absent.
            Assert.DoesNotContain("أكيوفيو أوازيس 6 عدسات", Text);

            // A sub-category with sub-categories of its own: the second visit starts from the
            // cached list, which the shop's reply then brings up to date.
            var toric = new ShopServer.Category { Id = 991, Parent = 74, Pos = 3, Name = "Toric", Ar = "عدسات توريك" };
            var toricMonthly = new ShopServer.Category { Id = 992, Parent = 991, Pos = 1, Name = "Toric Monthly", Ar = "توريك شهرية" };
            // The categories are added before the catalogue is reopened, so the shop's next reply
            // includes them.
            lock (Store.Sync)
            {
                Store.Categories.AddRange(new[] { toric, toricMonthly });
            }
            try
            {
                // Two Backs leave the product list and the sub-category page, which returns to
                // Home.
                await Back();
                await Back();
                await TapItem("العدسات اللاصقة");
                await TapItem("عدسات توريك");
                await Shows("توريك شهرية");
                await Back();
                lock (Store.Sync)
                {
                    // The child category is renamed between the two visits. The second visit can
                    // show the new name only if the shop's reply replaces the cached list.
                    toricMonthly.Ar = "توريك أسبوعية";
                }
                await TapItem("عدسات توريك");
                await Shows("توريك أسبوعية");
            }
            finally
            {
                lock (Store.Sync)
                {
                    // Both added categories are removed by Id, so the category tree is back to its
                    // start state for other tests.
                    Store.Categories.RemoveAll(c => c.Id == toric.Id || c.Id == toricMonthly.Id);
                }
            }
        }

        [Fact]
        public async Task EmptyCategoryShowsNoDataFound()
        {
            // The test relaunches after adding the category so that Home loads a category list
            // that includes it.
            var empty = new ShopServer.Category { Id = 990, Parent = 66, Pos = 9, Name = "Empty", Ar = "قسم فارغ" };
            lock (Store.Sync)
            {
                Store.Categories.Add(empty);
            }
            try
            {
                await Launch();
                await TapItem("قسم فارغ");
                // A category with no products must show the NoDataFound text instead of tiles.
                await Shows(Resources.NoDataFound);
            }
            finally
            {
                lock (Store.Sync)
                {
                    Store.Categories.Remove(empty);
                }
            }
        }

        [Fact]
        public async Task ProductListLoadsMoreAndRefreshes()
        {
            // ProductBySku returns the Store's own product object, so changing its Ar name changes
            // what the shop sends. The finally block puts the old name back.
            ShopServer.Product biotrue = Store.ProductBySku("BIOTRUE-300");
            string name = biotrue.Ar;
            try
            {
                await TapItem("العناية بالعدسات");
                await Shows("== FilterItemsView ==");
                // Each product tile shows one add_to_cart2 icon, so counting the icon counts the
                // tiles.
                Assert.Equal(11, Regex.Matches(Text, "add_to_cart2").Count);

                lock (Store.Sync)
                {
                    biotrue.Ar = "محلول بايوترو الجديد";
                }
                // Tapping the pull-to-refresh marker reloads the list, which must then show the
                // product's new name.
                await Tap("(pull to refresh)");
                await Shows("محلول بايوترو الجديد");
                await Shows("(pull to refresh)");
            }
            finally
            {
                biotrue.Ar = name;
            }
        }

        [Fact]
        public async Task PromotionTabListsItsProductsWithTheirBrands()
        {
            await Tap("العروض");
            await Shows("بيلا إيليت");
            // Each promotion tile shows the product name followed by an indented line with its
            // brand.
            Assert.Contains("أكيوفيو أوازيس 6 عدسات\n  أكيوفيو\n", Text);
            Assert.Contains("أكيوفيو مويست اليومية 30 عدسة\n  أكيوفيو\n", Text);
            Assert.Contains("بيلا إيليت\n  بيلا\n", Text);
            Assert.Equal(3, Regex.Matches(Text, "add_to_cart2").Count);
        }

        [Fact]
        public async Task SearchFindsProductsByNameOrNone()
        {
            await Tap("nav_bar_search");
            // A search for part of a name must list exactly three matching tiles.
            await Type("Entry :", "رينو");
            await Shows("رينو فريش 60 مل");
            Assert.Contains("محلول رينو متعدد الاستخدامات 360 مل", Text);
            Assert.Equal(3, Regex.Matches(Text, "add_to_cart2").Count);

            await Type("Entry :", "zzz");
            // A search that matches nothing must leave no product tiles on the page.
            Assert.DoesNotContain("add_to_cart2", Text);
        }

        [Fact]
        public async Task SearchWithNoTextListsEveryProductPageByPage()
        {
            await Tap("nav_bar_search");
            // The second tap is made with the entry still empty. The results that follow must be
            // products listed with no search text.
            await Tap("nav_bar_search");
            await Shows("add_to_cart2");
            // More than ten tiles means the list is not limited to a handful of matches. Text is
            // passed as the failure message so a failing run shows the screen.
            Assert.True(Regex.Matches(Text, "add_to_cart2").Count > 10, Text);
        }

        [Fact]
        public async Task SimpleProductDetailsAddTheChosenQuantity()
        {
            await TapItem("العناية بالعدسات");
            await TapItem("محلول بايوترو 300 مل");
            await Shows("== ItemDetailView ==");
            Assert.Contains(Resources.AvailableInStock, Text);

            // The quantity starts at 1, so two taps on + and one on - give 1 + 1 + 1 - 1 = 2,
            // which is the value the pattern below expects between the buttons.
            await Tap("[ + ]");
            await Tap("[ + ]");
            await Tap("[ - ]");
            Assert.Matches(@"\[ - \]\s+2\s+\[\d+\] \[ \+ \]", Text);

            await Tap("[ السلة ]");
            Assert.Contains("» Toast: " + Resources.ProductAddedToCart, Text);
            // The cart badge beside the top-bar cart icon must then show the quantity of 2.
            Assert.Matches(@"icon_top_bar_cart\)\s+\(image circle_xxl\)\s+2", Text);
        }

        [Fact]
        public async Task ConfigurableProductShowsAVariantOutOfStock()
        {
            await TapItem("عدسات ملونة");
            await TapItem("فريش لوك كولورز");
            await Shows("FreshLook Colors Blue");
            Assert.Contains(Resources.AvailableInStock, Text);

            // Picking the variant at index 1 must show OutOfStock. Adding that variant to the cart
            // must bring up a dialog instead of a toast.
            await Pick("Picker :", 1);
            await Shows(Resources.OutOfStock);
            await Tap("[ السلة ]");
            await Shows("-- dialog --");
            Assert.Contains(Resources.OutOfStock, Text);
        }

        [Fact]
        public async Task BundleProductGoesToTheCartWithItsLensOptions()
        {
            // The second banner opens the bundle product that asks for lens prescriptions.
            await Tap("○");
            await Tap("banner-acuvue.jpg");
            await Shows("Select Left Prescription");
            await Pick("Select Left Prescription", 0);
            await Tap("[ السلة ]");
            Assert.Contains("» Toast: " + Resources.ProductAddedToCart, Text);

            lock (Store.Sync)
            {
                // The guest cart must hold one line for the bundle, with two bundle options, even
                // though only the left prescription was picked here.
                ShopServer.CartLine line = GuestCart().Items.Single();
                Assert.Equal("ACU-ASTIG", line.Sku);
                Assert.Equal(2, line.Bundle.Count);
            }
        }

        [Fact]
        public async Task ZoomShowsEveryImageAndCloses()
        {
            await Tap("العروض");
            await TapItem("أكيوفيو أوازيس 6 عدسات");
            await Tap("(image acuvue-oasys.jpg)");
            await Shows("== ZoomView ==");
            // In the zoom view, the "○" indicator moves on to the product's second image.
            await Tap("○");
            await Shows("(image acuvue-oasys-2.jpg)");

            await Tap("رجوع");
            await Shows("== ItemDetailView ==");
        }

        [Fact]
        public async Task FavouriteIconChangesAndIsRememberedAfterARestart()
        {
            await Tap("العروض");
            await TapAfter("أكيوفيو أوازيس 6 عدسات", "add_to_favourite");
            Assert.Equal("added_to_favourite", IconAfter("أكيوفيو أوازيس 6 عدسات"));

            // After a relaunch, the favourite mark must still show on the product's tile.
            await Launch();
            await Tap("العروض");
            await Shows("أكيوفيو أوازيس 6 عدسات");
            Assert.Equal("added_to_favourite", IconAfter("أكيوفيو أوازيس 6 عدسات"));

            await TapAfter("أكيوفيو أوازيس 6 عدسات", "added_to_favourite");
            // Tapping the filled icon again removes the mark, so no filled favourite icon is left
            // on the page.
            Assert.DoesNotContain("added_to_favourite", Text);
        }

        [Fact]
        public async Task FavouriteMarkedAgainFromAStaleListIsKeptOnceAndListsStillLoad()
        {
            // The product is marked from the search results, and then marked again from the older
            // Offers list, which still shows it as unmarked. It must end up marked, and the daily
            // lenses list must still load with no error dialog.
            const string moist = "أكيوفيو مويست اليومية 30 عدسة";
            await Tap("العروض");
            await Shows(moist);
            await Tap("nav_bar_search");
            await Type("Entry :", "مويست");
            await Shows(moist);
            await TapAfter(moist, "add_to_favourite");

            await Back();
            Assert.Equal("add_to_favourite", IconAfter(moist));
            await TapAfter(moist, "add_to_favourite");
            Assert.Equal("added_to_favourite", IconAfter(moist));

            await Tap("الرئيسية");
            await OpenDailyLenses();
            await Shows(moist);
            Assert.Equal("added_to_favourite", IconAfter(moist));
            Assert.DoesNotContain("-- dialog --", Text);
        }

        // ---- helpers ----

        /// <summary>
        /// Launches with the store's Android version at <paramref name="latest"/> (1.0 installed),
        /// answers the update prompt with <paramref name="answer"/>, which opens the app store, opens
        /// a category and comes back; <paramref name="onHome"/> then checks Home. The version is reset.
        /// </summary>
        private async Task AnswerUpdatePrompt(string latest, bool mandatory, string answer, Func<Task> onHome)
        {
            try
            {
                // SetAppVersion takes the installed version, the store's latest version and
                // whether the update is mandatory. The finally block sets both versions back to
                // 1.0 so that other launches show no prompt.
                Store.SetAppVersion("1.0", latest, mandatory);
                await Launch();

                await Shows(Resources.AppVersionMsg);
                await Tap(answer);
                // Whatever the answer, the store link must be opened.
                await Shows("» Opened market://details/?id=CyreTo");

                await TapItem("العدسات اللاصقة");
                await Back();
                await onHome();
            }
            finally
            {
                Store.SetAppVersion("1.0", "1.0");
            }
        }

        /// <summary>Taps the list item (tile) that shows <paramref name="name"/>.</summary>
        private Task TapItem(string name)
        {
            // Text is read once, so the search and the index lookup below work on the same
            // snapshot of the screen.
            string screen = Text;
            // Only the first occurrence of the name counts. An ordinal compare matches the Arabic
            // text exactly.
            int at = screen.IndexOf(name, StringComparison.Ordinal);
            Assert.True(at >= 0, $"\"{name}\" not shown on:\n{screen}");
            // The tile's index is the last "[n]" marker before the name. For example, in "[3] ...
            // [4] name" the command sent is "tap 4". Last throws if no marker comes before the
            // name.
            return Screen.Run("tap " + Regex.Matches(screen.Substring(0, at), @"\[(\d+)\]").Last().Groups[1].Value);
        }

        /// <summary>The favourite icon of the product tile showing <paramref name="item"/>.</summary>
        private string IconAfter(string item) =>
            Regex.Match(Text.Substring(Text.IndexOf(item, StringComparison.Ordinal)), @"\(image (add(?:ed)?_to_favourite)\)").Groups[1].Value;

        /// <summary>The first element of type <typeparamref name="T"/> on the shown page.</summary>
        private Task<T> Find<T>() where T : Element =>
            Screen.OnUi(() => Descendants(Screen.CurrentPage).OfType<T>().First());

        /// <summary>
        /// The element comes first and then each child's subtree in order, so Find returns the
        /// first match in a depth-first walk. Find's First throws if no element of that type is on
        /// the page.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));
    }
}
