/*
 * InitializeAsync builds SelectedItem from the product details. For a configurable product it also
 * loads the variants and picks the first, which rewrites SelectedItem through the
 * SelectedConfigurableChild setter. The quantity commands change QuantityToAddToCart on either
 * SelectedItem or the solution item. Both add commands go through AddToCart, which picks the
 * bundle path or the plain cart call by Type_id. A successful add stores the new cart count in
 * Global.CartCountFirstLoad and copies it into Title. A successful add of the product then opens
 * the solution popup when Global holds a solution item.
 */
using System;
using System.Collections.Generic;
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
    /// One product: its images, stock, price and descriptions, the quantity to add, a configurable
    /// product's variants and a bundle's left and right lens options.
    /// </summary>
    public class ItemDetailViewModel : ViewModelBase
    {
        #region Fields
        private readonly ICatalogDataService _catalogDataService;
        private readonly IAuthenticationService _authenticationService;
        private Item _selectedItem;
        private int _rotatorSelectedIndex;
        private bool _isBundleItem;
        private bool _isConfigurableImagesVisible;
        private bool _solutionPopupIsOpened;
        private string _title;
        private List<ItemDetails> _configurableChildren;
        private ItemDetails _selectedConfigurableChild;
        #endregion

        public ItemDetailViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService)
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _catalogDataService = catalogDataService;
        }

        #region Commands
        public ICommand MinusCommand => new Command(OnMinusCommand);
        private void OnMinusCommand()
        {
            // Stops at 1, so this command never takes the quantity below one; with no item the
            // null comparison is false and nothing happens.
            if (SelectedItem?.QuantityToAddToCart > 1)
                SelectedItem.QuantityToAddToCart--;
        }

        public ICommand PlusCommand => new Command(OnPlusCommand);
        private void OnPlusCommand()
        {
            if (SelectedItem != null)
                SelectedItem.QuantityToAddToCart++;
        }

        public ICommand AddToCartCommand => new Command(OnAddToCartCommand);
        private async void OnAddToCartCommand()
        {
            // The solution offer (Global.SolutionItem) follows a product added to the cart.
            if (SelectedItem != null && await AddToCart(SelectedItem))
                SolutionPopupIsOpened = SolutionItem != null;
        }

        public ICommand SolutionMinusCommand => new Command(OnSolutionMinusCommand);
        private void OnSolutionMinusCommand()
        {
            if (SolutionItem?.QuantityToAddToCart > 1)
                SolutionItem.QuantityToAddToCart--;
        }

        public ICommand SolutionPlusCommand => new Command(OnSolutionPlusCommand);
        private void OnSolutionPlusCommand()
        {
            if (SolutionItem != null)
                SolutionItem.QuantityToAddToCart++;
        }

        public ICommand SolutionAddToCartCommand => new Command(OnSolutionAddToCartCommand);
        private async void OnSolutionAddToCartCommand()
        {
            // The popup stays open when the add fails, so the user can try again.
            if (SolutionItem != null && await AddToCart(SolutionItem))
                SolutionPopupIsOpened = false;
        }

        public ICommand SolutionCloseCommand => new Command(() => SolutionPopupIsOpened = false);

        public ICommand ZoomCommand => new Command(OnZoomCommand);
        private async void OnZoomCommand()
        {
            // The image collection is the parameter ZoomViewModel's InitializeAsync receives.
            if (SelectedItem?.ImageCollection != null)
                await _navigationService.NavigateToAsync<ZoomViewModel>(SelectedItem.ImageCollection);
        }

        /// <summary>
        /// As OrderCurrentViewModel's reorder: selects the cart tab and goes back to the home page.
        /// </summary>
        public ICommand GoToCartTopBarCommand => new Command(OnGoToCartTopBarCommand);
        private async void OnGoToCartTopBarCommand()
        {
            Helper.SelectHomeTabByIndex(MainTab.Cart);
            await _navigationService.PopToRootAsync();
        }
        #endregion

        #region Properties
        public Item SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Read from Global on each access rather than kept in a field.
        /// </summary>
        public Item SolutionItem => Global.SolutionItem;

        public int RotatorSelectedIndex
        {
            get => _rotatorSelectedIndex;
            set
            {
                _rotatorSelectedIndex = value;
                OnPropertyChanged(nameof(RotatorSelectedIndex));
            }
        }

        public bool IsBundleItem
        {
            get => _isBundleItem;
            set
            {
                _isBundleItem = value;
                OnPropertyChanged(nameof(IsBundleItem));
            }
        }

        public bool IsConfigurableImagesVisible
        {
            get => _isConfigurableImagesVisible;
            set
            {
                _isConfigurableImagesVisible = value;
                OnPropertyChanged(nameof(IsConfigurableImagesVisible));
            }
        }

        public bool SolutionPopupIsOpened
        {
            get => _solutionPopupIsOpened;
            set
            {
                _solutionPopupIsOpened = value;
                OnPropertyChanged(nameof(SolutionPopupIsOpened));
            }
        }

        /// <summary>
        /// The cart count shown on the top bar's cart icon.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public List<ItemDetails> ConfigurableChildren
        {
            get => _configurableChildren;
            set
            {
                _configurableChildren = value;
                OnPropertyChanged(nameof(ConfigurableChildren));
            }
        }

        /// <summary>
        /// The chosen variant of a configurable product: its SKU, stock and price replace the
        /// shown product's, so it is the variant that goes to the cart.
        /// </summary>
        public ItemDetails SelectedConfigurableChild
        {
            get => _selectedConfigurableChild;
            set
            {
                _selectedConfigurableChild = value;
                // A null variant, or no product yet, only raises the change and leaves the product
                // as it was.
                if (value != null && SelectedItem != null)
                {
                    Helper.SetItemDetailsForVirtualItem(SelectedItem, value);
                    // Rebuilt because the variant's price has replaced Price.
                    SelectedItem.PriceFormatted = Helper.FormatPrice(SelectedItem.Price);
                    OnPropertyChanged(nameof(SelectedItem));
                }
                OnPropertyChanged(nameof(SelectedConfigurableChild));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes the ItemDetails a list already read, or an Item whose details are read by SKU.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            try
            {
                DisplayProgressPopup = true;
                UpdateCartTitle();

                // An Item costs one request by SKU. Data that is neither type fails the cast and
                // ends in the catch below.
                ItemDetails itemDetails = data as ItemDetails ?? await _catalogDataService.Item_GetBySku(((Item)data).Sku);
                // Returning here still runs finally, so the popup is hidden on this path too.
                if (itemDetails == null)
                {
                    await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
                    return;
                }

                Item item = Helper.SetItemDetails(itemDetails);
                item.PriceFormatted = Helper.FormatPrice(item.Price);
                // Type_id sets the page's mode: a bundle shows the lens options, and a
                // configurable product loads its variants.
                IsBundleItem = item.Type_id == "bundle";
                SelectedItem = item;

                if (item.Type_id == "configurable")
                {
                    // A null list leaves IsConfigurableImagesVisible false and no variant chosen,
                    // since both null checks fall through.
                    ConfigurableChildren = await _catalogDataService.Item_GetConfigurableChildernBySku(item.Sku);
                    IsConfigurableImagesVisible = ConfigurableChildren?.Count > 0;
                    // Picking the first variant runs its setter, so the shown SKU and price start
                    // as that variant's.
                    SelectedConfigurableChild = ConfigurableChildren?.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Any exception, a cast or a request, ends in the same dialog as a missing
                // product.
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            finally
            {
                DisplayProgressPopup = false;
            }
        }

        public void UpdateCartTitle()
        {
            // Copies the shared count, so a count changed by another page shows once this is
            // called.
            Title = Global.CartCountFirstLoad;
        }

        /// <summary>
        /// Adds the item in its QuantityToAddToCart, as the product lists do; a bundle goes with
        /// its chosen left and right options. Returns whether the cart took it.
        /// </summary>
        private async Task<bool> AddToCart(Item item)
        {
            // IsBusy also turns IsEnabled off, which keeps the page from starting a second add
            // while this one runs.
            IsBusy = true;
            DisplayProgressPopup = true;
            // Both paths return the cart totals, or null when the add failed.
            CartTotalRootObject data = item.Type_id == "bundle"
                ? await AddBundleToCart(item)
                : await _catalogDataService.SaveCartItem(item, OperationType.Add);
            DisplayProgressPopup = false;
            IsBusy = false;

            // Any null reply is reported as out of stock.
            if (data == null)
            {
                await _dialogService.ShowDialog(Resources.OutOfStock, "Error", Resources.OK);
                return false;
            }

            // The count from the totals becomes the shared value UpdateCartTitle copies into
            // Title.
            Global.CartCountFirstLoad = data.items_qty.ToString();
            UpdateCartTitle();
            _dialogService.ShowToast(Resources.ProductAddedToCart);
            return true;
        }

        private async Task<CartTotalRootObject> AddBundleToCart(Item item)
        {
            // The user or guest path is chosen once and reused for the totals request, so both
            // requests target the same cart.
            bool bUser = _authenticationService.IsUserAuthenticated();
            // A signed-in user needs a loaded profile, since its token is read without a null
            // check.
            string quoteId = bUser
                ? await _catalogDataService.GetUserQouteID(Global.UserProfile.UserToken)
                : await _catalogDataService.GetGuestQouteID();

            // One choice per option: the left lens link, then the right.
            List<AddToCartBundleOption> options = new[]
                {
                    item.ProductLinksLeft?.ElementAtOrDefault(item.ProductLinksLeftIndex),
                    item.ProductLinksRight?.ElementAtOrDefault(item.ProductLinksRightIndex)
                }
                .Where(x => x != null)
                .Select(x => new AddToCartBundleOption { option_id = x.option_id, option_qty = 1, option_selections = new List<int> { Convert.ToInt32(x.id) } })
                .ToList();

            // ElementAtOrDefault gives null for a missing list or an index past its end, and such
            // entries are dropped. A bundle with only a left link therefore sends one option. Each
            // option selects its link's id, converted to int, with quantity 1, and a product
            // quantity of 0 is sent as 1.
            AddToCartBundleResult result = await _catalogDataService.SaveCartBundleItem(new AddToCartBundle
            {
                cartItem = new AddToCartBundleItem
                {
                    sku = item.Sku,
                    qty = item.QuantityToAddToCart == 0 ? 1 : item.QuantityToAddToCart,
                    quote_id = quoteId,
                    product_option = new AddToCartBundleProductOption
                    {
                        extension_attributes = new AddToCartBundleExtensionAttributes { bundle_options = options }
                    }
                }
            });
            // A failed save skips the totals request, and AddToCart then reports out of stock.
            if (result == null)
                return null;

            // These totals carry the cart count that AddToCart stores.
            return bUser
                ? await _catalogDataService.GetUserCartTotal(Global.UserProfile.UserToken, Global.AdminToken)
                : await _catalogDataService.GetGuestCartTotal(quoteId);
        }
        #endregion
    }
}
