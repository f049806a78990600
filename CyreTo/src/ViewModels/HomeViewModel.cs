/*
 * Builds the home screen's view model: the constructor wires four tab sections and a drawer menu
 * section, gives each tab its resource title and icon keys, registers itself in the static Global
 * holder, warns when offline, and refreshes the cart tab title. InitializeAsync then queues
 * notification, admin authentication, cart count and banner loading as separate thread-pool jobs
 * that run in no fixed order. CheckForNewAppVersion reads version entries from
 * Global.ParentChildCategoryList and may send the user to the store. The Name, NormalIcon,
 * SelectedIcon and IsSelected properties together derive the displayed Icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Plugin.LatestVersion;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels.Base;

namespace CyreTo.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        #region Variables
        private readonly ICatalogDataService _catalogDataService;
        private readonly IAuthenticationService _authenticationService;
        private bool _isOpened;
        private string _drawerImage;
        private string _userName;
        private string _profileName;
        /// <summary>
        /// These five fields back the tab-style properties below; Icon is always recomputed from
        /// the other three through OnIsSelectedChanged.
        /// </summary>
        private string name;
        private string normalIcon;
        private string selectedIcon;
        private string icon;
        private bool isSelected;
        #endregion

        #region "Constructor"
        public HomeViewModel(IConnectionService connectionService,
                             INavigationService navigationService,
                             IAuthenticationService authenticationService,
                             IDialogService dialogService,
                             ICatalogDataService catalogDataService,
                              ITabHomeSection _tabHomeSection,
                            ITabProfileSection _TabProfileSection,
                            ITabPromotionSection _tabPromotionSection,
                             ITabCartSection _tabCartSection,
                             IDrawerMenuViewSection _drawerMenuViewSection) : base(connectionService, navigationService, dialogService)
        {
            this._catalogDataService = catalogDataService;
            drawerMenuViewSection = _drawerMenuViewSection;
            this._authenticationService = authenticationService;
            Global.homeViewModel = this;
            Global.IsPaymentFinished = false;
            tabHomeSection = _tabHomeSection;
            tabHomeSection.Name = Resources.TabTextHome;
            tabHomeSection.NormalIcon = "tab_menu_home";
            tabHomeSection.SelectedIcon = "tab_menu_home_selected";

            tabPromotionSection = _tabPromotionSection;
            tabPromotionSection.Name = Resources.TabTextPromotion;
            tabPromotionSection.NormalIcon = "tab_menu_lens_promotion";
            tabPromotionSection.SelectedIcon = "tab_menu_lens_promotion_selected";
            // The promotion tab gets a back-reference to this view model, which the other tabs are
            // not given here.
            tabPromotionSection.homeViewModel = this;

            tabCartSection = _tabCartSection;
            tabCartSection.Name = Resources.TabTextCart;
            tabCartSection.NormalIcon = "tab_menu_cart";
            tabCartSection.SelectedIcon = "tab_menu_cart_selected";

            TabProfileSection = _TabProfileSection;
            TabProfileSection.Name = Resources.PROFILE;
            TabProfileSection.NormalIcon = "tab_menu_profile";
            TabProfileSection.SelectedIcon = "tab_menu_profile_selected";

            // Only shows a dialog; construction continues and the cart load below is still started
            // when offline.
            if (!_connectionService.IsConnected)
            {
                _dialogService.ShowDialog("Check internet connection", "Error", Resources.OK);
            }
            _catalogDataService.GetAllItems_Cart_Async();
            // Reads whatever cart list ApiConstants holds at this moment and stores the first
            // item's quantity as text; yields null when the list is null or empty.
            Global.CartCountFirstLoad = ApiConstants.itemListCartList?.FirstOrDefault()?.Quantity.ToString();
            UpdateCartTitle();
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Chooses selectedIcon when isSelected is true and normalIcon otherwise, e.g. selected
        /// with SelectedIcon "tab_menu_home_selected" gives that key; assigning through Icon raises
        /// a change only when the key differs.
        /// </summary>
        private async Task OnIsSelectedChanged()
        {
            Icon = isSelected ? selectedIcon : normalIcon;
        }

        public void UpdateCartTitle()
        {
            // Delegates to the cart tab section; the null-conditional makes this a no-op if no
            // cart section is set.
            tabCartSection?.UpdateCartTitle();
        }
        #endregion


        #region properties

        #region TabHomeSection

        public ITabHomeSection tabHomeSection { get; private set; }

        #endregion

        #region TabProfileSection
        public ITabProfileSection TabProfileSection { get; private set; }

        #endregion

        #region TabPromotionSection

        public ITabPromotionSection tabPromotionSection { get; private set; }
        #endregion

        #region TabCartSection

        public ITabCartSection tabCartSection { get; private set; }
        #endregion

        #region DrawerMenuSection

        public IDrawerMenuViewSection drawerMenuViewSection { get; private set; }

        /// <summary>
        /// Unlike the tab properties below, this setter raises the change notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsOpen
        {
            get =>
                _isOpened;

            set
            {
                _isOpened = value;
                OnPropertyChanged(nameof(IsOpen));
            }
        }

        public string DrawerImage
        {
            get =>
                _drawerImage;
            set
            {
                _drawerImage = value;
                OnPropertyChanged(nameof(DrawerImage));
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public string ProfileName
        {
            get => _profileName;
            set
            {
                _profileName = value;
                OnPropertyChanged(nameof(ProfileName));
            }
        }

        #endregion

        #region Tab Properties
        public string Name
        {
            get => name;
            set
            {
                // The equality check suppresses redundant change notifications; the same pattern
                // guards every tab property setter below.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string NormalIcon
        {
            get => normalIcon;
            set
            {
                if (normalIcon != value)
                {
                    normalIcon = value;
                    // Changing the normal icon recomputes Icon so an unselected tab shows the new
                    // key right away.
                    OnIsSelectedChanged();
                }
            }
        }

        public string SelectedIcon
        {
            get => selectedIcon;
            set
            {
                if (selectedIcon != value)
                {
                    selectedIcon = value;
                    OnIsSelectedChanged();
                }
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                if (icon != value)
                {
                    icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    // IsSelected is announced first, then Icon is recomputed so the visible icon
                    // follows the selection state.
                    OnPropertyChanged(nameof(IsSelected));
                    OnIsSelectedChanged();
                }
            }
        }
        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// The expression body builds a new Command each time the property is read.
        /// </summary>
        public ICommand DrawerNavBarTappedCommand =>
            new Command(OnDrawerNavBarTappedCommand);

        /// <summary>
        /// Login-related menu items are refreshed before the drawer toggles, so opening it shows
        /// the current login state; IsOpen flips between open and closed on each tap.
        /// </summary>
        async void OnDrawerNavBarTappedCommand()
        {
            IsBusy = true;
            drawerMenuViewSection.UpdateLoginMenuItems();
            IsOpen = !IsOpen;
            IsBusy = false;
        }

        public ICommand DrawerNavBarSearchCommand =>
            new Command(OnDrawerNavBarSearchCommand);

        /// <summary>
        /// IsBusy stays true while the navigation to the search page is awaited.
        /// </summary>
        async void OnDrawerNavBarSearchCommand()
        {
            IsBusy = true;
            await _navigationService.NavigateToAsync<SearchViewModel>();
            IsBusy = false;
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns without doing anything when IsConnected reports no connection.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (!await IsConnected())
            {
                return;
            }
            // The four jobs are queued and the method returns without waiting for them; exceptions
            // raised inside the queued lambdas occur after the try block has been left, so the
            // catch covers only failures while queuing.
            try
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    await _catalogDataService.GetNotificationStatus();
                });

                ThreadPool.QueueUserWorkItem(async o =>
                {
                    await _authenticationService.AuthenticateAdmin();
                });

                ThreadPool.QueueUserWorkItem(async o =>
                {
                    await _catalogDataService.LoadCartCountFromLocalCache();
                });

                ThreadPool.QueueUserWorkItem(async o =>
                {
                    // Banner loading is pushed back onto the main thread from the pool thread, so
                    // it runs on the UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await tabHomeSection.LoadDataHomeBanner();
                    });
                });
            }
            catch (Exception e)
            {

                Console.WriteLine(e);
                _dialogService.ShowToast(e.Message);
            }
        }

        public async void CheckForNewAppVersion()
        {
            try
            {
                var lst = new List<Item>();
                // Collects, in list order, the names of all categories whose ParentId equals the
                // AppVersion category id; entry 0 is read as the iOS version, entry 1 as Android,
                // entry 2 as the mandatory flag.
                Global.ParentChildCategoryList?.Where(x =>
                   x.ParentId == Convert.ToInt32(CategoryList.AppVersion))?.ForEach(x => lst.Add(new Item() { Name = x.Name }));

                // At least two entries are needed for any check to run; the mandatory flag is
                // optional.
                if (lst?.Count >= 2)
                {
                    string iosVersion = null;
                    string androidVersion = null;
                    string isMandatory = null;
                    if (lst?.Count > 0 && !string.IsNullOrEmpty(lst?[0]?.Name))
                    {
                        iosVersion = lst?[0]?.Name;
                    }
                    if (lst?.Count > 1 && !string.IsNullOrEmpty(lst?[1]?.Name))
                    {
                        androidVersion = lst?[1]?.Name;
                    }
                    if (lst?.Count > 2 && !string.IsNullOrEmpty(lst?[2]?.Name))
                    {
                        isMandatory = lst?[2]?.Name;
                    }
                    // Each entry has the form "label:value" and only the segment after the first
                    // colon is used, so an entry ending in ":1" yields "1".
                    if (isMandatory != null && isMandatory.IndexOf(":", StringComparison.Ordinal) != -1)
                    {
                        isMandatory = isMandatory.Split(':')?[1];
                    }
                    // A mandatory update clears the asked flag, so the prompt is shown again on
                    // every call rather than only once.
                    if (isMandatory == "1")
                    {
                        Global.IsAskedForUpdate = false;
                    }
                    // The iOS check runs only on iOS when a version exists and the user has not
                    // yet been asked; a version without a colon is skipped entirely.
                    if (Device.RuntimePlatform == Device.iOS && !string.IsNullOrEmpty(iosVersion) && !Global.IsAskedForUpdate)
                    {
                        if (iosVersion.IndexOf(":", StringComparison.Ordinal) != -1)
                        {
                            iosVersion = iosVersion.Split(':')?[1];
                            // The version text is parsed with the invariant culture, e.g. "2.5"
                            // gives 2.5; the prompt appears only when this exceeds
                            // Helper.AppVersionValue, say 2.4, and that value is positive. A
                            // non-numeric value throws and lands in the catch below.
                            if (!string.IsNullOrEmpty(iosVersion) && Convert.ToDouble(iosVersion, CultureInfo.InvariantCulture) > Helper.AppVersionValue && Helper.AppVersionValue > 0)
                            {
                                // The flag is set before the dialog is awaited, so further calls
                                // skip the prompt unless the update is mandatory.
                                Global.IsAskedForUpdate = true;
                                {
                                    var success = await _dialogService.ShowConfirm(Resources.AppVersionMsg, "", Resources.OK, Resources.Later);
                                    if (success)
                                    {
                                        await CrossLatestVersion.Current.OpenAppInStore();
                                    }

                                    // For a mandatory update the store opens even when the user
                                    // picks Later, so both buttons lead to the store.
                                    if (isMandatory == "1" && !success)
                                    {
                                        await CrossLatestVersion.Current.OpenAppInStore();
                                    }
                                }
                            }
                        }
                    }
                    else if (Device.RuntimePlatform == Device.Android && !string.IsNullOrEmpty(androidVersion) && !Global.IsAskedForUpdate)
                    {
                        if (androidVersion.IndexOf(":", StringComparison.Ordinal) != -1)
                        {
                            androidVersion = androidVersion.Split(':')?[1];
                            if (!string.IsNullOrEmpty(androidVersion) && Convert.ToDouble(androidVersion, CultureInfo.InvariantCulture) > Helper.AppVersionValue && Helper.AppVersionValue > 0)
                            {
                                Global.IsAskedForUpdate = true;
                                {
                                    var success = await _dialogService.ShowConfirm(Resources.AppVersionMsg, "", Resources.OK, Resources.Later); if (success)
                                    {
                                        await CrossLatestVersion.Current.OpenAppInStore();
                                    }
                                    if (isMandatory == "1" && !success)
                                    {
                                        await CrossLatestVersion.Current.OpenAppInStore();
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Any failure, including a version parse error, is passed to HandleException with
                // this label, and the method ends without prompting.
                HandleException(e, "HomeView-InitializeAsync");
            }


        }

        public void CheckIfAnyFavoriteChangesForAllSections()
        {
        }

        public async void navigationDrawerList_ItemTapped(object item)
        {
        }

        #region "Add To Cart"

        private async void OnAddToCart(Pie selectedPie)
        {
        }
        #endregion

        #region PropertyChanged Event Methods
        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        private void OnCategoryChanged()
        {
        }

        #endregion

        #endregion
    }
}
