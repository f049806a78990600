/*
 * Backs a customer profile screen: it loads the signed-in customer through the authentication
 * service, copies name, email and newsletter flag into bindable properties, and turns each stored
 * address into a list row. Commands let the view open an address, add one, delete one, save the
 * profile fields, and change the password through a popup. Every write follows the same order:
 * fetch a fresh customer with the global user token, change it, send the whole customer back, and
 * treat only the reply "OK" as success. DisplayProgressPopup is raised around each server round
 * trip and lowered on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Akavache;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static CyreTo.Models.Enums;

namespace CyreTo.ViewModels
{
    public class RegisterAddressListViewModel : ViewModelBase
    {
        /// <summary>
        /// Reads and writes the customer record and checks email and password formats; every
        /// command that touches server data goes through it.
        /// </summary>
        readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogDataService _catalogDataService;


        /// <summary>
        /// Backing field for the password-change popup's visibility, set to false by the cancel
        /// command and by a successful password change.
        /// </summary>
        bool _displayPopup;
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command instance.
        /// </summary>
        public ICommand BackCommand =>
           new Command(OnBackCommand);

        private async void OnBackCommand()
        {
            await _navigationService.PopToAsync();
        }


        public ICommand AddressDetailsCommand =>
          new Command<Item>(OnAddressDetailsCommand);

        private async void OnAddressDetailsCommand(Item item)
        {
            // The address id travels to the details page as a string in the navigation data.
            await _navigationService.NavigateToAsync<RegisterAddressDetailsViewModel>(item.Id.ToString());
        }


        public ICommand AddressAddNewCommand =>
        new Command(OnAddressAddNewCommand);

        private async void OnAddressAddNewCommand()
        {
            // Sends "-1" in place of a real address id, which this view model uses to open the
            // details page for a new address.
            await _navigationService.NavigateToAsync<RegisterAddressDetailsViewModel>("-1");
        }



        public ICommand AddressDeleteCommand =>
        new Command<Item>(OnAddressDeleteCommand);

        /// <summary>
        /// Deletes by fetching the current customer, rebuilding its address list without the chosen
        /// row, and uploading the whole customer; for example, addresses with ids 5, 7 and 9 and a
        /// tap on 7 upload a list of 5 and 9.
        /// </summary>
        private async void OnAddressDeleteCommand(Item item)
        {
            DisplayProgressPopup = true;
            Customer user = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
            var addressList = new List<Address>();

            // Copies every address whose id differs from the tapped item's, so any address sharing
            // that id is dropped too.
            user?.addresses?.Where(y => y.id != item.Id).ForEach(x => addressList.Add(x));
            if (user != null)
                user.addresses = addressList;
            var rootCustumerObj = new CustomerRootObject();
            rootCustumerObj.customer = user;

            string result = await _authenticationService.UpdateUserData(rootCustumerObj);

            // Success is the exact string "OK"; null or any other reply shows the retry dialog
            // instead.
            if (result != null && result == "OK")


            {
                await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                _dialogService.ShowToast(Resources.DataUpdated);
                // The list is rebuilt from the server copy, so the row disappears only after the
                // update was accepted.
                await LoadData();
                DisplayProgressPopup = false;
            }
            else
            {
                await
                    _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
            }

            // Reached on both branches, so the progress popup closes whether the update succeeded
            // or failed.
            DisplayProgressPopup = false;
        }

        public ICommand UpdateCommand =>
            new Command(OnUpdateCommand);

        /// <summary>
        /// Saves only first name, last name, email and the newsletter flag onto a freshly fetched
        /// customer; addresses and other fields go back as the server returned them.
        /// </summary>
        private async void OnUpdateCommand()
        {
            if (!IsFormValid())
                return;

            if (!base._connectionService.IsConnected)
            {
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "", Resources.OK);
                return;
            }
            DisplayProgressPopup = true;
            Customer user = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
            if (user == null)
            {
                // The progress popup is closed here because this branch returns before the common
                // close at the end.
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
                return;
            }
            var rootCustumerObj = new CustomerRootObject();

            user.firstname = FirstName;
            user.lastname = LastName;
            user.email = Email;
            // The newsletter flag is stored inside the customer's extension attributes rather than
            // on the customer itself.
            user.extension_attributes.is_subscribed = IsNewsletterChecked;

            rootCustumerObj.customer = user;

            string result = await _authenticationService.UpdateUserData(rootCustumerObj);

            if (result != null && result == "OK")

            {
                await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                _dialogService.ShowToast(Resources.DataUpdated);
                await
                    _dialogService.ShowDialog(Resources.DataUpdated, "", Resources.OK);
            }
            else
            {
                await
                    _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
            }

            DisplayProgressPopup = false;
        }

        public ICommand CancelPopupCommand =>
            new Command(OnCancelPopupCommand);

        private void OnCancelPopupCommand()
        {
            DisplayPopup = false;
        }

        public ICommand AcceptPopupCommand =>
            new Command(OnAcceptPopupCommand);

        private async void OnAcceptPopupCommand()
        {
            // Validation and the connection check both run before the progress popup is shown, so
            // an early return leaves nothing to close.
            if (!IsFormValidUpdatePassword())
                return;

            if (!base._connectionService.IsConnected)
            {
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "", Resources.OK);
                return;
            }
            DisplayProgressPopup = true;
            bool result = await _authenticationService.ChangeUserPassword(OldPassword, Password);
            // Closed before the result is read, so both branches show their dialog with the
            // progress popup already hidden.
            DisplayProgressPopup = false;

            if (result)
            {
                // The popup closes only on success; on failure it stays open for another try.
                DisplayPopup = false;
                await _dialogService.ShowDialog(Resources.DataUpdated, "", Resources.OK);
            }
            else
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so the view is not told when LoadData
        /// assigns it.
        /// </summary>
        public bool IsNewsletterChecked { get; set; } = false;

        private string EmailTemp = "";


        public RegisterAddressListViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, IAuthenticationService authenticationService, ISettingsService settingsService,
            ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;
        }

        /// <summary>
        /// The navigation data is not used; every visit reloads the profile from the server.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            await LoadData();
        }


        /// <summary>
        /// Fetches the customer, copies profile fields only when one came back, then rebuilds the
        /// address rows; a null customer leaves the fields unchanged and the list empty.
        /// </summary>
        public async Task LoadData()
        {
            DisplayProgressPopup = true;
            Customer user = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);

            if (user != null)
            {
                FirstName = user.firstname;
                LastName = user.lastname;
                Email = user.email;

                IsNewsletterChecked = user.extension_attributes.is_subscribed;

            }

            // A new collection is assigned on each load rather than clearing the old one, so rows
            // never accumulate across reloads.
            ListViewItems = new ObservableCollection<Item>();
            user?.addresses.ForEach(x =>
            {
                ListViewItems.Add(
                    new Item
                    {
                        NameModified = x.prefix,
                        Id = x.id,
                        Name = x.firstname + " " + x.lastname,
                        Description = x.country_id + " , " + (x.country_id == "SA" ? (x?.region?.region) + " , " : "") + x.city,

                        ShortDescription = x.street?[0] + " , " + x.telephone
                    });
            });
            DisplayProgressPopup = false;
        }

        /// <summary>
        /// Checks run in order and the first failure shows its dialog and returns false; ShowDialog
        /// is not awaited, so the caller returns while the dialog is still on screen.
        /// </summary>
        private bool IsFormValid()
        {
            // Trim makes a whitespace-only value count as empty.
            if (string.IsNullOrEmpty(FirstName?.Trim()))
            {
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return false;
            }

            if (string.IsNullOrEmpty(LastName?.Trim()))
            {
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return false;
            }

            if (string.IsNullOrEmpty(Email?.Trim()))
            {
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return false;
            }

            // The untrimmed Email is passed to the format check, though the emptiness check above
            // used the trimmed one.
            if (!_authenticationService.IsValidEmail(Email))
            {
                _dialogService.ShowDialog(Resources.InvalidEmail, "Error", Resources.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the old password, the new password, its strength, the confirmation, and the match
        /// between them, in that order, stopping at the first failure.
        /// </summary>
        private bool IsFormValidUpdatePassword()
        {
            // Never changes from false, so every failing branch returns false and only the final
            // line returns true.
            bool result = false;
            if (string.IsNullOrEmpty(OldPassword))
            {
                _dialogService.ShowDialog(Resources.OldPasswordRequired, "Error",
                    Resources.OK);
                return result;
            }
            if (string.IsNullOrEmpty(Password))
            {
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return result;
            }

            if (Password != "TempPassword" && !_authenticationService.IsValidPassword(Password))
            {
                _dialogService.ShowDialog(Resources.PasswordStrenthError, "Error", Resources.OK);
                return result;
            }

            if (string.IsNullOrEmpty(PasswordConfirm))
            {
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return result;
            }

            if (Password != PasswordConfirm)
            {
                _dialogService.ShowDialog(Resources.PasswordAndConfirmInvalid, "Error",
                    Resources.OK);
                return result;
            }

            return true;
        }


        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool DisplayPopup
        {
            get => _displayPopup;
            set
            {
                _displayPopup = value;
                OnPropertyChanged(nameof(DisplayPopup));
            }
        }
        string _updateButtonTitle;

        public string UpdateButtonTitle
        {
            get => _updateButtonTitle;
            set
            {
                _updateButtonTitle = value;
                OnPropertyChanged(nameof(UpdateButtonTitle));
            }
        }
        bool _makeDefaultAddress;
        public bool MakeDefaultAddress
        {
            get => _makeDefaultAddress;
            set
            {
                _makeDefaultAddress = value;
                OnPropertyChanged(nameof(MakeDefaultAddress));
            }
        }

        /// <summary>
        /// This and the following form fields all use the same pattern: a backing field plus a
        /// setter that always notifies the view.
        /// </summary>
        string _firstName;

        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged(nameof(FirstName));
            }
        }

        string _lastName;

        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                OnPropertyChanged(nameof(LastName));
            }
        }

        string _email;

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        /// <summary>
        /// The three password fields are filled from the popup and read only by the password
        /// validation and the accept command.
        /// </summary>
        string _oldPassword;

        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                _oldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }
        string _password;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        string _passwordconfirm;

        public string PasswordConfirm
        {
            get => _passwordconfirm;
            set
            {
                _passwordconfirm = value;
                OnPropertyChanged(nameof(PasswordConfirm));
            }
        }
    }
}
