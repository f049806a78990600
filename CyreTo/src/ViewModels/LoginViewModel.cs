/*
 * Runs a login screen with a reset-password popup. LoginCommand checks the connection and the
 * fields, gets a user token, loads the profile and moves any guest cart items into the user cart.
 * It then refreshes and caches the cart count, and navigates back or to the home page depending on
 * ReturnUrl, which InitializeAsync sets. DisplayPopupCommand opens the reset popup with an empty
 * email, and AcceptPopupCommand validates that email before asking the service to send a reset
 * mail. DisplayProgressPopup is switched on around the service calls and cleared on every path
 * that returns normally.
 */
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace CyreTo.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogDataService _catalogDataService;
        private string _userName;
        private string _password;
        private bool _displayPopup;
        private string _emailForResetPassword;

        /// <summary>
        /// Each read of a command property builds a new Command, so a view that reads it twice gets
        /// two instances.
        /// </summary>
        public ICommand NavBackCommand => new Command(OnNavBackCommand);
        async void OnNavBackCommand()
        {
            await _navigationService.PopToAsync();
        }

        public ICommand DisplayPopupCommand => new Command(OnDisplayPopupCommand);
        async void OnDisplayPopupCommand()
        {
            // Clearing the email first means the popup never reopens with the last address typed.
            EmailForResetPassword = "";
            DisplayPopup = true;
        }

        public ICommand CancelPopupCommand => new Command(OnCancelPopupCommand);
        async void OnCancelPopupCommand()
        {
            DisplayPopup = false;
        }

        public ICommand AcceptPopupCommand => new Command(OnAcceptPopupCommand);
        async void OnAcceptPopupCommand()
        {
            // The validator shows its own dialog before returning false, so this handler needs no
            // further message.
            if (!await IsFormValidResetPassword())
            {
                return;
            }

            DisplayProgressPopup = true;
            if (_connectionService.IsConnected)
            {
                // The request carries the trimmed email; the template name and website id are
                // fixed values sent unchanged.
                ResetCustomerPassword oCustomerDetail = new CyreTo.MagentoModels.ResetCustomerPassword
                {
                    email = EmailForResetPassword.Trim(),
                    template = "email_reset",
                    websiteId = 1
                };

                DisplayProgressPopup = true;

                bool bResult = false;
                // Catching here leaves bResult false, so a thrown error ends in the same
                // invalid-email dialog as a refused request.
                try
                {
                    bResult = await _authenticationService.ResetUserPassword(oCustomerDetail);
                }
                catch (Exception ex)
                {
                    HandleException(ex, "OnAcceptPopupCommand");
                    Console.WriteLine(ex);
                }

                DisplayProgressPopup = false;

                // Only on success is the popup closed; on failure it stays open so the email can
                // be corrected.
                if (bResult)
                {
                    await _dialogService.ShowDialog(AppResources.Resources.EmailSent, "",
                          AppResources.Resources.OK);
                    DisplayPopup = false;
                }
                else
                {
                    await _dialogService.ShowDialog(AppResources.Resources.InvalidEmail, "Error",
                            AppResources.Resources.OK);
                }
            }
            else
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(AppResources.Resources.CheckInternetConnection, "",
                        AppResources.Resources.OK);
            }
        }

        public ICommand LoginCommand => new Command(async () =>
        {
           
            // When offline, validation and authentication are skipped and only the connection
            // dialog is shown.
            if (_connectionService.IsConnected)
            {
                DisplayProgressPopup = true;
                if (await IsFormValid())
                {
                    string UserToken = await _authenticationService.AuthenticateUser(UserName, Password);
                    // A token counts as failure when it is null, empty or the literal text
                    // "false".
                    if (!string.IsNullOrEmpty(UserToken) && UserToken != "false")
                    {
                        CartTotalRootObject oCartTotalRootObject;
                        Customer oCustomerResult = await _authenticationService.LoadUserProfile(UserToken.Replace("\"", ""));
                        DisplayProgressPopup = false;
                        DisplayProgressPopup = true;

                        // Guest items are merged only when the cached count is not "0"; a null
                        // count also passes this test.
                        if (Global.CartCountFirstLoad != "0")
                        {
                            DisplayProgressPopup = true;
                            List<GetUserCartItemsResult> oGuestOnlineCartItems = await _catalogDataService.LoadGuestOnlineCartItems();
                            string loginUserToken = UserToken.Replace("\"", "");
                            int iDeletedCount = 0;

                            // A null guest list is treated as empty, so no items are merged.
                            foreach (GetUserCartItemsResult x in oGuestOnlineCartItems ?? new List<GetUserCartItemsResult>())
                            {
                                Item oNewItem = new Models.Item();
                                oNewItem.Sku = x.sku;
                                oNewItem.QuantityToAddToCart = x.qty;
                                // The guest item id is kept on the new Item so the guest copy can
                                // be deleted once it is in the user cart.
                                oNewItem.CartItemID = Convert.ToInt32(x.item_id);

                                var oResponseResult = await _catalogDataService.AddUserOnlineCartItem(loginUserToken, oNewItem);

                                bool bResult = false;

                                // The guest item is deleted only when the add returned a response,
                                // so an item that failed to copy stays in the guest cart.
                                if (oResponseResult != null)
                                {
                                    bResult = await _catalogDataService.DeleteGuestOnlineCartItem(oNewItem.CartItemID.ToString());
                                }

                                if (bResult)
                                {
                                    iDeletedCount++;
                                }
                            }

                            bool allItemsDeleted = oGuestOnlineCartItems?.Count == iDeletedCount;
                        }

                        // The total is read with the user token together with Global.AdminToken.
                        oCartTotalRootObject = await _catalogDataService.GetUserCartTotal(UserToken.Replace("\"", ""), Global.AdminToken);

                        if (oCartTotalRootObject != null)
                        {
                            // The new count comes from items_qty, so 3 items store "3", and the
                            // same value is written to the local cache; on a null result the old
                            // count is kept.
                            Global.CartCountFirstLoad = oCartTotalRootObject.items_qty.ToString();

                            await _catalogDataService.SaveCartCountToLocalCache(Global.CartCountFirstLoad);
                        }

                        DisplayProgressPopup = false;

                        // ReturnUrl is set only by InitializeAsync, so without that argument the
                        // user always goes to the home page.
                        if (ReturnUrl == "BackToCarAddress")
                        {
                            await _navigationService.PopToAsync();
                        }
                        else
                        {
                            await _navigationService.NavigateToAsync<HomeViewModel>();
                        }
                    }
                    else
                    {
                        DisplayProgressPopup = false;
                        await _dialogService.ShowDialog(AppResources.Resources.InvalidUsernamePassword, "Error",
                              AppResources.Resources.OK);
                    }
                }
                DisplayProgressPopup = false;
            }
            else
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(AppResources.Resources.CheckInternetConnection, "",
                        AppResources.Resources.OK);
            }

            // This final reset hides the progress popup on the offline path and on every
            // validation or login outcome.
            DisplayProgressPopup = false;
        });

        public ICommand RegisterCommand => new Command(OnRegister);
        void OnRegister()
        {
            _navigationService.NavigateToAsync<RegisterViewModel>();
        }

        public LoginViewModel(IConnectionService connectionService,
            ISettingsService settingsService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            IDialogService dialogService,
            ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;
        }

        /// <summary>
        /// Only the exact string "BackToCarAddress" sets ReturnUrl; any other argument, including
        /// null, leaves it unchanged.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data is string && (string)data == "BackToCarAddress")
            {
                ReturnUrl = "BackToCarAddress";
            }
        }

        /// <summary>
        /// Checks the user name and then the password; at the first empty one it hides progress,
        /// shows RequiredFields and returns false.
        /// </summary>
        async Task<bool> IsFormValid()
        {
            bool bResult = false;
            if (string.IsNullOrEmpty(UserName))
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                        AppResources.Resources.OK);
                return bResult;
            }

            if (string.IsNullOrEmpty(Password))
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                              AppResources.Resources.OK);
                return bResult;
            }

            return true;
        }

        /// <summary>
        /// Checks that the email is present, is well formed and is not reported as available. A
        /// true result from IsEmailAvailable is treated as failure: the popup is closed and false
        /// is returned.
        /// </summary>
        async Task<bool> IsFormValidResetPassword()
        {
            bool bResult = false;
            if (string.IsNullOrEmpty(EmailForResetPassword))
            {
                await _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                              AppResources.Resources.OK);
                return bResult;
            }

            if (!_authenticationService.IsValidEmail(EmailForResetPassword.Trim()))
            {
                await _dialogService.ShowDialog(AppResources.Resources.InvalidEmail, "Error",
                        AppResources.Resources.OK);
                return bResult;
            }

            bool bIsEmailAvailable = await _authenticationService.IsEmailAvailable(EmailForResetPassword.Trim());
            if (bIsEmailAvailable)
            {
                await _dialogService.ShowDialog(AppResources.Resources.FaildTryAgain, "Error",
                        AppResources.Resources.OK);
                DisplayPopup = false;
                return bResult;
            }

            return true;
        }

        /// <summary>
        /// Each setter raises the change notification by name on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public bool DisplayPopup
        {
            get => _displayPopup;
            set
            {
                _displayPopup = value;
                OnPropertyChanged("DisplayPopup");
            }
        }

        public string EmailForResetPassword
        {
            get => _emailForResetPassword;
            set
            {
                _emailForResetPassword = value;
                OnPropertyChanged("EmailForResetPassword");
            }
        }

        /// <summary>
        /// ReturnUrl raises no change notification, since only the login logic reads it.
        /// </summary>
        public string ReturnUrl { get; set; }
    }
}
