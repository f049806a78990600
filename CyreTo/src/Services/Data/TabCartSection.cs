/*
 * Rebuilds the cart rows and totals from the online cart, the user's or the guest's depending on
 * IsUserAuthenticated, when Home's cart tab is selected and after each edit. Delete and the plus
 * and minus buttons call the catalog service and then LoadData. LoadData turns on the shared
 * progress popup in Global.homeViewModel and turns it off at its end. The item count from the
 * totals goes to Global.CartCountFirstLoad and to the local cache, and UpdateCartTitle copies it
 * into Title.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.ViewModels;
using Xamarin.Forms;

namespace CyreTo.Services.Data
{
    /// <summary>
    /// The cart tab: the online cart of the guest or the signed-in user, its quantities, deletion
    /// in edit mode, the totals and the way to checkout. Title is the badge on the tab.
    /// </summary>
    public class TabCartSection : TabSection, ITabCartSection
    {
        private readonly ICatalogDataService _catalogDataService;
        private readonly IAuthenticationService _authenticationService;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private ObservableCollection<Item> _listViewItems;
        private string _emptyItemsTitle;
        private string _title;
        private bool _isControlsVisible;
        private bool _editCartVisible;
        private string _subTotal;
        private string _couponDiscountTitle;
        private string _couponDiscount;

        public TabCartSection(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, ICatalogDataService catalogDataService, IAuthenticationService authenticationService,
            IBlobCache cache = null)
            : base(connectionService, cache)
        {
            _catalogDataService = catalogDataService;
            _authenticationService = authenticationService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            // Shows the count already held in Global.CartCountFirstLoad, so the badge has a value
            // before the first LoadData.
            UpdateCartTitle();
        }

        public ICommand EditListCommand => new Command(OnEditListCommand);
        private void OnEditListCommand()
        {
            // Only this command changes EditCartVisible in this class; LoadData leaves it as it
            // is.
            EditCartVisible = !EditCartVisible;
        }

        public ICommand CheckoutCommand => new Command(OnCheckoutCommand);
        private async void OnCheckoutCommand()
        {
            await _navigationService.NavigateToAsync<CartAddressViewModel>();
        }

        public ICommand DeleteCommand => new Command<Item>(OnDeleteCommand);
        private async void OnDeleteCommand(Item item)
        {
            Global.homeViewModel.DisplayProgressPopup = true;
            // A null result from SaveCartItem counts as a failure. LoadData runs either way, so
            // the rows return to what the server holds, and the popup set above is turned off at
            // the end of LoadData.
            if (await _catalogDataService.SaveCartItem(item, OperationType.Remove) == null)
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "Error", Resources.OK);
            }
            await LoadData();
        }

        /// <summary>
        /// Both commands pass the new quantity to UpdateQuantity; at a quantity of 1, minus gives
        /// 0, which UpdateQuantity ignores.
        /// </summary>
        public ICommand PlusCommand => new Command<Item>(item => UpdateQuantity(item, item.Quantity + 1));

        public ICommand MinusCommand => new Command<Item>(item => UpdateQuantity(item, item.Quantity - 1));

        /// <summary>
        /// A quantity below one is ignored: an item leaves the cart only through delete.
        /// </summary>
        private async void UpdateQuantity(Item item, int quantity)
        {
            if (quantity < 1)
            {
                return;
            }

            Global.homeViewModel.DisplayProgressPopup = true;
            // The signed-in user's cart is changed with the user token and a guest's cart without
            // one; the quantity is sent as text, so 3 becomes "3".
            AddCartItemResult result = _authenticationService.IsUserAuthenticated()
                ? await _catalogDataService.UpdateUserOnlineCartItemQty(Global.UserProfile.UserToken, item, quantity.ToString())
                : await _catalogDataService.UpdateGuestOnlineCartItemQty(item, quantity.ToString());
            if (result == null)
            {
                // Every null result is reported as out of stock, whatever made the update fail.
                await _dialogService.ShowDialog(Resources.OutOfStock, "Error", Resources.OK);
            }
            await LoadData();
        }

        /// <summary>
        /// Reloads the rows and totals from the online cart and keeps the cached count in step.
        /// </summary>
        public async Task LoadData()
        {
            Global.homeViewModel.DisplayProgressPopup = true;
            List<GetUserCartItemsResult> cartItems;
            CartTotalRootObject cartTotal;
            if (_authenticationService.IsUserAuthenticated())
            {
                cartItems = await _catalogDataService.LoadUserOnlineCartItems(Global.UserProfile.UserToken);
                // The user's totals take both the user token and Global.AdminToken, while the
                // guest's totals take only Global.GuestQuoteID.
                cartTotal = await _catalogDataService.GetUserCartTotal(Global.UserProfile.UserToken, Global.AdminToken);
            }
            else
            {
                cartItems = await _catalogDataService.LoadGuestOnlineCartItems();
                cartTotal = await _catalogDataService.GetGuestCartTotal(Global.GuestQuoteID);
            }

            // Images and brands are known only for items added on this device.
            ListViewItems = new ObservableCollection<Item>();
            // A null item list skips the loop and leaves an empty collection, so the page shows
            // NoItemsFound and hides the controls.
            cartItems?.ForEach(x =>
            {
                // Matched by Sku against the items cached on this device, and the first match
                // wins; with no match, Image and Description stay null.
                Item cached = ApiConstants.itemListCartList?.FirstOrDefault(c => c.Sku == x.sku);
                // PriceFormatted is the line total: price 25 with quantity 3 is formatted from 75.
                ListViewItems.Add(new Item
                {
                    CartItemID = x.item_id,
                    Sku = x.sku,
                    Name = x.name,
                    quote_id = x.quote_id,
                    Quantity = x.qty,
                    Price = x.price,
                    PriceFormatted = Helper.FormatPrice(x.price * x.qty),
                    Image = cached?.Image,
                    Description = cached?.Brand,
                    IsEnabled = true
                });
            });

            // EmptyItemsTitle and IsControlsVisible are opposites: either a message with no
            // controls, or controls with no message.
            EmptyItemsTitle = ListViewItems.Count == 0 ? Resources.NoItemsFound : null;
            IsControlsVisible = ListViewItems.Count != 0;
            // When the totals answer is missing, the subtotal shows 0 instead of keeping the old
            // figure.
            SubTotal = Helper.FormatPrice(cartTotal?.subtotal ?? 0);
            // Only a total segment with code "discount" is read; when there is none, the title is
            // null and the amount is formatted from 0.
            CartTotalTotalSegment discount = cartTotal?.total_segments?.FirstOrDefault(x => x.code == "discount");
            CouponDiscountTitle = discount?.title;
            CouponDiscount = Helper.FormatPrice(discount?.value ?? 0);

            // When the totals call fails, the cached count is left unchanged, so Title keeps the
            // previous number.
            if (cartTotal != null)
            {
                Global.CartCountFirstLoad = cartTotal.items_qty.ToString();
                await _catalogDataService.SaveCartCountToLocalCache(Global.CartCountFirstLoad);
            }
            UpdateCartTitle();
            // This is the last step, so the popup stays up through both network calls and the
            // cache write.
            Global.homeViewModel.DisplayProgressPopup = false;
        }

        public void UpdateCartTitle()
        {
            // Copies the shared count rather than counting the rows, so the badge shows what the
            // last totals answer reported.
            Title = Global.CartCountFirstLoad;
        }

        /// <summary>
        /// Selecting the tab on Home loads the cart. The tab bar of a detail page holds other
        /// section instances: selecting the cart there goes back to Home's cart tab.
        /// </summary>
        protected override async void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            // Deselection does nothing; only becoming selected loads data or redirects.
            if (!IsSelected)
                return;

            // Compared by reference, so only the instance that Home holds loads data.
            if (Global.homeViewModel?.tabCartSection == this)
            {
                await LoadData();
            }
            else
            {
                // Home is switched to the cart tab before the pop, so the root page shows the cart
                // as soon as it is uncovered.
                Helper.SelectHomeTabByIndex(MainTab.Cart);
                await _navigationService.PopToRootAsync();
            }
        }

        public ObservableCollection<Item> ListViewItems
        {
            get => _listViewItems;
            set => SetProperty(ref _listViewItems, value);
        }

        public string EmptyItemsTitle
        {
            get => _emptyItemsTitle;
            set => SetProperty(ref _emptyItemsTitle, value);
        }

        public string Title
        {
            get => _title;
            // Raises PropertyChanged on every set, even when the value is unchanged, so
            // UpdateCartTitle always refreshes the badge binding.
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsControlsVisible
        {
            get => _isControlsVisible;
            set
            {
                _isControlsVisible = value;
                OnPropertyChanged(nameof(IsControlsVisible));
            }
        }

        public bool EditCartVisible
        {
            get => _editCartVisible;
            set
            {
                _editCartVisible = value;
                OnPropertyChanged(nameof(EditCartVisible));
            }
        }

        public string SubTotal
        {
            get => _subTotal;
            set
            {
                _subTotal = value;
                OnPropertyChanged(nameof(SubTotal));
            }
        }

        public string CouponDiscountTitle
        {
            get => _couponDiscountTitle;
            set
            {
                _couponDiscountTitle = value;
                OnPropertyChanged(nameof(CouponDiscountTitle));
            }
        }

        public string CouponDiscount
        {
            get => _couponDiscount;
            set
            {
                _couponDiscount = value;
                OnPropertyChanged(nameof(CouponDiscount));
            }
        }
    }
}
