/*
 * Runs the app's start view. When offline, the constructor shows a connection warning without
 * awaiting it. InitializeAsync navigates to the home page first and then queries the notification
 * status, logging any exception. DisplayNotificationAlert blocks until that status is read, then
 * shows the given message only when the status is true and the platform is not Android.
 */
using CyreTo.AppResources;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.ViewModels.Base;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        ICatalogDataService _catalogDataService;
        IAuthenticationService _authenticationService;

        public MainViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            IDialogService dialogService,
            ICatalogDataService catalogDataService
            )
            : base(connectionService, navigationService, dialogService)
        {
            _catalogDataService = catalogDataService;
            _authenticationService = authenticationService;

            if (!_connectionService.IsConnected)
            {
                // A constructor cannot await, so the dialog task is started and not waited on.
                _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }
        }

        public async Task InitializeData()
        {
            try
            {
                // The status value is discarded here; only its exceptions are handled.
                await _catalogDataService.GetNotificationStatus();
            }
            catch (Exception ex)
            {
                HandleException(ex, "InitializeData-MainViewModel");
                Console.WriteLine(ex);
            }
        }

        public override async Task InitializeAsync(object data)
        {
            await _navigationService.NavigateToAsync<HomeViewModel>();
            await InitializeData();
        }

        public void DisplayNotificationAlert(string title, string message)
        {
            // Task.Run with GetResult makes this method block its caller until the notification
            // status returns.
            bool bNotificationValue = Task.Run(() => { return _catalogDataService.GetNotificationStatus(); }).GetAwaiter().GetResult();
            if (bNotificationValue == true)
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    _dialogService.ShowDialog(message, title, "OK");
                }
            }
        }
    }
}
