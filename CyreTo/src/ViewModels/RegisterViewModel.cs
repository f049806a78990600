/*
 * Runs the sign-up form in a fixed order: IsFormValid, then the connection check, then
 * CreateCustomer with the progress popup shown. After a successful creation, the trimmed e-mail
 * and the password are copied into the injected LoginViewModel and its LoginCommand is executed.
 * That way the sign-in after registering goes through the ordinary login flow.
 */
using System.Windows.Input;
using CyreTo.AppResources;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.ViewModels.Base;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// Creates an account from the sign-up form, then signs in with it through LoginViewModel's own
    /// LoginCommand. LoginCommand here is the form's Back button, back to the sign-in page.
    /// </summary>
    public class RegisterViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// On success, this view model's UserName and Password are overwritten.
        /// </summary>
        private readonly LoginViewModel _loginViewModel;

        public RegisterViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, IAuthenticationService authenticationService, LoginViewModel loginViewModel)
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _loginViewModel = loginViewModel;
        }

        /// <summary>
        /// Each read of this property creates a new Command.
        /// </summary>
        public ICommand LoginCommand => new Command(OnLoginCommand);
        private async void OnLoginCommand()
        {
            await _navigationService.PopToAsync();
        }

        public ICommand RegisterCommand => new Command(OnRegisterCommand);
        private async void OnRegisterCommand()
        {
            // Validation runs before the connection check, as in the profile form.
            if (!IsFormValid())
                return;

            if (!_connectionService.IsConnected)
            {
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "", Resources.OK);
                return;
            }

            // The popup is shown only around the CreateCustomer call and is cleared before either
            // outcome's handling.
            DisplayProgressPopup = true;
            // Names and e-mail are trimmed, but Password is sent exactly as typed. This matches
            // IsFormValid, which checks the untrimmed password.
            var customer = new Customer
            {
                firstname = FirstName.Trim(),
                lastname = LastName.Trim(),
                email = Email.Trim(),
                extension_attributes = new CustomerExtensionAttributes { is_subscribed = IsNewsletterChecked }
            };
            Customer created = await _authenticationService.CreateCustomer(customer, Password);
            DisplayProgressPopup = false;

            // A null customer is this method's only failure signal. The form keeps its values, so
            // the user can try again.
            if (created == null)
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
                return;
            }

            // The same trimmed e-mail and untrimmed password that created the account are used for
            // sign-in. Execute starts the login command, and nothing here waits for it.
            _loginViewModel.UserName = Email.Trim();
            _loginViewModel.Password = Password;
            _loginViewModel.LoginCommand.Execute(null);
        }

        /// <summary>
        /// The first failure shows its dialog and returns false: required fields, e-mail format,
        /// password strength, then the confirmation.
        /// </summary>
        private bool IsFormValid()
        {
            // The trim makes whitespace-only names or e-mail count as empty, and ?. turns a null
            // field into null. The passwords are not trimmed, so one made only of spaces passes
            // this step.
            if (string.IsNullOrEmpty(FirstName?.Trim()) || string.IsNullOrEmpty(LastName?.Trim()) ||
                string.IsNullOrEmpty(Email?.Trim()) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordConfirm))
            {
                // ShowDialog is not awaited here or in the checks below, so false comes back while
                // the dialog is still showing.
                _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return false;
            }

            if (!_authenticationService.IsValidEmail(Email.Trim()))
            {
                _dialogService.ShowDialog(Resources.InvalidEmail, "Error", Resources.OK);
                return false;
            }

            if (!_authenticationService.IsValidPassword(Password))
            {
                _dialogService.ShowDialog(Resources.PasswordStrenthError, "Error", Resources.OK);
                return false;
            }

            // Plain string equality, so case and whitespace differences count as a mismatch.
            if (Password != PasswordConfirm)
            {
                _dialogService.ShowDialog(Resources.PasswordAndConfirmInvalid, "Error", Resources.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// These auto-properties raise no OnPropertyChanged, unlike the setters in the order-detail
        /// view model.
        /// </summary>
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool IsNewsletterChecked { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string PasswordConfirm { get; set; }
    }
}
