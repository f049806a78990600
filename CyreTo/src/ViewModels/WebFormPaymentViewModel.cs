/*
 * Shows the payment page and settles the order afterwards. InitializeAsync takes a
 * PayTabPageResult and exposes its payment_url through Url, or returns home when the page was not
 * created. The public SucceedPayment and FailedPayment end the flow. FailedPayment verifies the
 * payment with the catalog service, marks the order as processing when it was completed, and opens
 * CartPaymentSuccessViewModel with "Success" or "Fail". The settling paths replace
 * ApiConstants.itemListCartList with an empty list and store it in the cart cache for one year.
 */
using Acr.UserDialogs;
using Akavache;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using Plugin.Messaging;
using Plugin.Multilingual;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
	class WebFormPaymentViewModel : ViewModelBase
	{
		private readonly ICatalogDataService _catalogDataService;
        /// <summary>
        /// Proceeding pops the navigation stack back to its root without touching the order or the
        /// cart.
        /// </summary>
        public ICommand ProccedToPaymentCommand => new Command(OnProccedToPaymentCommand);
        async void OnProccedToPaymentCommand()
        {
            await _navigationService.PopToAsync();
        }
        public ICommand NavBarBackCommand => new Command(OnNavBarBackCommand);

        /// <summary>
        /// Leaving through the back button is treated as a failed payment and opens the result page
        /// with "Fail".
        /// </summary>
        async void OnNavBarBackCommand()
		{
            await _navigationService.NavigateToAsync<CartPaymentSuccessViewModel>("Fail");
        }


        bool bLastPage = false;
        private bool bAllowLoadMore = true;
        private SearchList searchList = new SearchList();

		Item itemMenuTimerElapsed;

        private IAuthenticationService _authenticationService;


		public WebFormPaymentViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService) : base(connectionService, navigationService, dialogService)
        {
            // The view stays busy from construction until InitializeAsync receives a created
            // payment page.
            IsBusy = true;
            _catalogDataService = catalogDataService;
            _authenticationService = authenticationService;

            if (!_connectionService.IsConnected)
            {
                _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }
		}

        /// <summary>
        /// Kept from InitializeAsync because FailedPayment needs its merchant_email, secret_key,
        /// p_id and order_id to verify and update the order.
        /// </summary>
        PayTabPageResult payTabPageResult = null;

		public override async Task InitializeAsync(object data)
        {
			// The flag is set on every initialization, before the data is checked.
			Global.IsPaymentFinished = true;

			if (data is PayTabPageResult)
            {
                IsBusy = true;
                payTabPageResult = data as PayTabPageResult;
                // Success is detected by an exact match on the result text; any other text shows
                // the failure dialog and goes home. Data of any other type skips the whole block
                // and leaves IsBusy as the constructor set it.
                if (payTabPageResult != null && payTabPageResult.result == "The Pay Page is created.")
                {
                    Url = payTabPageResult.payment_url;
                    IsBusy = false;
                }
                else
                {
                    await _dialogService.ShowDialog(Resources.PaymentFailed, "Error", Resources.OK);
                    await _navigationService.NavigateToAsync<HomeViewModel>();
                }
            }
        }




        /// <summary>
        /// Starts the success steps without awaiting them: it selects the home tab, opens the home
        /// page and shows the dialog. It then replaces the cart list with an empty one and caches
        /// it for one year.
        /// </summary>
        public void SucceedPayment()
		{
            Services.Helper.SelectHomeTabByIndex(MainTab.Home);
            _navigationService.NavigateToAsync<HomeViewModel>();
            _dialogService.ShowDialog(Resources.PaymentSucceeded, "", Resources.OK);

            ApiConstants.itemListCartList = new List<Item>();
            _catalogDataService.SetIntoCache(CyreTo.Constants.CacheNameConstants.AllItems_CartList, CyreTo.Constants.ApiConstants.itemListCartList, DateTimeOffset.Now.AddYears(1));
        }

		/// <summary>
		/// Verifies the payment before deciding the outcome, so a payment that was in fact
		/// completed still leads to the success page through this method.
		/// </summary>
		public async Task FailedPayment()
		{
			try
			{
				if(payTabPageResult!= null && payTabPageResult.result == "The Pay Page is created.")
				{
					// p_id is sent as the payment_reference string, and the credentials come from
					// the stored page result.
					var verifyPaymentData = new VerifyPaymentData
					{
						merchant_email = payTabPageResult.merchant_email,
						secret_key = payTabPageResult.secret_key,
						payment_reference = payTabPageResult.p_id.ToString()
					};
					DisplayProgressPopup = true;
					var verifyPayTabResponse = await _catalogDataService.VerifyPayTabPayment(verifyPaymentData);

					// A null response, or any result other than the exact completion text, takes
					// the Fail branch.
					if(verifyPayTabResponse?.result == "The payment is completed successfully!")
                    {
						try
						{
							// The status entry moves the order to "processing", with a timestamp
							// in invariant culture so its format does not depend on the device
							// locale.
							var orderChangeStatusData = new OrderChangeStatusData
							{
								statusHistory = new StatusHistory2
								{
									comment = "",
									createdAt = DateTime.Now.ToString(CultureInfo.InvariantCulture),
									entityId = 0,
									entityName = "string",
									isCustomerNotified = 0,
									isVisibleOnFront = 1,
									parentId = 0,
									status = "processing"
								}
							};

							// If ChangeOrderStatus or the cache write throws, the error is only
							// logged. The cart may then keep its items, and navigation to
							// "Success" still follows.
							await _catalogDataService.ChangeOrderStatus(orderChangeStatusData, payTabPageResult.order_id);
							ApiConstants.itemListCartList = new List<Item>();
							await _catalogDataService.SetIntoCache(CyreTo.Constants.CacheNameConstants.AllItems_CartList, CyreTo.Constants.ApiConstants.itemListCartList, DateTimeOffset.Now.AddYears(1));
						}
						catch (Exception ex)
						{
							Console.WriteLine(ex);
						}

						DisplayProgressPopup = false;
						await _navigationService.NavigateToAsync<CartPaymentSuccessViewModel>("Success");
					}
					else
					{
						DisplayProgressPopup = false;
						await _navigationService.NavigateToAsync<CartPaymentSuccessViewModel>("Fail");
						// On a failed verification, the result page opens first and the cart is
						// emptied and cached afterwards.
						ApiConstants.itemListCartList = new List<Item>();
						await _catalogDataService.SetIntoCache(CyreTo.Constants.CacheNameConstants.AllItems_CartList, CyreTo.Constants.ApiConstants.itemListCartList, DateTimeOffset.Now.AddYears(1));
					}
				}
				else
				{
					// Without a created page result there is nothing to verify, so the flow goes
					// straight to "Fail" and empties the cart.
					DisplayProgressPopup = false;
					await _navigationService.NavigateToAsync<CartPaymentSuccessViewModel>("Fail");
					ApiConstants.itemListCartList = new List<Item>();
					await _catalogDataService.SetIntoCache(CyreTo.Constants.CacheNameConstants.AllItems_CartList, CyreTo.Constants.ApiConstants.itemListCartList, DateTimeOffset.Now.AddYears(1));
				}

				
			}
			catch (Exception ex)
			{
				// Errors from verification, navigation or caching are logged and not rethrown.
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// Each property below stores its value and raises PropertyChanged under its own name, even
		/// when the value is unchanged.
		/// </summary>
		private bool _isControlsVisible;
        public bool IsControlsVisible
        {
            get => _isControlsVisible;
            set
            {
                _isControlsVisible = value;
                OnPropertyChanged("IsControlsVisible");
            }
        }


        

        /// <summary>
        /// Set from payment_url in InitializeAsync; raising "Url" lets a bound view pick up the new
        /// address.
        /// </summary>
        string _url;
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;

                OnPropertyChanged("Url");
            }
        }




        
		/// <summary>
		/// The property name starts in lowercase and the notification uses that same name, so
		/// bindings must use paymentDetails.
		/// </summary>
		PaymentDetails _paymentDetails;
        public PaymentDetails paymentDetails
        {
            get => _paymentDetails;
            set
            {
                _paymentDetails = value;
                OnPropertyChanged("paymentDetails");
            }
        }


        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }


        /// <summary>
        /// The New fields hold a second set of name, phone and address entries beside the plain
        /// ones further down; this class does not assign either set itself.
        /// </summary>
        string _firstNameNew;
        public string FirstNameNew
        {
            get { return _firstNameNew; }
            set
            {
                _firstNameNew = value;
                OnPropertyChanged("FirstNameNew");
            }
        }

        string _lastNameNew;
        public string LastNameNew
        {
            get { return _lastNameNew; }
            set
            {
                _lastNameNew = value;
                OnPropertyChanged("LastNameNew");
            }
        }
        string _mobileNumberNew;
        public string MobileNumberNew
        {
            get { return _mobileNumberNew; }
            set
            {
                _mobileNumberNew = value;
                OnPropertyChanged("MobileNumberNew");
            }
        }
        string _addressNew;
        public string AddressNew
        {
            get { return _addressNew; }
            set
            {
                _addressNew = value;
                OnPropertyChanged("AddressNew");
            }
        }
        string _blockNew;
        public string BlockNew
        {
            get { return _blockNew; }
            set
            {
                _blockNew = value;
                OnPropertyChanged("BlockNew");
            }
        }
        string _streetNew;
        public string StreetNew
        {
            get { return _streetNew; }
            set
            {
                _streetNew = value;
                OnPropertyChanged("StreetNew");
            }
        }
        string _buildingNew;
        public string BuildingNew
        {
            get { return _buildingNew; }
            set
            {
                _buildingNew = value;
                OnPropertyChanged("BuildingNew");
            }
        }
        string _flatNew;
        public string FlatNew
        {
            get { return _flatNew; }
            set
            {
                _flatNew = value;
                OnPropertyChanged("FlatNew");
            }
        }

        string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Password values are held as plain strings and announced like any other property.
        /// </summary>
        string _oldPassword;
        public string OldPassword
        {
            get { return _oldPassword; }
            set
            {
                _oldPassword = value;
                OnPropertyChanged("OldPassword");
            }
        }

        string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        string _passwordconfirm;
        public string PasswordConfirm
        {
            get { return _passwordconfirm; }
            set
            {
                _passwordconfirm = value;
                OnPropertyChanged("PasswordConfirm");
            }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        string _mobileNumber;
        public string MobileNumber
        {
            get { return _mobileNumber; }
            set
            {
                _mobileNumber = value;
                OnPropertyChanged("MobileNumber");
            }
        }

        string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        string _block;
        public string Block
        {
            get { return _block; }
            set
            {
                _block = value;
                OnPropertyChanged("Block");
            }
        }

        string _street;
        public string Street
        {
            get { return _street; }
            set
            {
                _street = value;
                OnPropertyChanged("Street");
            }
        }

        string _flat;
        public string Flat
        {
            get { return _flat; }
            set
            {
                _flat = value;
                OnPropertyChanged("Flat");
            }
        }

        string _building;
        public string Building
        {
            get { return _building; }
            set
            {
                _building = value;
                OnPropertyChanged("Building");
            }
        }

        string _phoneNumber;
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }


        /// <summary>
        /// Coordinates are held as strings and are not parsed here.
        /// </summary>
        string _latitude;
        public string Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                OnPropertyChanged("Latitude");
            }
        }

        string _longitude;
        public string Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                OnPropertyChanged("Longitude");
            }
        }
    }
}
