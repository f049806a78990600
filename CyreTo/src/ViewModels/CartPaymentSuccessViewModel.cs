/*
 * Shows the outcome of a finished order and then refreshes the cart item count. InitializeAsync
 * takes "Success" or "Fail" as a string and sets the bound Message and Image. While a progress
 * popup shows, it fetches the cart total, using the user and admin tokens for a signed-in user or,
 * for a guest, a guest quote id fetched first. It writes the item count into Global, the cached
 * cart item list and the local cache, and only then sets Global.IsPaymentFinished. The continue
 * command selects the Home tab and navigates to HomeViewModel.
 */
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    class CartPaymentSuccessViewModel : ViewModelBase
    {
        readonly ICatalogDataService _catalogDataService;
        IAuthenticationService _authenticationService;

        public ICommand ContinueShoppingCommand
        {
            // Each read of the property builds a new Command bound to the handler below.
            get { return new Command(OnContinueShoppingCommand); }
        }
        async void OnContinueShoppingCommand()
        {
            // The tab is selected before navigation so that Home is the active tab when
            // HomeViewModel is pushed.
            Helper.SelectHomeTabByIndex(Constants.MainTab.Home);
            await _navigationService.NavigateToAsync<HomeViewModel>();
        }

        public CartPaymentSuccessViewModel(IConnectionService connectionService, INavigationService navigationService, IAuthenticationService authenticationService, ICatalogDataService catalogDataService, IDialogService dialogService)
          : base(connectionService, navigationService, dialogService)
        {
            _catalogDataService = catalogDataService;
            _authenticationService = authenticationService;
            // Checked once, when the view model is built; the constructor does not await the
            // dialog, so construction finishes while it is still showing.
            if (!_connectionService.IsConnected)
            {
                _dialogService.ShowDialog(AppResources.Resources.CheckInternetConnection, "Error", AppResources.Resources.OK);
            }
        }

        public override async Task InitializeAsync(object data)
        {
            // Data that is not a string skips all the work below, including the cart refresh and
            // setting IsPaymentFinished.
            string sParam = data as string;
            if (sParam != null)
            {
                // The match is exact and case-sensitive; any other string leaves Message and Image
                // unset but still refreshes the cart.
                if (sParam == "Success")
                {
                    Message = AppResources.Resources.OrderSucceeded;
                    Image = "success_image";
                }
                else if (sParam == "Fail")
                {
                    Message = AppResources.Resources.OrderFailed;
                    Image = "fail_image";
                }

                DisplayProgressPopup = true;

                // Waits, without holding the UI thread, until the cart total is fetched and cached,
                // so the popup closes and IsPaymentFinished is set only afterwards.
                await Task.Run(async () =>
                {
                    CartTotalRootObject MagentoCartModelObj = null;
                    if (_authenticationService.IsUserAuthenticated())
                    {
                        MagentoCartModelObj = await _catalogDataService.GetUserCartTotal(Global.UserProfile.UserToken, Global.AdminToken);
                    }
                    else
                    {
                        // The quote id is stored in Global before it is used, so later guest cart
                        // calls see the same id.
                        Global.GuestQuoteID = await _catalogDataService.GetGuestQouteID(false);
                        MagentoCartModelObj = await _catalogDataService.GetGuestCartTotal(Global.GuestQuoteID);
                    }

                    // When no total comes back, CartCountFirstLoad keeps its earlier value, and
                    // that value is what gets cached below.
                    if (MagentoCartModelObj != null)
                        Global.CartCountFirstLoad = MagentoCartModelObj?.items_qty.ToString(CultureInfo.InvariantCulture);

                    // ToList forces the lazy Select to run, so every cached item gets its Quantity
                    // set. Convert.ToInt32 turns "3" into 3 and a null string into 0.
                    ApiConstants.itemListCartList?.Select(c => { c.Quantity = Convert.ToInt32(Global.CartCountFirstLoad); return c; }).ToList();

                    await _catalogDataService.SaveCartCountToLocalCache(Global.CartCountFirstLoad);
                });


                DisplayProgressPopup = false;
                Global.IsPaymentFinished = true;
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private string _image;
        public string Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }
    }
}
