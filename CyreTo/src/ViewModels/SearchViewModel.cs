/*
 * Drives a paged product search screen. ApplyFilterCommand starts a fresh search from SearchText,
 * and the load-more and refresh commands fetch further pages through LoadData, which merges each
 * result into ListViewItems. The shared SearchList holds the query and CurrentPage. Callers bump
 * CurrentPage before LoadData and roll it back when a load is refused, fails or reaches the last
 * page. bLastPage and bAllowLoadMore gate paging, and IsBusy stops GetNextPage and RefreshData
 * from overlapping. Item taps open the detail page, and the cart and favourite commands act on a
 * single item.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using CyreTo.Models;
using CyreTo.ViewModels.Base;
using CyreTo.Services;
using CyreTo.Constants;
using CyreTo.Contracts.Services.General;
using CyreTo.Contracts.Services.Data;
using CyreTo.AppResources;
using System.Collections.Generic;
using System.Linq;

namespace CyreTo.ViewModels
{
	public class SearchViewModel : ViewModelBase
    {
        private readonly ICatalogDataService _catalogDataService;
        private IAuthenticationService _authenticationService;

        /// <summary>
        /// Loads the full item by Sku before opening the detail page, with the progress popup shown
        /// only around the fetch. A null result keeps the user on this page and shows a retry
        /// dialog.
        /// </summary>
        public ICommand GridItemTappedCommand => new Command<Item>(OnGridItemTappedCommand);
        private async void OnGridItemTappedCommand(Item item)
        {
            DisplayProgressPopup = true;
            var itemDetails = await _catalogDataService.Item_GetBySku(item.Sku);
            DisplayProgressPopup = false;
            if (itemDetails != null)
            {
                await _navigationService.NavigateToAsync<ItemDetailViewModel>(itemDetails);
            }
            else
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
        }


        public ICommand LoadMoreCommand => new Command<object>(OnLoadMoreCommand);
        /// <summary>
        /// Set by LoadData when the helper reports no further pages; while it is true, paging
        /// increments are undone and no request is sent. It is cleared by a new filter, a refresh,
        /// or the two-second timer started in LoadData.
        /// </summary>
        private bool bLastPage = false;
        private async void OnLoadMoreCommand(object obj)
        {
			// Paging only continues an existing result set, so an empty or unloaded list is left
			// to ApplyFilterCommand.
			if (ListViewItems == null || ListViewItems.Count == 0)
			{
				return;
			}
			if (searchList == null)
			{
				return;
			}

            IsBusy = true;

			// The page is bumped before the check and undone in the else branch. For example,
			// CurrentPage 2 becomes 3 and goes back to 2 if the last page was already reached.
			// Unlike GetNextPage, this path does not return early while IsBusy is set.
			searchList.CurrentPage++;

            if (bAllowLoadMore && !bLastPage)
			{
                await LoadData(searchList);
			}
			else
			{
				searchList.CurrentPage--;
			}

            IsBusy = false;
        }

        public ICommand AddToCartCommand => new Command<Item>(OnAddToCartCommand);
        /// <summary>
        /// Last item whose cart animation was started; a new add hides the previous item's icon, so
        /// only one animation shows at a time.
        /// </summary>
        Item itemMenuTimerElapsed;
        const int MaximumItemCount = 50;
        const int PageSize = 10;
        const int RefreshDuration = 1;
        private async void OnAddToCartCommand(Item itemMenu)
        {
            // Only items of type "simple" are added straight away; any other type opens the detail
            // page instead.
            if (itemMenu.Type_id != "simple")
            {
                await _navigationService.NavigateToAsync<ItemDetailViewModel>(itemMenu);
                return;
            }
            itemMenu.AnimationIcon = "elephant_cart.gif";
            itemMenu.IconOpacity = 1;

            if (itemMenuTimerElapsed != null && itemMenuTimerElapsed.Id != itemMenu.Id)
            {
                itemMenuTimerElapsed.IconOpacity = 0;
            }
            itemMenuTimerElapsed = itemMenu;


            // After 500 ms the helper is asked to hide this item's icon; whether the timer repeats
            // depends on what the helper returns.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => Services.Helper.HideAnimationTimerElapsed(itemMenu));

            // A non-null result carries the new cart quantity, which is stored as text in
            // Global.CartCountFirstLoad; a null result is shown as out of stock.
            var cartTotalRootObject = await _catalogDataService.SaveCartItem(itemMenu, OperationType.Add);
            if (cartTotalRootObject != null)
            {
                Global.CartCountFirstLoad = cartTotalRootObject.items_qty.ToString();
                _dialogService.ShowToast(Resources.ProductAddedToCart);
            }
            else
            {
                await _dialogService.ShowDialog(Resources.OutOfStock, "Error", Resources.OK);
            }
        }

        public ICommand AddToFavouriteCommand => new Command<Item>(async item => await Helper.ToggleFavourite(_catalogDataService, item));


        public ICommand DrawerNavBarTappedCommand => new Command(OnDrawerNavBarTappedCommand);
		private async void OnDrawerNavBarTappedCommand()
		{
            IsBusy = true;
            // Load-more is switched off before leaving, so list scrolling during the pop cannot
            // start another page request.
            bAllowLoadMore = false;
            await _navigationService.PopToAsync();
			IsBusy = false;
        }

        /// <summary>
        /// Off while a search is being reset or the page is being left; LoadData turns it back on
        /// after every load that does not throw.
        /// </summary>
        private bool bAllowLoadMore = true;

        public ICommand ApplyFilterCommand => new Command(OnApplyFilterCommand);
        /// <summary>
        /// Query and paging state shared by every load path; it is reused across searches and reset
        /// field by field in OnApplyFilterCommand.
        /// </summary>
        private SearchList searchList = new SearchList();

        private async void OnApplyFilterCommand()
        {
            IsBusy = true;
            // A new search clears the end-of-results flag and restarts at page 0 with an emptied
            // list, so results of the previous query are not mixed in.
            bLastPage = false;
            bAllowLoadMore = false;

            searchList.CurrentPage = 0;

            if (ListViewItems != null)
            {
                Helper.ClearObservableCollection(ListViewItems);
            }

            // The filter lists are emptied, so the search applies only the typed text under the
            // Search category.
            searchList.Brand = new List<Item>();
            searchList.Category = new List<Item>();
            searchList.Type = new List<Item>();
            searchList.Age = new List<Item>();
            searchList.Color = new List<Item>();
            searchList.SearchText = SearchText;
            searchList.CategoryList = CategoryList.Search;

            if (searchList != null)
			{
				await LoadData(searchList);
			}
			IsBusy = false;
        }


        public ICommand RefreshCommand
        {
            get => new Command(async () => await RefreshDataAsync());
        }
        public ICommand LoadMoreDataCommand
        {
            get => new Command(async () => await LoadMoreData());
        }

        async Task LoadMoreData()
        {
            await GetNextPage();
        }

        private HomeViewModel _homeViewModel;
        public HomeViewModel homeViewModel
        {
            get => _homeViewModel;
            set => _homeViewModel = value;
        }


        private bool _isOpened;
        private bool _bCloseFilterPane;
        /// <summary>
        /// The setter stores and announces a value only when _bCloseFilterPane is true; otherwise
        /// writes from a binding are dropped.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpened;
            set
            {
                if (_bCloseFilterPane)
                {
                    _isOpened = value;
                    OnPropertyChanged(nameof(IsOpen));
                }
            }
        }


		private string _searchText;
		public string SearchText
		{
			get { return _searchText; }
			set
			{
				_searchText = value;
				OnPropertyChanged(nameof(SearchText));
			}
		}

		public SearchViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService) : base(connectionService, navigationService, dialogService)
        {
            this._authenticationService = authenticationService;
            this._catalogDataService = catalogDataService;
            // Constructors cannot await, so the offline dialog is started without waiting for it.
            if (!_connectionService.IsConnected)
            {
                _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }
        }

        /// <summary>
        /// Nothing is fetched on navigation; results arrive only through the filter, paging and
        /// refresh commands.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
        }

        private bool isRefreshing = false;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        async Task RefreshDataAsync()
        {
            // IsRefreshing drives the pull-to-refresh indicator, which stays visible for
            // RefreshDuration (one second) before RefreshData runs.
            IsRefreshing = true;

            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(RefreshDuration));

            await RefreshData();

            IsRefreshing = false;
        }

        /// <summary>
        /// Fetches the page in searchList.CurrentPage and merges it into ListViewItems.
        /// Helper.CheckIfOnlineHaveUpdates compares the fetch with the current list and reports
        /// whether items were added and whether this was the last page. On the first load the whole
        /// result becomes ListViewItems; after that, items are appended only when the helper
        /// reports additions.
        /// </summary>
        private async Task LoadData(SearchList searchList)
        {
            try
            {
                List<Item> list = null;
                bool bAdded = false;
                if (!bLastPage)
                {
                    list = await _catalogDataService.GetAllItems_SearchItems_Async(searchList);

                    if (list != null)
                    {
                        var returnedCollection = Helper.CheckIfOnlineHaveUpdates(ListViewItems, list);

                        bAdded = returnedCollection.bAdded;
                        bLastPage = returnedCollection.bLastPage;
                    }
                }
                // At the end of results the page is rolled back and bLastPage is cleared after two
                // seconds. For example, page 3 reported as last goes back to 2, load-more is
                // refused for two seconds, and then page 3 is requested again.
                if (bLastPage)
                {
                    searchList.CurrentPage--;
                    Device.StartTimer(TimeSpan.FromMilliseconds(2000), TimerElapsedResetLastPage);
                }

                // list is still null here when bLastPage was already set on entry, and it is
                // passed to the helper as is.
                var itemListFinalObject = Helper.SetItemMenuContent(list);


                if (ListViewItems == null)
                {
                    ListViewItems = itemListFinalObject;
                }
                else
                {
                    if (bAdded)
                    {
                        itemListFinalObject.ToList().ForEach(x => {
                            ListViewItems.Add(x);
                        });
                    }


                }
                bAllowLoadMore = true;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex);
                // The page that failed is asked for again by the next load.
                searchList.CurrentPage--;
            }


        }

        /// <summary>
        /// Returning false makes Device.StartTimer fire this only once; the flag is cleared on the
        /// main thread, where the paging commands run.
        /// </summary>
        private bool TimerElapsedResetLastPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bLastPage = false;
            });
            return false;
        }

        /// <summary>
        /// The IsBusy check stops a second load-more while one is running; the page is bumped first
        /// and undone when paging is gated.
        /// </summary>
        private async Task GetNextPage()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            if (searchList != null)
            {
                searchList.CurrentPage++;

                if (bAllowLoadMore && !bLastPage)
                {
                    await LoadData(searchList);
                }
                else
                {
                    searchList.CurrentPage--;
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Restarts the current query at page 1 with an emptied list and a cleared end flag; it is
        /// skipped while another load holds IsBusy.
        /// </summary>
        private async Task RefreshData()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            if (searchList != null)
            {
                searchList.CurrentPage = 1;
                bLastPage = false;

                Services.Helper.ClearObservableCollection(ListViewItems);

                await LoadData(searchList);
            }
            IsBusy = false;
        }
    }
}
