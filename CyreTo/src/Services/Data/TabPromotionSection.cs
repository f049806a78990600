/*
 * Shows the products of the "what's new" category as a paged list. Selecting the tab, or pulling
 * to refresh, calls LoadData with a new PromotionSearchList, which replaces ListViewItems.
 * LoadMoreDataCommand advances the page of the search list LoadData stored last, and LoadData then
 * appends the new items. The isBusy and bLastPage fields stop loads from overlapping and stop
 * paging once the end is reached. Tapping a product opens its detail page; add-to-cart posts
 * simple products directly and updates the cart count on homeViewModel, and the favourite command
 * is handed to Helper.ToggleFavourite.
 */
using System;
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
    /// The promotion tab: the products of the "what's new" category, paged like
    /// FilterItemsViewModel's list and loaded each time the tab is selected.
    /// </summary>
    public class TabPromotionSection : TabSection, ITabPromotionSection
    {
        #region Fields
        private readonly ICatalogDataService _catalogDataService;
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Bound to the pull-to-refresh spinner; only RefreshCommand sets it.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Set and cleared only by LoadData, which means at most one load runs at a time; load-more
        /// checks it as well, so it does not advance the page while a load runs.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Computed again by every LoadData, so a refresh that finds more pages turns paging back
        /// on.
        /// </summary>
        private bool bLastPage;
        private string emptyItemsTitle;
        private ObservableCollection<Item> listViewItems;
        /// <summary>
        /// The search list LoadData received last; load-more advances its CurrentPage in place.
        /// </summary>
        private SearchList searchList;
        #endregion

        public TabPromotionSection(IConnectionService connectionService,
            INavigationService navigationService, IDialogService dialogService,
            ICatalogDataService catalogDataService,
            IBlobCache cache = null)
            : base(connectionService, cache)
        {
            _catalogDataService = catalogDataService;
            _dialogService = dialogService;
            _navigationService = navigationService;
        }

        #region Commands
        /// <summary>
        /// The detail page reads the product by its SKU.
        /// </summary>
        public ICommand GridItemTappedCommand => new Command<Item>(async item => await _navigationService.NavigateToAsync<ItemDetailViewModel>(item));

        public ICommand AddToCartCommand => new Command<Item>(OnAddToCartCommand);
        private async void OnAddToCartCommand(Item itemMenu)
        {
            // Only simple products go straight to the cart; the others need their options chosen.
            if (itemMenu.Type_id != "simple")
            {
                await _navigationService.NavigateToAsync<ItemDetailViewModel>(itemMenu);
                return;
            }

            // A null result, meaning the item could not be added, is reported as out of stock.
            CartTotalRootObject data = await _catalogDataService.SaveCartItem(itemMenu, OperationType.Add);
            if (data != null)
            {
                // The cart count is stored as text from the server's items_qty; homeViewModel may
                // be null, and then only the toast is shown.
                Global.CartCountFirstLoad = data.items_qty.ToString();
                homeViewModel?.UpdateCartTitle();
                _dialogService.ShowToast(Resources.ProductAddedToCart);
            }
            else
            {
                await _dialogService.ShowDialog(Resources.OutOfStock, "Error", Resources.OK);
            }
        }

        public ICommand AddToFavouriteCommand => new Command<Item>(async item => await Helper.ToggleFavourite(_catalogDataService, item));

        public ICommand LoadMoreDataCommand => new Command(async () =>
        {
            // Paging needs a search that has already run, no load in progress, and an end not yet
            // reached.
            if (!isBusy && !bLastPage && searchList != null)
            {
                // The page number goes up before the request; if the request fails, LoadData's
                // catch moves it back.
                searchList.CurrentPage++;
                await LoadData(searchList);
            }
        });

        public ICommand RefreshCommand => new Command(async () =>
        {
            // A new search list restarts paging from its first page; if a load is already running,
            // LoadData returns at once and the spinner is switched off without new data.
            IsRefreshing = true;
            await LoadData(PromotionSearchList());
            IsRefreshing = false;
        });
        #endregion

        #region Methods
        /// <summary>
        /// A search list on its first page (CurrentPage 0 or 1) replaces the shown items; a later
        /// page adds the items not shown yet.
        /// </summary>
        public async Task LoadData(SearchList searchList)
        {
            // A call made while another load runs is dropped, not queued.
            if (isBusy)
                return;

            isBusy = true;
            try
            {
                // Clearing the list here makes the assignment below replace the items rather than
                // append to them.
                if (searchList.CurrentPage <= 1)
                    ListViewItems = null;
                // Stored before the request, so load-more continues from this search even when
                // this page fails.
                this.searchList = searchList;

                List<Item> list = await _catalogDataService.GetAllItems_SearchItems_Async(searchList);
                (bool, bool, bool) result = Helper.CheckIfOnlineHaveUpdates(ListViewItems, list);
                // Paging stops when Helper's third flag is set or when the page comes back with no
                // items.
                bLastPage = result.Item3 || list.Count == 0;

                // When the list is null (a first page) the new items become it; for a later page
                // they are appended only when Helper's first flag is set.
                ObservableCollection<Item> items = Helper.SetItemMenuContent(list);
                if (ListViewItems == null)
                    ListViewItems = items;
                else if (result.Item1)
                    items.ToList().ForEach(x => ListViewItems.Add(x));

                // Checked after any appending, so the "no data" text appears only when nothing at
                // all is shown.
                EmptyItemsTitle = ListViewItems.Count == 0 ? Resources.NoDataFound : "";
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A later page that failed is asked for again by the next load-more.
                if (searchList.CurrentPage > 1)
                    searchList.CurrentPage--;
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            finally
            {
                // Cleared on every path, so a failed load does not block the next one.
                isBusy = false;
            }
        }

        /// <summary>
        /// A new object on every call, so a refresh never reuses the page counter of an earlier
        /// search; as in MainBox, the Brand field carries the category's title.
        /// </summary>
        private static SearchList PromotionSearchList()
        {
            return new SearchList
            {
                Brand = new List<Item>(),
                Category = new List<Item> { new Item { Id = Convert.ToInt32(CategoryList.WhatsNew), Brand = Resources.TabTextPromotion } },
                Type = new List<Item>(),
                Age = new List<Item>(),
                Color = new List<Item>(),
                CategoryList = CategoryList.Search
            };
        }

        /// <summary>
        /// Selecting the tab loads its list; on a details page's tab bar it goes back to the home
        /// page's promotion tab instead.
        /// </summary>
        protected override async void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            // Deselection only updates the icon, which the base call has already done.
            if (!IsSelected)
                return;

            // An instance on a details page's tab bar sends the user back to the home page's own
            // promotion tab and does not load anything.
            if (Global.IsTabDetailsPage && Global.homeViewModel?.tabPromotionSection != this)
            {
                Helper.SelectHomeTabByIndex(MainTab.Promotion);
                await _navigationService.PopToRootAsync();
            }
            else
            {
                // The home page's own instance reloads the list from its first page on every
                // selection.
                await LoadData(PromotionSearchList());
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<Item> ListViewItems
        {
            get => listViewItems;
            set
            {
                listViewItems = value;
                OnPropertyChanged(nameof(ListViewItems));
            }
        }

        public string EmptyItemsTitle
        {
            get => emptyItemsTitle;
            set
            {
                emptyItemsTitle = value;
                OnPropertyChanged(nameof(EmptyItemsTitle));
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        #endregion
    }
}
