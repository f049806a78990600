using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// The saved-address form opened from the address list ("-1" for a new address, an id to
    /// edit). It is the checkout's address form under the name the address list navigates to.
    /// </summary>
    public class RegisterAddressDetailsViewModel : CartAddressEditViewModel
    {
        public RegisterAddressDetailsViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, IAuthenticationService authenticationService, ISettingsService settingsService, ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService, authenticationService, settingsService, catalogDataService)
        {
        }
    }
}
