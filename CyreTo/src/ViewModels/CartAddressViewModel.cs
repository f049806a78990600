/*
 * Each picker shows a title collection whose positions match a list of store objects (_addresses,
 * _shippingMethods, _paymentMethods), so a picker index reads the object at the same position.
 * Choices cascade through property setters. An address index sends the address, a shipping index
 * sends the method, and replacing a title collection resets its index to -1, so a new address
 * clears the shipping and payment choices below it. LoadData starts the cascade from the top.
 * PlaceOrderCommand reads the chosen address, the chosen payment method and the totals the last
 * shipping step returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// Checkout: where the order goes (a guest's address, or one of the signed-in user's saved
    /// addresses), the shipping and payment methods the store offers for it, and placing the order.
    /// Each step is sent to the store as soon as it is chosen: the address as billing and shipping
    /// address, then the shipping method, which answers with the payment methods and totals.
    /// </summary>
    public class CartAddressViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ICatalogDataService _catalogDataService;
        private List<Address> _addresses = new List<Address>();
        private List<ShippingMethodResult> _shippingMethods = new List<ShippingMethodResult>();
        private List<PaymentMethod> _paymentMethods = new List<PaymentMethod>();
        private Address _selectedAddress;
        /// <summary>
        /// Totals from the last shipping step; the online payment amounts are taken from them.
        /// </summary>
        private CartTotalRootObject _totals;
        private bool _isUserLoggedIn;
        private Address _guestAddress;
        private ObservableCollection<string> _addressTitles;
        /// <summary>
        /// -1 means nothing chosen, the value the pickers use for no selection.
        /// </summary>
        private int _selectedAddressIndex = -1;
        private ObservableCollection<string> _shippingMethodTitles;
        private int _selectedShippingMethodIndex = -1;
        private ObservableCollection<string> _paymentMethodTitles;
        private int _selectedPaymentMethodIndex = -1;
        private string _total;
        private string _couponCode;

        public CartAddressViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, IAuthenticationService authenticationService, ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _catalogDataService = catalogDataService;
        }

        public ICommand LoginCommand => new Command(OnLoginCommand);
        private async void OnLoginCommand()
        {
            // The string is the parameter LoginViewModel's InitializeAsync receives through
            // NavigationService.
            await _navigationService.NavigateToAsync<LoginViewModel>("BackToCarAddress");
        }

        /// <summary>
        /// A guest enters the one address of the order ("-2"); a user adds a saved address (null).
        /// </summary>
        public ICommand AddAddressCommand => new Command(OnAddAddressCommand);
        private async void OnAddAddressCommand()
        {
            await _navigationService.NavigateToAsync<CartAddressEditViewModel>(IsUserLoggedIn ? null : "-2");
        }

        public ICommand EditAddressCommand => new Command(OnEditAddressCommand);
        private async void OnEditAddressCommand()
        {
            if (_selectedAddress != null)
            {
                // The address form receives the chosen address's id as text.
                await _navigationService.NavigateToAsync<CartAddressEditViewModel>(_selectedAddress.id.ToString());
            }
        }

        public ICommand ApplyCouponCommand => new Command(OnApplyCouponCommand);
        private async void OnApplyCouponCommand()
        {
            // A null, empty or blank code stops here before any request.
            if (string.IsNullOrEmpty(CouponCode?.Trim()))
            {
                await _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return;
            }

            DisplayProgressPopup = true;
            // With no profile loaded, the user token passed is null.
            bool applied = await _catalogDataService.AddUserCoupon(Global.UserProfile?.UserToken, Global.AdminToken, CouponCode.Trim());
            DisplayProgressPopup = false;
            if (applied)
            {
                await _dialogService.ShowDialog(Resources.DataUpdated, "", Resources.OK);
                // Sending the shipping method again brings the total with the discount.
                if (SelectedShippingMethodIndex >= 0)
                {
                    OnShippingMethodSelected();
                }
            }
            else
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
            }
        }

        public ICommand PlaceOrderCommand => new Command(OnPlaceOrderCommand);
        private async void OnPlaceOrderCommand()
        {
            // All three choices are needed: an address, and both picker indexes at 0 or above.
            if (_selectedAddress == null || SelectedShippingMethodIndex < 0 || SelectedPaymentMethodIndex < 0)
            {
                await _dialogService.ShowDialog(Resources.RequiredFields, "Error", Resources.OK);
                return;
            }
            if (!_connectionService.IsConnected)
            {
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "", Resources.OK);
                return;
            }

            // This code decides below whether the order goes on to the online payment page.
            string paymentMethod = _paymentMethods[SelectedPaymentMethodIndex].code;
            DisplayProgressPopup = true;
            // Signed-in and guest carts use separate calls; a null id is treated as a failed
            // order.
            string orderId = IsUserLoggedIn
                ? await _catalogDataService.PaymentInformation_User(_selectedAddress, paymentMethod)
                : await _catalogDataService.PaymentInformation(_selectedAddress, paymentMethod);
            if (orderId == null)
            {
                DisplayProgressPopup = false;
                await _dialogService.ShowDialog(Resources.OrderFailed, "Error", Resources.OK);
                return;
            }
            // Quotation marks are stripped, so an id that comes back as "42" inside quotes becomes
            // 42.
            orderId = orderId.Replace("\"", "");

            // The ordered cart is closed, so a guest goes on shopping in a new one.
            if (!IsUserLoggedIn)
            {
                await _catalogDataService.GetGuestQouteID(true);
            }

            // A payment code containing paytabs, in any letter case, goes on to online payment.
            // Any other code ends the order here with the success page.
            if (paymentMethod.IndexOf("paytabs", StringComparison.OrdinalIgnoreCase) == -1)
            {
                DisplayProgressPopup = false;
                await _navigationService.NavigateToAsync<CartPaymentSuccessViewModel>("Success");
                return;
            }

            // Online payment: the amounts are the totals of the chosen shipping method.
            var payTabPageData = new PayTabPageData
            {
                merchant_email = ApiConstants.PayTabsMerchantEmail,
                secret_key = ApiConstants.PayTabsSecretKey,
                site_url = ApiConstants.BaseApiUrl,
                return_url = "https://shop.example/paytabsexpress/ipn/callback/",
                title = _selectedAddress.fullname,
                cc_first_name = _selectedAddress.firstname,
                cc_last_name = _selectedAddress.lastname,
                phone_number = _selectedAddress.telephone,
                email = _selectedAddress.email,
                products_per_title = "#" + orderId,
                unit_price = _totals?.subtotal ?? 0,
                quantity = 1,
                other_charges = _totals?.shipping_amount ?? 0,
                discount = -(_totals?.discount_amount ?? 0),
                amount = _totals?.grand_total ?? 0,
                currency = _totals?.quote_currency_code,
                reference_no = orderId,
                billing_address = _selectedAddress.street?.FirstOrDefault(),
                city = _selectedAddress.city,
                postal_code = _selectedAddress.postcode,
                country = _selectedAddress.country_id,
                msg_lang = Helper.IsRtl ? "Arabic" : "English"
            };
            // The request above sends the cart as one unit priced at its subtotal and shipping as
            // other charges. The discount goes with its sign flipped, so a discount_amount of -10
            // is sent as 10. A null reply becomes an empty result, so the payment view model still
            // gets the merchant details and order id set next.
            PayTabPageResult payTabPageResult = await _catalogDataService.CreatePayTabPage(payTabPageData) ?? new PayTabPageResult();
            payTabPageResult.merchant_email = payTabPageData.merchant_email;
            payTabPageResult.secret_key = payTabPageData.secret_key;
            payTabPageResult.order_id = orderId;
            DisplayProgressPopup = false;
            // The result is the parameter WebFormPaymentViewModel's InitializeAsync receives.
            await _navigationService.NavigateToAsync<WebFormPaymentViewModel>(payTabPageResult);
        }

        /// <summary>
        /// Runs each time the page appears, so an address added or edited, or a sign-in, shows on
        /// return. The user's address chosen last (or just added) stays chosen.
        /// </summary>
        public async Task LoadData()
        {
            // Clearing the address and replacing the title collections resets both picker indexes
            // to -1, so nothing from an earlier visit stays chosen until the cascade runs again.
            IsUserLoggedIn = _authenticationService.IsUserAuthenticated();
            _selectedAddress = null;
            ShippingMethodTitles = new ObservableCollection<string>();
            PaymentMethodTitles = new ObservableCollection<string>();
            Total = null;

            if (IsUserLoggedIn)
            {
                DisplayProgressPopup = true;
                Customer customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                DisplayProgressPopup = false;
                // With no customer the list is empty, so the loop below never reads
                // customer.email.
                _addresses = customer?.addresses ?? new List<Address>();
                _addresses.ForEach(x =>
                {
                    // These fields feed the picker titles and, through the chosen address, the
                    // payment page request.
                    x.fullname = x.firstname + " " + x.lastname;
                    x.address = x.city + " - " + x.street?.FirstOrDefault() + " - " + x.telephone;
                    x.email = customer.email;
                });
                AddressTitles = new ObservableCollection<string>(_addresses.Select(x => x.fullname + " : " + x.address));

                // A stored id of -1 picks the last address; otherwise the remembered id is looked
                // up. With three addresses and -1 stored, index 2 is chosen. When the id is not
                // found, the default shipping address is used, and with none the index stays -1.
                int index = Global.TempUserAddressId == -1
                    ? _addresses.Count - 1
                    : _addresses.FindIndex(x => x.id == Global.TempUserAddressId);
                // The setter does not compare with the old value, so the address is sent again
                // even when the index is unchanged.
                SelectedAddressIndex = index != -1 ? index : _addresses.FindIndex(x => x.default_shipping);
            }
            else
            {
                // The guest's address comes from Global.GuestAddress; without one nothing is sent
                // and no shipping methods load.
                GuestAddress = Global.GuestAddress;
                if (GuestAddress != null)
                {
                    OnAddressSelected(GuestAddress);
                }
            }
        }

        /// <summary>
        /// Async void because the index setter cannot await it. The popup is hidden before any
        /// error dialog shows.
        /// </summary>
        private async void OnAddressSelected(Address address)
        {
            _selectedAddress = address;
            ShippingMethodTitles = new ObservableCollection<string>();
            PaymentMethodTitles = new ObservableCollection<string>();
            Total = null;

            DisplayProgressPopup = true;
            // The address goes first as the billing address, and only a non-null reply leads to
            // the shipping methods request. A null at either step leaves _shippingMethods null and
            // shows the error below.
            string billingAddress = IsUserLoggedIn
                ? await _catalogDataService.BillingAddress_User(address)
                : await _catalogDataService.BillingAddress(address);
            _shippingMethods = billingAddress == null ? null : IsUserLoggedIn
                ? await _catalogDataService.GetShippingMethods_User()
                : await _catalogDataService.GetShippingMethods_Guest();
            DisplayProgressPopup = false;

            if (_shippingMethods == null)
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
                return;
            }
            // Each title is the carrier and method joined by a dash, translated on right-to-left
            // layouts, followed by the formatted price. Titles keep the order of _shippingMethods.
            ShippingMethodTitles = new ObservableCollection<string>(_shippingMethods.Select(x =>
                (Helper.IsRtl ? Helper.TranslateShippingMethodTitle(x.carrier_title + " - " + x.method_title) : x.carrier_title + " - " + x.method_title)
                + Helper.FormatPrice(x.amount)));
        }

        private async void OnShippingMethodSelected()
        {
            // Callers run this only with an index of 0 or above.
            ShippingMethodResult shippingMethod = _shippingMethods[SelectedShippingMethodIndex];
            // The method codes travel on the address object, which is what the shipping request
            // sends.
            _selectedAddress.carrier_code = shippingMethod.carrier_code;
            _selectedAddress.method_code = shippingMethod.method_code;

            DisplayProgressPopup = true;
            ShippingInformationRootObject shippingInformation = IsUserLoggedIn
                ? await _catalogDataService.ShippingAddress_User(_selectedAddress)
                : await _catalogDataService.ShippingAddress(_selectedAddress);
            DisplayProgressPopup = false;

            if (shippingInformation == null)
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
                return;
            }
            // A missing list becomes empty, so the payment picker shows no entries.
            _paymentMethods = shippingInformation.payment_methods ?? new List<PaymentMethod>();
            _totals = shippingInformation.totals;
            PaymentMethodTitles = new ObservableCollection<string>(_paymentMethods.Select(x => x.title));
            // Shows the grand total, or zero when no totals came back.
            Total = Helper.FormatPrice(_totals?.grand_total ?? 0);
        }

        public bool IsUserLoggedIn
        {
            get => _isUserLoggedIn;
            set
            {
                _isUserLoggedIn = value;
                OnPropertyChanged(nameof(IsUserLoggedIn));
            }
        }

        public Address GuestAddress
        {
            get => _guestAddress;
            set
            {
                _guestAddress = value;
                OnPropertyChanged(nameof(GuestAddress));
            }
        }

        public ObservableCollection<string> AddressTitles
        {
            get => _addressTitles;
            set
            {
                _addressTitles = value;
                OnPropertyChanged(nameof(AddressTitles));
            }
        }

        /// <summary>
        /// -1 is no choice (the picker reports it when its items change). A choice is remembered
        /// in Global.TempUserAddressId, as the address form does for the address it saved.
        /// </summary>
        public int SelectedAddressIndex
        {
            get => _selectedAddressIndex;
            set
            {
                _selectedAddressIndex = value;
                OnPropertyChanged(nameof(SelectedAddressIndex));
                // Indexes outside the list, -1 among them, only raise the change; no address is
                // sent.
                if (value >= 0 && value < _addresses.Count)
                {
                    Global.TempUserAddressId = _addresses[value].id;
                    OnAddressSelected(_addresses[value]);
                }
            }
        }

        public ObservableCollection<string> ShippingMethodTitles
        {
            get => _shippingMethodTitles;
            set
            {
                _shippingMethodTitles = value;
                OnPropertyChanged(nameof(ShippingMethodTitles));
                // Each new list of methods starts with nothing chosen, which also clears payment
                // until a method is picked.
                SelectedShippingMethodIndex = -1;
            }
        }

        public int SelectedShippingMethodIndex
        {
            get => _selectedShippingMethodIndex;
            set
            {
                _selectedShippingMethodIndex = value;
                OnPropertyChanged(nameof(SelectedShippingMethodIndex));
                // -1 fails the first test, so the reset never reads _shippingMethods.
                if (value >= 0 && value < _shippingMethods.Count)
                {
                    OnShippingMethodSelected();
                }
            }
        }

        public ObservableCollection<string> PaymentMethodTitles
        {
            get => _paymentMethodTitles;
            set
            {
                _paymentMethodTitles = value;
                OnPropertyChanged(nameof(PaymentMethodTitles));
                // A new list of payment methods starts with nothing chosen.
                SelectedPaymentMethodIndex = -1;
            }
        }

        public int SelectedPaymentMethodIndex
        {
            get => _selectedPaymentMethodIndex;
            set
            {
                _selectedPaymentMethodIndex = value;
                OnPropertyChanged(nameof(SelectedPaymentMethodIndex));
            }
        }

        public string Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }

        public string CouponCode
        {
            get => _couponCode;
            set
            {
                _couponCode = value;
                OnPropertyChanged(nameof(CouponCode));
            }
        }
    }
}
