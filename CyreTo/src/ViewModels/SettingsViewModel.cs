/*
 * Backs the settings screen. InitializeAsync reads the notification flag from the catalog service
 * and chooses the currency button title. ChangeCurrencyCommand switches
 * Services.Helper.CurrentCurrency between "Dollar" and "Riyal" and then opens the home page.
 * Toggling IsNotificationChecked sends the new value back through the same service, and bFirstLoad
 * keeps the value loaded from the server from being written straight back.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using CyreTo.ViewModels.Base;
using CyreTo.Services;
using CyreTo.Contracts.Services.General;
using CyreTo.Contracts.Services.Data;
using CyreTo.Models;
using CyreTo.AppResources;
using System.Windows.Input;
using Acr.UserDialogs;
using CyreTo.Constants;
using Plugin.Settings;
using System.Web;

namespace CyreTo.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogDataService _catalogDataService;



        public ICommand ChangeCurrencyCommand => new Command(OnChangeCurrencyCommand);
        private async void OnChangeCurrencyCommand()
        {
            // Switching to Dollar also sets Services.Helper.CurrentRate; switching to Riyal leaves
            // the rate as it was. Both branches then open HomeViewModel.
            if (Services.Helper.CurrentCurrency == "Dollar")
            {
                Services.Helper.CurrentCurrency = "Riyal";
            }
            else
            {
                Services.Helper.CurrentCurrency = "Dollar";
                Services.Helper.CurrentRate = 0.27;
            }

            await _navigationService.NavigateToAsync<HomeViewModel>();
        }

        public SettingsViewModel(
            IConnectionService connectionService,
            ISettingsService settingsService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService) : base(connectionService, navigationService, dialogService)
        {
            this._authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;
        }


        private bool _isNotificationChecked;

        private string _changeCurrencyBtnTitle;

		/// <summary>
		/// True until the server value has been loaded; while it is true, the IsNotificationChecked
		/// setter does not call the service. In the offline branch it stays true, so later toggles
		/// are not sent.
		/// </summary>
		private bool bFirstLoad = true;


		public override async Task InitializeAsync(object data)
		{
            // The popup is hidden before the offline dialog and again at the end, so both branches
            // leave it off.
            DisplayProgressPopup = true;

            if (!_connectionService.IsConnected)
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }
            else
            {
                IsNotificationChecked = await _catalogDataService.GetNotificationStatus();
                bFirstLoad = false;

                // The button offers the other currency: "Dollar" gets the Riyal option, and any
                // other value gets the Dollar option.
                if (Services.Helper.CurrentCurrency == "Dollar")
                {
                    ChangeCurrencyBtnTitle = Resources.ChangeCurrencyToSaudiRiyal;
                }
                else
                {
                    ChangeCurrencyBtnTitle = Resources.ChangeCurrencyToDollar;
                }
            }


            DisplayProgressPopup = false;
        }

        private void UpdateNotificationStatus()
        {
            _catalogDataService.SetNotificationStatus(IsNotificationChecked);
        }





        public bool IsNotificationChecked
        {
            get => _isNotificationChecked;
            set
            {
                _isNotificationChecked = value;
                OnPropertyChanged("IsNotificationChecked");
				// Only changes made after loading reach SetNotificationStatus. The value from
				// GetNotificationStatus is assigned while bFirstLoad is still true, so it is not
				// echoed back.
				if (!bFirstLoad)
				{
                    UpdateNotificationStatus();
                }
            }
        }


        public string ChangeCurrencyBtnTitle
        {
            get => _changeCurrencyBtnTitle;
            set
            {
                _changeCurrencyBtnTitle = value;
                OnPropertyChanged("ChangeCurrencyBtnTitle");
            }
        }
    }
}
