/*
 * Backs the profile tab on top of RegisterAddressListViewModel's profile form. Selecting the tab
 * on the home page's own instance calls LoadProfile, which asks IAuthenticationService whether a
 * user is signed in, loads that user's data and builds FullName. Selecting an instance shown on
 * another page's tab bar selects Home's profile tab instead and pops to the root. The tiles open
 * the login, order and address pages, and UpdatePasswordCommand clears the three password fields
 * before it shows the popup. The name, the icon names and IsSelected are kept here in the way
 * TabSection keeps them, and Icon is recomputed whenever one of them changes.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.ViewModels;
using Xamarin.Forms;

namespace CyreTo.Services.Data
{
    /// <summary>
    /// The profile tab: the greeting or the way to sign in, the tiles for orders, addresses and the
    /// password, and the profile form. The form, its UpdateCommand and the change-password popup
    /// are RegisterAddressListViewModel's.
    /// </summary>
    public class TabProfileSection : RegisterAddressListViewModel, ITabProfileSection
    {
        /// <summary>
        /// Held so that LoadProfile can check the signed-in state each time the tab is selected.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        private string name;
        private string normalIcon;
        private string selectedIcon;
        private string icon;
        private bool isSelected;
        private string _fullName;
        private bool _isUserAuthenticated;

        /// <summary>
        /// Every service goes to RegisterAddressListViewModel, which owns the form, its loading and
        /// its update.
        /// </summary>
        public TabProfileSection(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, IAuthenticationService authenticationService, ISettingsService settingsService,
            ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService, authenticationService, settingsService, catalogDataService)
        {
            _authenticationService = authenticationService;
        }

        public ICommand LoginCommand => new Command(OnLoginCommand);
        private async void OnLoginCommand()
        {
            await _navigationService.NavigateToAsync<LoginViewModel>();
        }

        public ICommand CurrentOrderCommand => new Command(OnCurrentOrderCommand);
        private async void OnCurrentOrderCommand()
        {
            await _navigationService.NavigateToAsync<OrderCurrentViewModel>();
        }

        public ICommand HistoryCommand => new Command(OnHistoryCommand);
        private async void OnHistoryCommand()
        {
            await _navigationService.NavigateToAsync<OrderHistoryViewModel>();
        }

        public ICommand AddressesCommand => new Command(OnAddressesCommand);
        private async void OnAddressesCommand()
        {
            await _navigationService.NavigateToAsync<RegisterAddressListViewModel>();
        }

        public ICommand UpdatePasswordCommand => new Command(OnUpdatePasswordCommand);
        private void OnUpdatePasswordCommand()
        {
            // Clearing the fields first stops the popup from showing a previously typed password.
            OldPassword = "";
            Password = "";
            PasswordConfirm = "";
            DisplayPopup = true;
        }

        /// <summary>
        /// The sign-in state is read again on every call, so a user who signed in or out since the
        /// last visit gets the matching view.
        /// </summary>
        public async Task LoadProfile()
        {
            IsUserAuthenticated = _authenticationService.IsUserAuthenticated();
            if (IsUserAuthenticated)
            {
                // Customer data is loaded only when signed in; a signed-out user keeps whatever
                // the form held before.
                await LoadData();
                // LoadData sets IsNewsletterChecked without a notification.
                OnPropertyChanged(nameof(IsNewsletterChecked));
            }
            // For a first name X and a last name Y the greeting reads "X Y"; when signed out it is
            // empty.
            FullName = IsUserAuthenticated ? FirstName + " " + LastName : "";
        }

        /// <summary>
        /// Shows selectedIcon while IsSelected is true, otherwise normalIcon, as HomeViewModel does.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            Icon = isSelected ? selectedIcon : normalIcon;
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Unlike TabSection, this setter and the Name and Icon setters have no equality check, so
        /// each assignment recomputes Icon or notifies again.
        /// </summary>
        public string NormalIcon
        {
            get => normalIcon;
            set
            {
                normalIcon = value;
                OnIsSelectedChanged();
            }
        }

        public string SelectedIcon
        {
            get => selectedIcon;
            set
            {
                selectedIcon = value;
                OnIsSelectedChanged();
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// Selecting the tab on Home loads the profile. The tab bar of a detail page holds other
        /// section instances: selecting the profile there goes back to Home's profile tab.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Setting the same value again does nothing: it does not reload the profile and
                // does not navigate.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    OnIsSelectedChanged();
                    // Both the field and the notification change before the branch, so the tab bar
                    // shows the selection before loading or navigation starts.
                    if (isSelected && Global.homeViewModel?.TabProfileSection == this)
                    {
                        // LoadProfile runs without an await, so the setter returns while the
                        // profile is still loading.
                        LoadProfile();
                    }
                    else if (isSelected)
                    {
                        // Home's profile tab is selected first, so the page reached by popping to
                        // the root already shows the profile.
                        Helper.SelectHomeTabByIndex(MainTab.Profile);
                        _navigationService.PopToRootAsync();
                    }
                }
            }
        }

        public string FullName
        {
            get => _fullName;
            set
            {
                _fullName = value;
                OnPropertyChanged(nameof(FullName));
            }
        }

        public bool IsUserAuthenticated
        {
            get => _isUserAuthenticated;
            set
            {
                _isUserAuthenticated = value;
                // Notified on every assignment; LoadProfile assigns it before it loads anything.
                OnPropertyChanged(nameof(IsUserAuthenticated));
            }
        }
    }
}
