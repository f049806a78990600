/*
 * Switches the app between English and Arabic and sets the title of a currency-switch button. The
 * change-language command picks the other language from Helper.IsRtl and stores it through the
 * catalog service. It then sets the multilingual plugin's culture and the resource culture and
 * raises the Helper flags. After that it reloads the global category tree off the UI thread,
 * replaces the platform font resources and navigates to HomeViewModel. InitializeAsync checks
 * connectivity and chooses the currency button text from Helper.CurrentCurrency.
 */
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using Plugin.Multilingual;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    public class ChangeLanguageViewModel : ViewModelBase
    {
        #region Fields
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogDataService _catalogDataService;

        private bool bFirstLoad = true;
        #endregion

        #region Bindable Commands
        public ICommand BackCommand
        {
            get { return new Command(OnBackCommand); }
        }
        async void OnBackCommand()
        {
            await _navigationService.PopToAsync();
        }

        public ICommand ChangeLanguageCommand
        {
            get { return new Command(OnChangeLanguageCommand); }
        }
        async void OnChangeLanguageCommand()
        {
            IsBusy = true;
            // IsRtl true means Arabic is active. In that case the new language is "en" and
            // StoreLanguage becomes empty; otherwise it is "ar" and StoreLanguage becomes "ar\\".
            var newLanguage = Helper.IsRtl ? "en" : "ar";

            if (Helper.IsRtl)
                Helper.StoreLanguage = "";
            else
                Helper.StoreLanguage = "ar\\";

            // The language is saved and the cultures are changed before the category reload below
            // starts.
            await _catalogDataService.SetCurrentLanguage(newLanguage);

            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(newLanguage);

            // Resource lookups, including the font sizes read further down, use this culture from
            // this point on.
            Resources.Culture = CrossMultilingual.Current.CurrentCultureInfo;

            Helper.ChangeLanguageFlag = true;

            Helper.CancelCachingAfterLanguChanged = true;


            // Waits, without holding the UI thread, until the category tree loads and replaces the
            // global list before navigating home.
            Global.ParentChildCategoryList = await Task.Run(() => { return _catalogDataService.LoadParentChildCategoryList_Async(); });


            // The busy flag is cleared once the category list has loaded, before the font
            // resources change and navigation starts.
            IsBusy = false;


            // Android names the font with a file#family string and takes Android-specific sizes;
            // every other platform uses the family name and the iOS sizes. All three values go
            // into the application resource dictionary.
            if (Device.RuntimePlatform == Device.Android)
            {
                Application.Current.Resources["MainFontFamily"] = "ExoMedium.ttf#Exo Medium";
                Application.Current.Resources["SmallFontSizeTabHome"] = Convert.ToDouble(Resources.Font13Android);
                Application.Current.Resources["ButtonFontSize"] = Convert.ToDouble(Resources.BtnFontSizeAndroid);
            }
            else
            {
                Application.Current.Resources["MainFontFamily"] = "Exo Medium";
                Application.Current.Resources["SmallFontSizeTabHome"] = Convert.ToDouble(Resources.Font13);
                Application.Current.Resources["ButtonFontSize"] = Convert.ToDouble(Resources.BtnFontSizeiOS);
            }

            // Navigation happens only after the categories and fonts are in place, so the home
            // page is built with the new language's data.
            await _navigationService.NavigateToAsync<HomeViewModel>();
        }
        #endregion

        #region Constructors
        public ChangeLanguageViewModel(IConnectionService connectionService, ISettingsService settingsService, INavigationService navigationService, IAuthenticationService authenticationService, ICatalogDataService catalogDataService, IDialogService dialogService)
         : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;
        }

        #endregion

        #region Overrides
        public override async Task InitializeAsync(object data)
        {
            DisplayProgressPopup = true;

            if (!_connectionService.IsConnected)
            {
                // The popup is hidden before the dialog is awaited, so it does not stay over the
                // error message.
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }
            else
            {
                bFirstLoad = false;
                // The button offers the currency that is not active, so "Dollar" gives the Saudi
                // riyal title. This compares exact text, so any other value gives the dollar
                // title.
                if (Helper.CurrentCurrency == "Dollar")
                {
                    ChangeCurrencyBtnTitle = Resources.ChangeCurrencyToSaudiRiyal;
                }
                else
                {
                    ChangeCurrencyBtnTitle = Resources.ChangeCurrencyToDollar;
                }
            }

            // Clears the popup on both paths; on the offline path it is already hidden.
            DisplayProgressPopup = false;
        }
        #endregion

        #region Bindable Properties

        private string _changeCurrencyBtnTitle;
        public string ChangeCurrencyBtnTitle
        {
            get { return _changeCurrencyBtnTitle; }
            set
            {
                _changeCurrencyBtnTitle = value;
                OnPropertyChanged(nameof(ChangeCurrencyBtnTitle));
            }
        }

        #endregion
    }
}
