/*
 * Static helpers for a shopping app. Text direction, drawer side, margins and tab order all follow
 * the current culture: only the exact name "ar" counts as right-to-left. Product records from the
 * catalog API become Item view models with formatted prices, plain-text descriptions, wishlist
 * icons and brand names. A few static properties hold shared state that other members read:
 * currency, exchange rate, store-language prefix and flags. Reading IsRtl also rewrites
 * StoreLanguage, so that prefix is only current after some direction-dependent member has been
 * read. FormatPrice relies on CurrentCurrency and CurrentRate being set before prices are built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.Services.General;
using Plugin.Multilingual;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.Primitives.SideDrawer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CyreTo.Services
{
    public static class Helper
    {
        /// <summary>
        /// Backing value for AppVersion; only the iOS branch of its getter reads it.
        /// </summary>
        static string _appVersion;

        /// <summary>
        /// Compares the culture name exactly, so a regional name such as "ar-SA" is treated as
        /// left-to-right. The getter also writes StoreLanguage on every read, so each member below
        /// that checks IsRtl refreshes that prefix as a side effect.
        /// </summary>
        public static bool IsRtl
        {
            get
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.Name == "ar")
                {
                    StoreLanguage = "ar\\";
                    return true;
                }
                else
                {
                    StoreLanguage = "";
                    return false;
                }
            }
        }

        public static string CultureName
        {
            get { return CrossMultilingual.Current.CurrentCultureInfo.Name; }
        }

        public static FlowDirection FlowDirection
        {
            get
            {
                if (IsRtl)
                {
                    return FlowDirection.RightToLeft;
                }
                else
                {
                    return FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// In Arabic the drawer opens from the right; otherwise it opens from the left.
        /// </summary>
        public static SideDrawerLocation DrawerLocation
        {
            get
            {
                if (IsRtl)
                {
                    return SideDrawerLocation.Right;
                }
                else
                {
                    return SideDrawerLocation.Left;
                }
            }
        }

        /// <summary>
        /// Nothing is shown unless notifications are allowed and the app runs on Android; on iOS
        /// the call does nothing. Each call builds a new DialogService.
        /// </summary>
        public static void DisplayNotificationAlert(string title, string message)
        {
            if (ApiConstants.AllowNotification)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    DialogService dialogService = new DialogService();
                    dialogService.ShowDialog(message, title, AppResources.Resources.OK);
                }
            }
        }

        /// <summary>
        /// Reports an exception caught while a view was being built, tagged with where it happened.
        /// </summary>
        public static void ShowInnerError(Exception e, string tag)
        {
            // Only writes to the console; the exception is not rethrown, so callers carry on after
            // reporting.
            Console.WriteLine(tag + ": " + e);
        }

        /// <summary>
        /// Turns API product records into list rows; a null list gives an empty collection. Brands
        /// are gathered once before the loop and matched against each item's category ids.
        /// </summary>
        public static ObservableCollection<Item> SetItemMenuContent(List<Item> items)
        {
            List<Item> Brands = new List<Item>();
            // Brands are the categories whose ParentId equals the numeric value of
            // CategoryList.Brands. If the global category list is null, Brands stays empty and
            // every item's Brand ends up null.
            Global.ParentChildCategoryList?.Where(x => x.ParentId == Convert.ToInt32(CategoryList.Brands))?.ForEach(x =>
            {
                Brands.Add(new Item() { Id = x.Id, Name = x.Name, Image = x.Image });
            });

            ObservableCollection<Item> lstItemMenuContent = new ObservableCollection<Item>();
            for (var j = 0; items != null && j < items.Count; j++)
            {
                Item item = new Item();
                item.Id = items[j].Id;
                item.Name = items[j].Name;
                item.Sku = items[j].Sku;
                item.Price = items[j].Price;
                // The base price is formatted first and then replaced when a lowest_price
                // attribute exists, so the row shows that lowest price instead.
                item.PriceFormatted = FormatPrice(item.Price);

                // Custom_attributes must be non-null here, and each attribute code may appear at
                // most once, or SingleOrDefault throws.
                string lowestPrice = items[j].Custom_attributes.Where(x => x.attribute_code == "lowest_price")?.Select(x => x.value)?.SingleOrDefault()?.ToString();
                if (!string.IsNullOrEmpty(lowestPrice))
                {
                    item.PriceFormatted = FormatPrice(Convert.ToDouble(lowestPrice));
                }

                item.Type_id = items[j].Type_id;

                item.ShortDescription = items[j]?.Custom_attributes?.Where(x => x.attribute_code == "short_description")?.SingleOrDefault()?.value?.ToString();

                if (!string.IsNullOrEmpty(item.ShortDescription))
                {
                    // Line breaks are turned into spaces so the stripped description reads as one
                    // running line in the list.
                    item.ShortDescription = Helper.HtmlToPlainText(item?.ShortDescription).Replace("\r\n", " ");
                }

                // Longer text is cut to its first 120 characters and ".." is appended; a
                // 200-character description becomes 122 characters.
                if (item?.ShortDescription?.Length > 120)
                {
                    item.ShortDescription = item.ShortDescription?.Substring(0, 120) + "..";
                }

                // For simple products, minimal_price becomes PriceAfter only when it parses, is
                // nonzero and differs from Price. With Price 100 and minimal_price "80",
                // PriceAfter is "80", an unformatted number string. Text that fails to parse
                // leaves d at 0, so no PriceAfter is set.
                if (item.Type_id == "simple")
                {
                    var MinPrice = items[j].Custom_attributes.Where(x => x.attribute_code == "minimal_price")?.Select(x => x.value)?.SingleOrDefault()?.ToString();
                    double d = 0;
                    double.TryParse(MinPrice, out d);
                    if (d != 0 && item.Price != d)
                    {
                        item.PriceAfter = "" + d;
                    }
                }
                else if (item.Type_id == "configurable")
                {
                    // For configurable products, both texts must parse to nonzero values that
                    // differ; only then is the "after" value kept. With before "150" and after
                    // "120", PriceAfter is "120". The "before" value only takes part in the check.
                    string pricea = items[j].Custom_attributes.Where(x => x.attribute_code == "price_after_text")?.Select(x => x.value)?.SingleOrDefault()?.ToString();
                    string priceb = items[j].Custom_attributes.Where(x => x.attribute_code == "price_before_text")?.Select(x => x.value)?.SingleOrDefault()?.ToString();
                    double dpricea = 0;
                    double dpriceb = 0;
                    if (!string.IsNullOrEmpty(pricea))
                    {
                        double.TryParse(pricea, out dpricea);
                    }
                    if (!string.IsNullOrEmpty(priceb))
                    {
                        double.TryParse(priceb, out dpriceb);
                    }
                    if (dpricea != 0 && dpriceb != 0 && dpriceb != dpricea)
                    {
                        item.PriceAfter = "" + dpricea;
                    }
                }

                // Image and thumbnail join the same small_image path to two different base URLs; a
                // missing attribute leaves just the base URL.
                item.Image = ApiConstants.ImageUrl + items[j].Custom_attributes.Where(x => x.attribute_code == "small_image").Select(x => x.value).SingleOrDefault()?.ToString();

                item.Thumnbnail = ApiConstants.ImageUrlThumnbnail + items[j].Custom_attributes.Where(x => x.attribute_code == "small_image").Select(x => x.value).SingleOrDefault()?.ToString();
                // Every row starts as not favourite and is flipped below when its id is already in
                // the wishlist.
                item.FavouriteIcon = "add_to_favourite";
                // SaveFavouriteItem keeps each id once in the wishlist, as SingleOrDefault needs.
                bool iswishListItem = ApiConstants.itemListWishList.SingleOrDefault(x => x.Id == item.Id) != null;
                if (iswishListItem)
                {
                    item.FavouriteIcon = "added_to_favourite";
                }
                // category_ids can arrive as JSON-like text, so quotes, brackets, newlines and
                // spaces are removed before splitting on commas: "[\"3\", \"12\"]" gives "3" and
                // "12". A null value leaves an empty array.
                string cats = items[j].Custom_attributes.Where(x => x.attribute_code == "category_ids").Select(x => x.value).SingleOrDefault()?.ToString();
                var catArr = new String[0];
                if (cats != null)
                {
                    cats = cats.Replace("\"", "").Replace("[", "").Replace("]", "").Replace("\n", "").Replace(" ", "");
                    catArr = cats?.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                }
                // The brand is the one brand category whose id appears in the item's categories.
                // None gives null; two matching brands would make SingleOrDefault throw.
                item.Brand = Brands?.SingleOrDefault(x => catArr?.Any(c => c == x.Id.ToString()) == true)?.Name;

                lstItemMenuContent.Add(item);
            }

            return lstItemMenuContent;
        }

        /// <summary>
        /// Compares a freshly loaded page with the rows already shown. bAdded becomes true when the
        /// current list is null or empty and items has entries, or when any incoming id is not yet
        /// listed. The last-page flag is true if any incoming item carries it. items must be
        /// non-null; an empty page returns false for every flag.
        /// </summary>
        public static (bool bAdded, bool bDeleted, bool bLastPage) CheckIfOnlineHaveUpdates(ObservableCollection<Item> listViewItems, List<Item> items)
        {
            var bAdded = false;
            var bDeleted = false;
            var IsLastPage = false;

            items.ForEach(x =>
            {
                if (listViewItems == null || listViewItems.Count == 0)
                {
                    bAdded = true;
                }
                else
                {
                    // Rows are matched by Id alone, so a changed name or price on an existing id
                    // does not set bAdded.
                    if (listViewItems.Count(a => a?.Id == x?.Id) == 0)
                    {
                        bAdded = true;
                    }
                }

                if (x.IsLastPage)
                {
                    IsLastPage = true;
                }
            });

            return (bAdded, bDeleted, IsLastPage);
        }

        /// <summary>
        /// Lowers the icon opacity by 0.1 per call and tells the caller whether it is still above
        /// zero.
        /// </summary>
        public static bool HideAnimationTimerElapsed(Item itemMenuTimerElapsed)
        {
            // The decrement is posted to the main thread, so the check below can read the opacity
            // from before this step, and a caller may see one extra true.
            Device.BeginInvokeOnMainThread(() =>
            {
                itemMenuTimerElapsed.IconOpacity = itemMenuTimerElapsed.IconOpacity - 0.1f;
            });

            if (itemMenuTimerElapsed.IconOpacity > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void ClearObservableCollection<T>(ObservableCollection<T> list)
        {
            // A null collection is ignored.
            list?.Clear();
        }

        /// <summary>
        /// Marks a product listed as a favourite, or unmarks it, and changes its icon once the
        /// wish list has taken the change.
        /// </summary>
        public static async Task ToggleFavourite(ICatalogDataService catalogDataService, Item item)
        {
            // The icon name is the only favourite state read here: any icon other than
            // "added_to_favourite" means add.
            bool bAdd = item.FavouriteIcon != "added_to_favourite";
            if (await catalogDataService.SaveFavouriteItem(item, bAdd ? OperationType.Add : OperationType.Remove))
                item.FavouriteIcon = bAdd ? "added_to_favourite" : "add_to_favourite";
        }

        /// <summary>
        /// An amount in the current currency: "#.00" always keeps two decimals but drops a zero
        /// integer part (12.3 gives "12.30", 0.5 gives ".50"); in dollars it is multiplied by
        /// CurrentRate first (100 * 0.27 gives "27.00").
        /// </summary>
        public static string FormatPrice(double price)
        {
            // Only the exact text "Dollar" applies the rate. Any other value, including null,
            // formats the raw price with the base currency. In dollars a rate of 0 gives ".00".
            if (CurrentCurrency == "Dollar")
            {
                return " " + string.Format("{0:#.00}", price * CurrentRate) + " " + Resources.CurrencyDollar;
            }
            return " " + string.Format("{0:#.00}", price) + " " + Resources.Currency;
        }

        /// <summary>
        /// Builds the detail-page Item from the API record. Unlike the list rows, descriptions keep
        /// their paragraph breaks and are not shortened.
        /// </summary>
        public static Item SetItemDetails(ItemDetails itemDetails)
        {
            Item item = new Item();

            item.Description = itemDetails.custom_attributes.SingleOrDefault(x => x.attribute_code == "description")?.value?.ToString();
            if (!string.IsNullOrEmpty(item.Description))
            {
                // A line break is put right after each opening paragraph tag, plain or
                // right-aligned. When HtmlToPlainText strips the tag, the break stays, so
                // paragraphs do not run together.
                item.Description = item?.Description?.Replace("<p>", "<p> \r\n").Replace("<p style=\"text-align: right;\">", "<p> \r\n");
                item.Description = Helper.HtmlToPlainText(item?.Description);
            }

            item.ShortDescription = itemDetails.custom_attributes.SingleOrDefault(x => x.attribute_code == "short_description")?.value?.ToString();

            if (!string.IsNullOrEmpty(item.ShortDescription))
            {
                item.ShortDescription = item?.ShortDescription?.Replace("<p>", "<p>\r\n").Replace("<p style=\"text-align: right;\">", "<p> \r\n");
                item.ShortDescription = Helper.HtmlToPlainText(item?.ShortDescription);
            }

            // sku, name and extension_attributes.stock_item are used without null checks, so they
            // must be present in the record.
            item.Sku = itemDetails.sku.ToString();
            item.SkuOrg = itemDetails.sku.ToString();
            // SkuModified and NameModified keep the text before the first '-': "ABC-RED-M" gives
            // "ABC", and text with no dash is kept whole.
            item.SkuModified = itemDetails.sku.Split(new char[] { '-' })?[0];
            item.Image = ApiConstants.ImageUrl + itemDetails?.custom_attributes?.Where(x => x.attribute_code == "image").SingleOrDefault()?.value;
            item.Quantity = itemDetails.extension_attributes.stock_item.qty;

            item.IsInStock = itemDetails?.extension_attributes?.stock_item?.is_in_stock;
            item.QuantityToAddToCart = 1;
            item.Name = itemDetails.name;
            item.NameModified = itemDetails.name.Split(new char[] { '-' })?[0];
            item.Price = itemDetails.price;
            item.Custom_attributes = itemDetails.custom_attributes;

            item.Type_id = itemDetails.type_id;
            item.SizeCode = itemDetails?.custom_attributes?.SingleOrDefault(x => x.attribute_code == "size")?.value?.ToString();
            item.ColorCode = itemDetails?.custom_attributes?.SingleOrDefault(x => x.attribute_code == "color")?.value?.ToString();
            // Both lists get their own RotatorModel for each gallery file, built from the same
            // large-image URL.
            item.ImageCollection = new ObservableCollection<RotatorModel>();
            item.ImageCollectionOrg = new List<RotatorModel>();
            itemDetails.media_gallery_entries?.ForEach(x =>
            {
                item.ImageCollection.Add(new RotatorModel(ApiConstants.ImageUrlBig + x.file));
                item.ImageCollectionOrg.Add(new RotatorModel(ApiConstants.ImageUrlBig + x.file));
            });
            // For bundles, the first option's links fill the left side and the second option's
            // links fill the right side. Each side's index is set to the position of the link
            // marked default: with links a, b (default), c the index is 1. With several defaults
            // the last one wins; with none the index is left unchanged.
            if (itemDetails.type_id == "bundle")
            {
                // bundle_product_options must be non-null for a bundle; its Count is read without
                // a null check.
                if (itemDetails?.extension_attributes?.bundle_product_options.Count >= 1)
                {
                    item.ProductLinksLeft = itemDetails?.extension_attributes?.bundle_product_options[0]?.product_links;
                    int aLeft = 0;
                    item.ProductLinksLeft?.ForEach(x =>
                    {
                        if (x.is_default)
                        {
                            item.ProductLinksLeftIndex = aLeft;
                        }
                        aLeft++;
                    });
                }
                if (itemDetails?.extension_attributes?.bundle_product_options.Count >= 2)
                {
                    int bRight = 0;
                    item.ProductLinksRight = itemDetails?.extension_attributes?.bundle_product_options[1]?.product_links;
                    bRight = 0;
                    item.ProductLinksRight?.ForEach(x =>
                    {
                        if (x.is_default)
                        {
                            item.ProductLinksRightIndex = bRight;
                        }
                        bRight++;
                    });

                }
            }
            item.LeftPrescription = "Select Left Prescription";
            item.RightPrescription = "Select Right Prescription";

            // Exactly one of the two stock labels gets text. A null or zero quantity fails the
            // comparison and shows out of stock.
            if (item?.Quantity > 0)
            {
                item.AvailableInStock = Resources.AvailableInStock;
                item.OutOfStock = "";
            }
            else
            {
                item.AvailableInStock = "";
                item.OutOfStock = Resources.OutOfStock;
            }
            return item;
        }

        /// <summary>
        /// Refreshes an existing Item in place from a newly fetched record. PriceAfter is cleared
        /// first and set again only for virtual products whose special_price parses, is nonzero and
        /// differs from the price. With price 200 and special_price "150", PriceAfter is "150".
        /// </summary>
        public static void SetItemDetailsForVirtualItem(Item selectedItem, ItemDetails itemDetails)
        {
            selectedItem.Sku = itemDetails.sku.ToString();
            selectedItem.Quantity = itemDetails.extension_attributes.stock_item.qty;
            selectedItem.IsInStock = itemDetails?.extension_attributes?.stock_item?.is_in_stock;
            selectedItem.Name = itemDetails.name;
            selectedItem.Price = itemDetails.price;
            selectedItem.PriceAfter = "";
            if (itemDetails.type_id == "virtual")
            {
                string splprice = itemDetails?.custom_attributes?.Where(x => x.attribute_code == "special_price")?.Select(x => x.value)?.SingleOrDefault()?.ToString();
                double discountprice = 0;
                double.TryParse(splprice, out discountprice);
                if (discountprice != 0 && itemDetails.price != discountprice)
                {
                    selectedItem.PriceAfter = discountprice.ToString();
                }
            }

            selectedItem.AvailableInStock = "";
            selectedItem.OutOfStock = "";
            if (selectedItem.Quantity > 0)
            {
                selectedItem.AvailableInStock = Resources.AvailableInStock;
                selectedItem.OutOfStock = "";
            }
            else
            {
                selectedItem.AvailableInStock = "";
                selectedItem.OutOfStock = Resources.OutOfStock;
            }
        }

        /// <summary>
        /// Written by the IsRtl getter: "ar\\" (the two letters followed by one backslash) in
        /// Arabic, empty otherwise.
        /// </summary>
        public static string StoreLanguage { get; set; }

        /// <summary>
        /// These strings give direction-aware values as text: "Right" and "End" in Arabic, "Left"
        /// and "Start" otherwise.
        /// </summary>
        public static string RightOrLeft
        {
            get
            {
                if (IsRtl)
                {
                    return "Right";
                }
                else
                {
                    return "Left";
                }
            }
        }


        public static string EndOrStartReverse
        {
            get
            {
                if (IsRtl)
                {
                    return "End";
                }
                else
                {
                    return "Start";
                }
            }
        }

        /// <summary>
        /// With a screen height of 800, this gives 300.
        /// </summary>
        public static double ScreenHeightCenter
        {
            get { return App.ScreenHeight / 2 - 100; }
        }

        /// <summary>
        /// Reads the live main page width, so a main page must already exist; a width of 400 gives
        /// 300.
        /// </summary>
        public static double ScreenWidthCenter
        {
            get { return Application.Current.MainPage.Width / 2 + 100; }
        }

        /// <summary>
        /// With a screen height of 800, a home category row is 180 high and a category row 200.
        /// </summary>
        public static double ScreenHeightHomeCategoryListViewItem
        {
            get { return App.ScreenHeight / 4 - 20; }
        }

        public static double ScreenHeightCategoryListViewItem
        {
            get { return App.ScreenHeight / 4; }
        }

        public static bool ChangeLanguageFlag { get; set; }

        /// <summary>
        /// Read by FormatPrice; set it, together with CurrentRate, before building prices.
        /// </summary>
        public static string CurrentCurrency { get; set; }

        public static double CurrentRate { get; set; }

        /// <summary>
        /// Steps run in this order: decode entities, remove whitespace between tags, turn br tags
        /// into newlines, strip the remaining tags. Because decoding comes first, encoded text like
        /// "&amp;lt;b&amp;gt;" becomes a real tag and is stripped too. For
        /// "&lt;p&gt;A&lt;/p&gt;\n&lt;p&gt;B&lt;br/&gt;C&lt;/p&gt;" the result is "AB", a newline
        /// and "C". Adjacent paragraphs join, which is why SetItemDetails adds breaks first. Input
        /// must be non-null, since Regex.Replace rejects null; callers check for empty text first.
        /// </summary>
        public static string HtmlToPlainText(string html)
        {
            const string tagWhiteSpace = @"(>|$)(\s|\n|\r)+<";//matches one or more (white space or line breaks) between '>' and '<'
            const string stripFormatting = @"<[^>]*(>|$)";//match any character between '<' and '>', even when end tag is missing
            const string lineBreak = @"<(br|BR)\s{0,1}\/{0,1}>";//matches: <br>,<br/>,<br />,<BR>,<BR/>,<BR />
            Regex lineBreakRegex = new Regex(lineBreak, RegexOptions.Multiline);
            Regex stripFormattingRegex = new Regex(stripFormatting, RegexOptions.Multiline);
            Regex tagWhiteSpaceRegex = new Regex(tagWhiteSpace, RegexOptions.Multiline);

            var text = html;
            //Decode html specific characters
            text = System.Net.WebUtility.HtmlDecode(text);
            //Remove tag whitespace/line breaks
            text = tagWhiteSpaceRegex.Replace(text, "><");
            //Replace <br /> with line breaks
            text = lineBreakRegex.Replace(text, Environment.NewLine);
            //Strip formatting
            text = stripFormattingRegex.Replace(text, string.Empty);

            return text;
        }

        /// <summary>
        /// In Arabic the four tabs are reversed: Home 3, Promotion 2, Cart 1, Profile 0;
        /// left-to-right uses 0 to 3. A value outside these four falls back to index 0.
        /// Global.tabMain must hold at least four items. Only the left-to-right branch also sets
        /// SelectedItem.
        /// </summary>
        public static void SelectHomeTabByIndex(MainTab index)
        {
            int tabindex = 0;
            if (Helper.IsRtl)
            {
                if (index == MainTab.Home)
                {
                    tabindex = 3;
                }
                else if (index == MainTab.Promotion)
                {
                    tabindex = 2;
                }
                else if (index == MainTab.Cart)
                {
                    tabindex = 1;
                }
                else if (index == MainTab.Profile)
                {
                    tabindex = 0;
                }
                (Global.tabMain.Items[tabindex]).IsSelected = true;
            }
            else
            {
                if (index == MainTab.Home)
                {
                    tabindex = 0;
                }
                else if (index == MainTab.Promotion)
                {
                    tabindex = 1;
                }
                else if (index == MainTab.Cart)
                {
                    tabindex = 2;
                }
                else if (index == MainTab.Profile)
                {
                    tabindex = 3;
                }

                Global.tabMain.SelectedItem = Global.tabMain.Items[tabindex];
                (Global.tabMain.Items[tabindex]).IsSelected = true;
            }
        }

        /// <summary>
        /// iOS returns whatever was stored through the setter. Android builds the label plus
        /// version from the platform IAppVersion service. Any other platform gives an empty string,
        /// so the setter only matters on iOS.
        /// </summary>
        public static string AppVersion
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return _appVersion;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    var appVersion = DependencyService.Get<IAppVersion>().GetVersion();
                    var appBuild = DependencyService.Get<IAppVersion>().GetBuild();
                    return AppResources.Resources.AppVersion + appVersion;
                }

                return "";
            }
            set
            {
                _appVersion = value;
            }
        }
        /// <summary>
        /// On iOS the stored AppVersion must be a bare number such as "1.5", which gives 1.5 in any
        /// device language.
        /// </summary>
        public static double AppVersionValue
        {
            // Both branches parse with the invariant culture, so the version must be a plain
            // decimal; text like "1.2.3" cannot be parsed and throws. Platforms other than iOS and
            // Android give 0.
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Convert.ToDouble(AppVersion, CultureInfo.InvariantCulture);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    var appVersion = DependencyService.Get<IAppVersion>().GetVersion();
                    var appBuild = DependencyService.Get<IAppVersion>().GetBuild();
                    return Convert.ToDouble(appVersion, CultureInfo.InvariantCulture);
                }

                return 0;
            }

        }

        public static Thickness MarginCartCount
        {
            get
            {
                // An empty or missing cart count counts as 0; a non-numeric value would throw.
                var cartCount = Convert.ToInt32(!string.IsNullOrEmpty(Global.CartCountFirstLoad) ? Global.CartCountFirstLoad : "0");
                // The badge offset depends on platform, text direction and whether the count has
                // two digits (above 9). On Android left-to-right, "12" gives left 20 and right
                // -12, while "5" gives left 23.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Helper.IsRtl)
                    {
                        return cartCount > 9 ? new Thickness() { Left = -15, Top = 0, Right = 15, Bottom = 22 } : new Thickness() { Left = -18, Top = 0, Right = 18, Bottom = 22 };
                    }
                    else
                    {
                        return cartCount > 9 ? new Thickness() { Left = 16, Top = 0, Right = -16, Bottom = 22 } : new Thickness() { Left = 18, Top = 0, Right = -18, Bottom = 22 };
                    }
                }
                else
                {
                    if (Helper.IsRtl)
                    {
                        return cartCount > 9 ? new Thickness() { Left = -4, Top = 5, Right = 33, Bottom = 0 } : new Thickness() { Left = 0, Top = 5, Right = 28, Bottom = 0 };
                    }
                    else
                    {
                        return cartCount > 9 ? new Thickness() { Left = 20, Top = 5, Right = -12, Bottom = 0 } : new Thickness() { Left = 23, Top = 5, Right = -12, Bottom = 0 };
                    }
                }

            }
        }

        public static Thickness MarginCartImage
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS pulls the cart image in by 7 on both sides; other platforms only on the
                    // right.
                    return new Thickness() { Left = -7, Top = 5, Right = -7, Bottom = 0 };
                }
                else
                {
                    return new Thickness() { Left = 0, Top = 5, Right = -7, Bottom = 0 };
                }

            }
        }

        /// <summary>
        /// Shifts the image 6 toward the outer edge, which swaps sides in Arabic.
        /// MarginLensTabImageLeft below is its mirror.
        /// </summary>
        public static Thickness MarginLensTabImageRight
        {
            get
            {
                if (Helper.IsRtl)
                {
                    return new Thickness() { Left = -6, Top = 0, Right = 0, Bottom = 0 };
                }
                else
                {
                    return new Thickness() { Left = 0, Top = 0, Right = -6, Bottom = 0 };
                }
            }
        }

        public static Thickness MarginLensTabImageLeft
        {
            get
            {
                if (Helper.IsRtl)
                {
                    return new Thickness() { Left = 0, Top = 0, Right = -6, Bottom = 0 };
                }
                else
                {
                    return new Thickness() { Left = -6, Top = 0, Right = 0, Bottom = 0 };
                }
            }
        }

        public static LayoutOptions VerticalOptionsCartCount
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the cart count is centred vertically; other platforms place it at the
                    // top.
                    return LayoutOptions.Center;
                }
                else
                {
                    return LayoutOptions.Start;
                }

            }
        }

        public static bool CancelCachingAfterLanguChanged { get; set; }

        /// <summary>
        /// Applies case-sensitive, ordinal replacements in sequence, each run only when its phrase
        /// is present. Each replacement also removes every hyphen from the whole string. Longer
        /// phrases such as "Express worldwide" and "Express easy" come before bare "Express", so
        /// they are translated whole and not split. Some phrases are deleted rather than
        /// translated. methodName must be non-null.
        /// </summary>
        public static string TranslateShippingMethodTitle(string methodName)
        {
            if (methodName.IndexOf("SmsaShipping Method", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("SmsaShipping Method", "شحن سمسا إكسبريس").Replace("-", "");
            }
            if (methodName.IndexOf("Shipping Way", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Shipping Way", "").Replace("-", "");
            }
            if (methodName.IndexOf("Smsa Shipping", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Smsa Shipping", "").Replace("-", "");
            }
            if (methodName.IndexOf("DHL", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("DHL", "دي إتش إل").Replace("-", "");
            }
            if (methodName.IndexOf("Express worldwide", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Express worldwide", "إكسبريس دولي").Replace("-", "");
            }
            if (methodName.IndexOf("Economy select", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Economy select", "إقتصادي").Replace("-", "");
            }
            if (methodName.IndexOf("Express easy", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Express easy", "إكسبريس إزي").Replace("-", "");
            }
            // Only an "Express" not already consumed by the longer phrases above is still present
            // to be replaced here.
            if (methodName.IndexOf("Express", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Express", "إكسبريس").Replace("-", "");
            }
            if (methodName.IndexOf("Aramex", StringComparison.Ordinal) != -1)
            {
                methodName = methodName.Replace("Aramex", "أرامكس").Replace("-", "");
            }
            return methodName;
        }

    }
}
