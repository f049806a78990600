/*
 * Builds and maintains the side drawer menu and handles taps on its entries. The constructor and
 * UpdateLoginMenuItems fill the observable menuList with one sign-in or sign-out entry, chosen by
 * whether the user is authenticated, followed by six fixed entries: settings, about, privacy,
 * terms, contact and language. DrawerMenuItemCommand matches a tapped entry by its Title against
 * localized resource strings, closes the drawer through the shared Global.homeViewModel and
 * navigates to the matching page. The sign-out branch also logs out, resets the cart state and
 * rewrites the menu in place. SocialCommand opens an external web page chosen by a string key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Akavache;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.ViewModels;
using Xamarin.Forms;

namespace CyreTo.Services.Data
{
    /// <summary>
    /// Holds the drawer menu state. The first entry is the sign-in/sign-out toggle, and the
    /// sign-out branch finds it again by its Id, so both list builders must keep giving it Id -1 or
    /// -2.
    /// </summary>
    public class DrawerMenuViewSection : BaseService, IDrawerMenuViewSection
    {
        #region Fields
        /// <summary>
        /// Collaborators supplied by the constructor; the connection service is also handed to
        /// BaseService.
        /// </summary>
        private readonly ICatalogDataService _catalogDataService;
        private readonly IDialogService _dialogService;
        private readonly IConnectionService _connectionService;
        private readonly INavigationService _navigationService;
        #endregion

        #region Properties
        /// <summary>
        /// The setter raises no change notification, so a newly assigned collection would not reach
        /// existing bindings; the code here only mutates the collection created in the constructor.
        /// </summary>
        public ObservableCollection<DrawerMenuItem> menuList { get { return _menuList; } set { _menuList = value; } }

        private ObservableCollection<DrawerMenuItem> _menuList;

        /// <summary>
        /// Queried at construction, on rebuild and on sign-out to decide between the sign-in and
        /// sign-out entries.
        /// </summary>
        private IAuthenticationService _authenticationService;
        #endregion

        #region Commands

        /// <summary>
        /// The expression-bodied property creates a new Command on every read, so each binding that
        /// reads it gets its own instance.
        /// </summary>
        public ICommand SocialCommand => new Command<object>(OnSocialCommand);
        private async void OnSocialCommand(object param)
        {
            // param must not be null because ToString is called on it. Each known key opens a
            // fixed address through Device.OpenUri, and a key that matches none of the branches
            // does nothing.
            if (param.ToString() == "social_snap")
            {
                Device.OpenUri(new Uri("http://www.google.com/"));
            }
            else if (param.ToString() == "social_twitter")
            {
                Device.OpenUri(new Uri("https://twitter.com/telsatro"));
            }
            else if (param.ToString() == "social_google")
            {
                Device.OpenUri(new Uri("http://www.google.com/"));
            }
            else if (param.ToString() == "social_facebook")
            {
                Device.OpenUri(new Uri("https://www.facebook.com/Telsatro.Online"));
            }
            else if (param.ToString() == "PoweredBy")
            {
                Device.OpenUri(new Uri("http://www.Telsatro.com"));
            }
          
        }

        /// <summary>
        /// Like SocialCommand, this returns a fresh Command on each read; the tapped DrawerMenuItem
        /// is passed in as the parameter.
        /// </summary>
        public ICommand DrawerMenuItemCommand => new Command<DrawerMenuItem>(OnDrawerMenuItemCommand);

        /// <summary>
        /// item must not be null. Matching is by exact Title text, so an entry is handled only if
        /// its Title equals one of the resource strings read at tap time; otherwise the tap is
        /// ignored.
        /// </summary>
        private async void OnDrawerMenuItemCommand(DrawerMenuItem item)
        {
           

            var title = item.Title;

            if (title == Resources.menuWHATSNEW)
            {
                // What's New is shown as a search. The only filter set is a single Category entry
                // whose Id is the WhatsNew enum value, and CategoryList is set to Search.
                SearchList searchlist = new SearchList();

                // All five filter lists are created, so none of them is null when the object is
                // passed to FilterItemsViewModel.
                searchlist.Brand = new List<CyreTo.Models.Item>();
                searchlist.Category = new List<CyreTo.Models.Item>();
                searchlist.Type = new List<CyreTo.Models.Item>();
                searchlist.Age = new List<CyreTo.Models.Item>();
                searchlist.Color = new List<CyreTo.Models.Item>();
                searchlist.Category.Add(new CyreTo.Models.Item() { Id = Convert.ToInt32(CategoryList.WhatsNew), Brand = Resources.menuWHATSNEW });
                searchlist.CategoryList = CategoryList.Search;

                // Every branch closes the drawer on the shared home view model before it
                // navigates.
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<FilterItemsViewModel>(searchlist);
            }

            else if (title == Resources.menuABOUTUS)
            {
                Global.homeViewModel.IsOpen = false;
                // The resource title is passed as the navigation parameter, so WebFormViewModel
                // receives the same text that selected this branch.
                await _navigationService.NavigateToAsync<WebFormViewModel>(Resources.menuABOUTUS);
            }
            else if (title == Resources.menuPRIVACYPOLICY)
            {
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<WebFormViewModel>(Resources.menuPRIVACYPOLICY);
            }
            else if (title == Resources.menuTERMS)
            {
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<WebFormViewModel>(Resources.menuTERMS);
            }
            else if (title == Resources.menuContactUs)
            {
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<WebFormViewModel>(Resources.menuContactUs);
            }
            else if (title == Resources.menuLangauge)
            {
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<ChangeLanguageViewModel>();
            }
            else if (title == Resources.menuEditProfile)
            {
                Global.homeViewModel.IsOpen = false;
                // The edit-profile entry opens the address list page, not a separate profile page.
                await _navigationService.NavigateToAsync<RegisterAddressListViewModel>();
            }
            else if (title == Resources.menuSETTINGS)
            {
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<SettingsViewModel>(Resources.menuSETTINGS);
            }
            else if (title == Resources.menuSIGNOUT)
            {
                Global.homeViewModel.IsOpen = false;

                // If the session is no longer authenticated when the sign-out entry is tapped, the
                // entry acts like sign-in and opens the login page.
                if (_authenticationService.IsUserAuthenticated())
                {
                    // Runs in this order: logout, reset the cart count to "0" in memory and in the
                    // local cache, refresh the cart title, then reload the cart tab. This way the
                    // cart shows the guest state before the confirmation dialog appears.
                    await _authenticationService.Logout();

                    Global.CartCountFirstLoad = "0";
                    // The stored guest address is cleared as well, so no address carries over into
                    // the next session.
                    Global.GuestAddress = null;
                    await _catalogDataService.SaveCartCountToLocalCache(Global.CartCountFirstLoad);

                    Global.homeViewModel.UpdateCartTitle();
                    // Raises the cart-updated flag so other code that reads Global.IsCartUpdated
                    // knows the cart changed.
                    Global.IsCartUpdated = true;

                    await Global.homeViewModel.tabCartSection.LoadData();

                    // The menu is rewritten only after the awaited dialog call completes.
                    await _dialogService.ShowDialog(Resources.LogoutSuccessfully, "", Resources.OK);

                    // Instead of rebuilding the list, the sign-out entry (Id -2) is turned into
                    // the sign-in entry in place: Id -1 with sign-in titles. SingleOrDefault
                    // throws if more than one entry has the same Id, so each of these Ids may
                    // appear at most once in menuList.
                    var itemToRemove = menuList.SingleOrDefault(x => x.Id == (-2));

                    if (itemToRemove != null)
                    {
                        itemToRemove.Id = -1;
                        itemToRemove.Title = Resources.menuSIGNIN;
                        itemToRemove.MainTitle = Resources.menuSIGNIN;
                    }

                    // An entry with Id -3 is removed on sign-out. Neither the constructor nor
                    // UpdateLoginMenuItems adds such an entry, so this step removes nothing unless
                    // one was put into menuList some other way.
                    itemToRemove = menuList.SingleOrDefault(x => x.Id == (-3));
                    if (itemToRemove != null)
                    {
                        menuList.Remove(itemToRemove);
                    }

                    // After sign-out the app returns to the Home tab and the drawer is closed
                    // again.
                    Helper.SelectHomeTabByIndex(MainTab.Home);
                    Global.homeViewModel.IsOpen = false;
                }
                else {
                    Global.homeViewModel.IsOpen = false;
                    await _navigationService.NavigateToAsync<LoginViewModel>();
                }
            }
            else if (title == Resources.menuSIGNIN)
            {
                // Sign-in only navigates to the login page; the menu is not changed here.
                Global.homeViewModel.IsOpen = false;
                await _navigationService.NavigateToAsync<LoginViewModel>();
            }
        }

        #endregion

        /// <summary>
        /// cache is optional and is passed to BaseService as given, including when it is null.
        /// </summary>
        public DrawerMenuViewSection(IConnectionService connectionService,
            INavigationService navigationService, IDialogService dialogService,
            ICatalogDataService catalogDataService,
            IAuthenticationService authenticationService,
            IBlobCache cache = null)
            : base(connectionService, cache)
        {
            _catalogDataService = catalogDataService;
            _dialogService = dialogService;
            _navigationService = navigationService;
            _connectionService = connectionService;
            _authenticationService = authenticationService;

            // The collection is created once here; later changes clear and refill this same
            // instance, so existing bindings stay attached.
            menuList = new ObservableCollection<DrawerMenuItem>();

            {
                // The authentication state at construction decides whether the first entry is
                // sign-in (Id -1) or sign-out (Id -2).
                if (!_authenticationService.IsUserAuthenticated())
                {
                    menuList.Add(new DrawerMenuItem { Id = -1, MainTitle = Resources.menuSIGNIN, Title = Resources.menuSIGNIN, Icon = "menu_login", TargetType = typeof(LoginViewModel) });

                }
                else {
                    menuList.Add(new DrawerMenuItem { Id = -2, MainTitle = Resources.menuSIGNOUT, Title = Resources.menuSIGNOUT, Icon = "menu_login", TargetType = typeof(LoginViewModel) });

                }


                                                                      // The remaining entries leave Id at its default, so
                                                                      // they are matched only by Title when tapped.
                                                                      menuList.Add(new DrawerMenuItem
                    {
                        MainTitle = Resources.menuSETTINGS,
                        Title = Resources.menuSETTINGS,
                        Icon = "menu_settings",
                        TargetType = typeof(SettingsViewModel)
                    });

                menuList.Add(new DrawerMenuItem
                {
                    MainTitle = Resources.menuABOUTUS,
                    Title = Resources.menuABOUTUS,
                    Icon = "menu_aboutus",
                    TargetType = typeof(WebFormViewModel)
                });

                menuList.Add(new DrawerMenuItem
                {
                    MainTitle = Resources.menuPRIVACYPOLICY,
                    Title = Resources.menuPRIVACYPOLICY,
                    Icon = "menu_privacy",
                    TargetType = typeof(WebFormViewModel)
                });

                menuList.Add(new DrawerMenuItem
                {
                    MainTitle = Resources.menuTERMS,
                    Title = Resources.menuTERMS,
                    Icon = "menu_terms",
                    TargetType = typeof(WebFormViewModel)
                });

                menuList.Add(new DrawerMenuItem
                {
                    MainTitle = Resources.menuContactUs,
                    Title = Resources.menuContactUs,
                    Icon = "menu_contact",
                    TargetType = typeof(WebFormViewModel)
                });

                menuList.Add(new DrawerMenuItem
                {
                    MainTitle = Resources.menuLangauge,
                    Title = Resources.menuLangauge,
                    Icon = "menu_language",
                    TargetType = typeof(ChangeLanguageViewModel)
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole list after the login state changes, with the same entries in the same
        /// order as the constructor. Clearing and refilling the existing collection keeps UI
        /// bindings on the same instance. menuList must not be null: the null-conditional operators
        /// cover only the first two calls, and the later Add calls dereference it directly.
        /// </summary>
        public void UpdateLoginMenuItems()
        {
            menuList?.Clear();

            // The current authentication state picks the first entry in the same way as the
            // constructor: Id -1 for sign-in or Id -2 for sign-out.
            if (!_authenticationService.IsUserAuthenticated())
            {
                menuList?.Add(new DrawerMenuItem { Id=-1,MainTitle = Resources.menuSIGNIN, Title = Resources.menuSIGNIN, Icon = "menu_login", TargetType = typeof(LoginViewModel) });

            }
            else
            {
                menuList?.Add(new DrawerMenuItem { Id =-2, MainTitle = Resources.menuSIGNOUT, Title = Resources.menuSIGNOUT, Icon = "menu_login", TargetType = typeof(LoginViewModel) });
            }


            // The fixed entries follow in the constructor's order, so the list is laid out the
            // same whichever path built it.
            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuSETTINGS,
                Title = Resources.menuSETTINGS,
                Icon = "menu_settings",
                TargetType = typeof(SettingsViewModel)
            });

            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuABOUTUS,
                Title = Resources.menuABOUTUS,
                Icon = "menu_aboutus",
                TargetType = typeof(WebFormViewModel)
            });

            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuPRIVACYPOLICY,
                Title = Resources.menuPRIVACYPOLICY,
                Icon = "menu_privacy",
                TargetType = typeof(WebFormViewModel)
            });

            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuTERMS,
                Title = Resources.menuTERMS,
                Icon = "menu_terms",
                TargetType = typeof(WebFormViewModel)
            });

            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuContactUs,
                Title = Resources.menuContactUs,
                Icon = "menu_contact",
                TargetType = typeof(WebFormViewModel)
            });

            menuList.Add(new DrawerMenuItem
            {
                MainTitle = Resources.menuLangauge,
                Title = Resources.menuLangauge,
                Icon = "menu_language",
                TargetType = typeof(ChangeLanguageViewModel)
            });
        }

        /// <summary>
        /// Backing field for Name; none of the menu logic in this class reads it.
        /// </summary>
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                // The notification is raised only when the value actually changes, so setting the
                // same string again does not refresh bindings.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Backing field for Icon; this is separate from the Icon set on each DrawerMenuItem.
        /// </summary>
        private string icon;

        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                // As with Name, the change notification fires only on a different value.
                if (icon != value)
                {
                    icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }
    }
}
