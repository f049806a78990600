/*
 * Holds static, settable state shared across the app: the selected culture, the drawer sections,
 * device and scan values, the main tab view, each tab's section view model and the home view
 * model. HomeView fills in tabMain and homeViewModel when it is built and each time it appears.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Telerik.XamarinForms.Primitives;
using CyreTo.Contracts.Services.Data;
using Plugin.Multilingual;
using CyreTo.ViewModels;

namespace CyreTo.Constants
{
    public static partial class Global
    {
        /// <summary>
        /// Initialized once, when the class is first used, from the multilingual plugin's current
        /// culture; later assignments replace it.
        /// </summary>
        public static CultureInfo selectedCultureInfo { get; set; } = CrossMultilingual.Current.CurrentCultureInfo;

        public static ObservableCollection<IDrawerMenuViewSection> drawerSections { get; set; }
        public static string ScreenDensity { get; set; }
        public static string Vendor { get; set; }
        public static string BarcodeResult { get; set; }
        public static RadTabView tabMain { get; set; }
        public static ITabHomeSection tabHomeViewModel { get; set; }
        public static ITabPromotionSection tabPromotionViewModel { get; set; }
        public static ITabCartSection tabCartViewModel { get; set; }
        public static ITabProfileSection tabProfileViewModel { get; set; }
        public static HomeViewModel homeViewModel { get; set; }
    }
}
