/*
 * Loads what a web-view page should show, given a menu title or a tracking string passed to
 * InitializeAsync. Content pages (about us, privacy policy, terms) are fetched as HTML through the
 * catalog data service by page id, with a separate id when Helper.IsRtl is true. Contact-us and
 * shipment-tracking titles instead build an address in Url. After the branch runs, at most one of
 * BorwserConent and Url is non-null: fetched content wins and clears Url. The constructor only
 * stores the services and warns when there is no connection.
 */
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    public class WebFormViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogDataService _catalogDataService;

        private string _borwserConent;
        private string _url;

        /// <summary>
        /// A new Command is created on each read of the property; tapping it calls the navigation
        /// service's PopToAsync.
        /// </summary>
        public ICommand DrawerNavBarTappedCommand => new Command(OnDrawerNavBarTappedCommand);

        private async void OnDrawerNavBarTappedCommand()
        {
            await _navigationService.PopToAsync();
        }

        public WebFormViewModel(
            IConnectionService connectionService,
            ISettingsService settingsService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService)
            : base(connectionService, navigationService, dialogService)
        {
            // IsBusy starts true so the view shows loading until a branch in InitializeAsync
            // clears it; the offline path clears it right away.
            IsBusy = true;
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;



            // With no connection a dialog is shown and the constructor returns; the services above
            // are already assigned by then, so InitializeAsync can still use them.
            if (!_connectionService.IsConnected)
            {
                IsBusy = false;
                _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
                return;
            }

        }

        /// <summary>
        /// Both setters raise change notifications with no equality check, so assigning the same
        /// value still notifies the view.
        /// </summary>
        public string BorwserConent { get => _borwserConent; set { _borwserConent = value;  OnPropertyChanged(nameof(BorwserConent)); } }
        public string Url { get => _url; set { _url = value;  OnPropertyChanged(nameof(Url));} }

        /// <summary>
        /// Awaits the email-sent dialog before navigating back, so the pop runs only after the
        /// dialog call completes.
        /// </summary>
        public async Task ContactSuccess()
        {

            await _dialogService.ShowDialog(Resources.EmailSent, "", Resources.OK);
            await _navigationService.PopToAsync();

        }

        public async override Task InitializeAsync(object data)
        {
            // data must be non-null, since ToString on null throws before any branch runs. The
            // title is compared against localized menu strings, so matching follows the current
            // resources.
            var title = data.ToString();
            string conetntString = "";

            // The three content branches differ only in their pair of page ids: the first id is
            // used normally, the second when Helper.IsRtl is true.
            if (title == Resources.menuABOUTUS)
            {
                IsBusy = true;
                String id = "5";
                if (Helper.IsRtl)
                {
                    id = "12";

                }


                conetntString = await _catalogDataService.GetWebViewPageContent(id);
                IsBusy = false;

            }
            else if (title == Resources.menuPRIVACYPOLICY)
            {
                IsBusy = true;
                String id = "4";
                if (Helper.IsRtl)
                {
                    id = "10";

                }


                conetntString = await _catalogDataService.GetWebViewPageContent(id);
                IsBusy = false;

            }
            else if (title == Resources.menuTERMS)
            {
                IsBusy = true;
                String id = "11";
                if (Helper.IsRtl)
                {
                    id = "13";

                }


                conetntString = await _catalogDataService.GetWebViewPageContent(id);
                IsBusy = false;

            }
          

            else if (title == Resources.menuContactUs)
            {
                IsBusy = true;
               
        

                // Contact-us shows a page under the API base address rather than fetched HTML,
                // with a store query parameter added for right-to-left.
                Url = ApiConstants.BaseApiUrl + "contact/?ismobile=1";
                if (Helper.IsRtl)
                {

                    Url = ApiConstants.BaseApiUrl + "contact/?ismobile=1&___store=ar";
                }

                IsBusy = false;

            }
            else if (title?.IndexOf("TrackingDHL:") != -1)
            {
                // Tracking branches are tested in order, so a title holding more than one prefix
                // takes the first matching branch.
                IsBusy = true;
                try { 
 // Splitting on the prefix with RemoveEmptyEntries leaves the tracking number first: for the
 // prefix followed by 123, the split gives one entry, 123. A bare prefix with nothing after it
 // gives an empty array, so [0] throws IndexOutOfRangeException, which the catch logs, leaving Url
 // unchanged.
 var result= title.Split(new string[] { "TrackingDHL:" },
                StringSplitOptions.RemoveEmptyEntries)?[0];

                Url = "https://www.logistics.dhl/kw-en/home/tracking/tracking-express.html?submit=1&tracking-id=" + result;
                if (Helper.IsRtl)
                {


                    Url = "https://www.logistics.dhl/kw-en/home/tracking/tracking-express.html?submit=1&tracking-id=" + result;
                }
                    
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }

                IsBusy = false;
            }
            else if (title?.IndexOf("TrackingSMSA:") != -1)
            {
                IsBusy = true;
                try { 
                // Same split as above; the right-to-left address points at a different page of the
                // tracking site.
                var result= title.Split(new string[] { "TrackingSMSA:" },
                StringSplitOptions.RemoveEmptyEntries)?[0];

            
                Url = "http://www.smsaexpress.com/Track.aspx?tracknumbers=" + result;
                if (Helper.IsRtl)
                {

                    Url = "http://www.smsaexpress.com/arabic/TrackAr.aspx?tracknumbers=" + result;
                }
                   
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }

                IsBusy = false;
            }

            else if (title?.IndexOf("aramex:") != -1)
            {
                IsBusy = true;
                try{
                    // Same split; a failure only logs and leaves Url as it was, and IsBusy is
                    // cleared either way.
                    var result= title.Split(new string[] { "aramex:" },
                    StringSplitOptions.RemoveEmptyEntries)?[0];

                 
                     Url = "https://www.aramex.com/track/results?ShipmentNumber=" + result;
                if (Helper.IsRtl)
                {

                    Url = "https://www.aramex.com/ar/track/track-shipments/track-results?ShipmentNumber=" + result;
                }
                    
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }

                IsBusy = false;
            }
            // Only the content branches fill conetntString, so for contact-us and tracking titles
            // BorwserConent becomes null and the Url built above stays.
            if (string.IsNullOrEmpty(conetntString))
            {
                BorwserConent = null;
            }
            else
            {


                BorwserConent = conetntString;

                // Clearing Url after setting content leaves only the fetched HTML for the view.
                Url = null;
            }

        }




    }
}
