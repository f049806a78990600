/*
 * Backs a page that lists catalog items for one searched category, with pull-to-refresh, paging
 * and per-item tap, cart and favourite actions. InitializeAsync shows the item list passed in at
 * once and builds a SearchList around the global category id. It then fetches the same search
 * online on the main thread and replaces the list only when an item differs, caching the fetched
 * result. Paging state is shared through searchList.CurrentPage, bLastPage and bAllowLoadMore:
 * GetNextPage moves the page forward and LoadData appends, while RefreshData restarts at page 1.
 * IsBusy keeps GetNextPage and RefreshData from running together; the constructor sets it and
 * InitializeAsync clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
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
    public class FilterItemsViewModel : ViewModelBase
    {
        #region Fields
        private readonly ICatalogDataService _catalogDataService;
        private IAuthenticationService _authenticationService;
        /// <summary>
        /// True once no further page is expected. It is set from the third value of
        /// Helper.CheckIfOnlineHaveUpdates or by an empty result, and cleared by RefreshData or two
        /// seconds after LoadData reaches the last page.
        /// </summary>
        private bool bLastPage;
        /// <summary>
        /// The item whose cart animation was started most recently, kept so that a later add on a
        /// different item can hide this item's icon first.
        /// </summary>
        private Item itemMenuTimerElapsed;
        const int MaximumItemCount = 50;
        const int PageSize = 10;
        const int RefreshDuration = 1;
        private HomeViewModel _homeViewModel;
        private bool _isOpened;
        private bool _bCloseFilterPane;
        private string _title;
        private bool isRefreshing;
        #endregion

        #region Commands
        public ICommand GridItemTappedCommand => new Command<Item>(OnGridItemTappedCommand);
        /// <summary>
        /// Fetches the full details by Sku behind a progress popup and opens the detail page with
        /// them; a null result or an exception shows a failure dialog instead, and the finally
        /// block hides the popup on every path.
        /// </summary>
        private async void OnGridItemTappedCommand(Item item)
        {
            try
            {
                DisplayProgressPopup = true;
                ItemDetails data = await _catalogDataService.Item_GetBySku(item.Sku);
                DisplayProgressPopup = false;
                if (data != null)
                    await _navigationService.NavigateToAsync<ItemDetailViewModel>(data);
                else
                    await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                await _dialogService.ShowDialog(Resources.FaildTryAgain + " : " + e.Message, "", Resources.OK);
            }
            finally
            {
                DisplayProgressPopup = false;
            }
        }

        public ICommand AddToCartCommand => new Command<Item>(OnAddToCartCommand);
        /// <summary>
        /// Only items whose Type_id is "simple" go straight into the cart; any other type opens the
        /// detail page with the item itself and adds nothing.
        /// </summary>
        private async void OnAddToCartCommand(Item itemMenu)
        {
            if (itemMenu.Type_id != "simple")
            {
                await _navigationService.NavigateToAsync<ItemDetailViewModel>(itemMenu);
                return;
            }

            itemMenu.AnimationIcon = "elephant_cart.gif";
            itemMenu.IconOpacity = 1;

            // Keeps one icon on screen at a time: a different item that was animating is hidden at
            // once, while tapping the same item again leaves its icon visible.
            if (itemMenuTimerElapsed != null && itemMenuTimerElapsed.Id != itemMenu.Id)
            {
                itemMenuTimerElapsed.IconOpacity = 0;
            }

            itemMenuTimerElapsed = itemMenu;

            // Each timer hides the icon of the item it was started for.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => Helper.HideAnimationTimerElapsed(itemMenu));

            // A null result is treated as out of stock; on success the global cart count is
            // replaced with items_qty as text, e.g. 3 becomes "3".
            CartTotalRootObject data = await _catalogDataService.SaveCartItem(itemMenu, OperationType.Add);

            if (data != null)
            {
                Global.CartCountFirstLoad = data.items_qty.ToString();
                _dialogService.ShowToast(Resources.ProductAddedToCart);
            }
            else
            {
                await _dialogService.ShowDialog(Resources.OutOfStock, "Error", Resources.OK);
            }
        }

        public ICommand AddToFavouriteCommand => new Command<Item>(async item => await Helper.ToggleFavourite(_catalogDataService, item));



        public ICommand DrawerNavBarTappedCommand => new Command(OnDrawerNavBarTappedCommand);
        /// <summary>
        /// Turns off load-more before popping, so a scroll during navigation does not start a page
        /// load; IsBusy stays true while the pop is awaited.
        /// </summary>
        private async void OnDrawerNavBarTappedCommand()
        {
            IsBusy = true;
            bAllowLoadMore = false;
            await _navigationService.PopToAsync();
            IsBusy = false;
        }
        #endregion

        #region Refresh and LoadMore
        public ICommand RefreshCommand => new Command(async () => await RefreshDataAsync());
        /// <summary>
        /// Keeps the refresh indicator on for RefreshDuration seconds (one) before reloading;
        /// because RefreshData returns at once when IsBusy is set, a refresh during a page load
        /// only shows the indicator.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            IsRefreshing = true;
            await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));

            await RefreshData();

            IsRefreshing = false;
        }

        public ICommand LoadMoreDataCommand => new Command(async () => await LoadMoreData());
        private async Task LoadMoreData()
        {
            await GetNextPage();
        }
        #endregion

        #region Properties

        public ITabHomeSection tabHomeSection { get; private set; }

        public ITabProfileSection TabProfileSection { get; private set; }

        public ITabPromotionSection tabPromotionSection { get; private set; }

        public ITabCartSection tabCartSection { get; private set; }

        public HomeViewModel homeViewModel
        {
            get { return _homeViewModel; }
            set { _homeViewModel = value; }
        }

        /// <summary>
        /// Stores the value and raises IsOpen only while _bCloseFilterPane is true; otherwise a set
        /// is ignored and the getter keeps returning the old value.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpened;
            }
            set
            {
                if (_bCloseFilterPane)
                {
                    _isOpened = value;
                    OnPropertyChanged("IsOpen");
                }
            }
        }

        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        #endregion

        /// <summary>
        /// Set false while navigating away and back to true after each completed load or initial
        /// display; GetNextPage loads only while it is true.
        /// </summary>
        bool bAllowLoadMore = true;
        int itemCount = PageSize;
        /// <summary>
        /// Search request shared by every load; its CurrentPage is the page number that GetNextPage
        /// advances and RefreshData resets to 1.
        /// </summary>
        SearchList searchList = new SearchList();

        public FilterItemsViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService,
            ITabHomeSection _tabHomeSection,
            ITabPromotionSection _tabPromotionSection,
            ITabCartSection _tabCartSection,
            ITabProfileSection _tabProfileSection
            ) : base(connectionService, navigationService, dialogService)
        {
            // Stays busy until InitializeAsync runs, so paging and refresh requests made before
            // the first data arrive are ignored.
            IsBusy = true;

            _authenticationService = authenticationService;
            _catalogDataService = catalogDataService;

            //section
            tabHomeSection = _tabHomeSection;
            // Each of the four tab sections gets its localized name and the names of its normal
            // and selected icons.
            tabHomeSection.Name = AppResources.Resources.TabTextHome;
            tabHomeSection.NormalIcon = "tab_menu_home";
            tabHomeSection.SelectedIcon = "tab_menu_home_selected";

            tabPromotionSection = _tabPromotionSection;
            tabPromotionSection.Name = AppResources.Resources.TabTextPromotion;
            tabPromotionSection.NormalIcon = "tab_menu_lens_promotion";
            tabPromotionSection.SelectedIcon = "tab_menu_lens_promotion_selected";

            tabCartSection = _tabCartSection;
            tabCartSection.Name = AppResources.Resources.TabTextCart;
            tabCartSection.NormalIcon = "tab_menu_cart";
            tabCartSection.SelectedIcon = "tab_menu_cart_selected";

            TabProfileSection = _tabProfileSection;
            TabProfileSection.Name = AppResources.Resources.PROFILE;
            TabProfileSection.NormalIcon = "tab_menu_profile";
            TabProfileSection.SelectedIcon = "tab_menu_profile_selected";

            Global.IsTabDetailsPage = true;
        }

        // Initial data load method
        public override async Task InitializeAsync(object data)
        {
            IsBusy = false;

            // Only a List<Item> argument does anything; any other data sets nothing but IsBusy.
            if (data is List<Item> list)
            {

                Title = Global.SearchCategoryName;

                // A fresh request with empty filter lists and only the global category; that
                // category entry carries the page title in its Brand field.
                this.searchList = new SearchList();
                this.searchList.Brand = new List<Item>();
                this.searchList.Category = new List<Item>();
                this.searchList.Type = new List<Item>();
                this.searchList.Age = new List<Item>();
                this.searchList.Color = new List<Item>();


                searchList.Category.Add(new Item { Id = Global.SearchCategoryId, Brand = Title });
                searchList.CategoryList = CategoryList.Search;

                //set content
                ListViewItems = Helper.SetItemMenuContent(list);

                if (list.Count != 0)
                {
                    //check updates -----------------
                    (bool, bool, bool) result = Helper.CheckIfOnlineHaveUpdates(ListViewItems, list);
                    // Only the third value of the tuple, the last-page flag, is used here.
                    bLastPage = result.Item3;
                    bAllowLoadMore = true;
                }

                //set empty
                if (list.Count == 0)
                {
                    EmptyItemsTitle = Resources.NoDataFound;
                    bLastPage = true;
                }

                //getitem
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (searchList != null)
                            await LoadItemsByCategoryId(searchList);
                    });

                });

            }
        }

        /// <summary>
        /// Re-fetches the current search and compares it with what is shown; the check stops at the
        /// first item that differs, so one changed or new item is enough to replace the whole list.
        /// </summary>
        async Task LoadItemsByCategoryId(SearchList searchList)
        {
            try
            {
                List<Item> list = await _catalogDataService.GetAllItems_SearchItems_Async(searchList);

                if (list != null)
                {
                    bool bIsUpdatesFound = false;
                    //check changes
                    list.ForEach(x =>
                    {
                        if (!bIsUpdatesFound)
                        {
                            // SingleOrDefault throws if ListViewItems holds two items with the
                            // same Id. The exception reaches the catch below, which says the load
                            // failed.
                            Item item = ListViewItems.SingleOrDefault(y => y.Id == x.Id);

                            // Rebuilds the image path, price text and short description the same
                            // way as the displayed items so they can be compared as strings; a
                            // missing small_image attribute leaves only the fixed prefix.
                            string image = "https://shop.example/pub/media/catalog/product/cache/a90544bc52f002dbe888836e62d74d89/" + x.Custom_attributes.Where(z => z.attribute_code == "small_image").Select(c => c.value).SingleOrDefault()?.ToString();

                            // Dollar prices are converted with Helper.CurrentRate, other
                            // currencies show the raw price. The #.00 format keeps two decimals,
                            // e.g. 10 at a rate of 1.5 gives " 15.00 " followed by the dollar
                            // text, and a value under one loses its leading zero, as in ".50".
                            string priceFormatted = String.Format(" {0:#.00} " + Resources.CurrencyDollar, (x.Price * Helper.CurrentRate));
                            if (Helper.CurrentCurrency != "Dollar")
                            {
                                priceFormatted = String.Format(" {0:#.00} " + Resources.Currency, x.Price);
                            }

                            // HTML is reduced to plain text with line breaks turned into spaces,
                            // then cut to 120 characters plus "..", so a 130-character text shows
                            // as 122 characters.
                            String shortDescription = x?.Custom_attributes?.SingleOrDefault(y => y.attribute_code == "short_description")?.value?.ToString();

                            if (!string.IsNullOrEmpty(shortDescription))
                                shortDescription = Helper.HtmlToPlainText(shortDescription).Replace("\r\n", " ");

                            if (shortDescription?.Length > 120)
                                shortDescription = shortDescription?.Substring(0, 120) + "..";


                            // A fetched item with no displayed match by Id counts as an update.
                            if (item != null && item.Name == x.Name && item.Image == image && item.PriceFormatted == priceFormatted && item.ShortDescription == shortDescription)
                            {
                                bIsUpdatesFound = false;
                            }
                            else
                            {
                                bIsUpdatesFound = true;
                            }
                        }

                    });

                    //save cache and display changes
                    if (bIsUpdatesFound)
                    {
                        Helper.ClearObservableCollection(ListViewItems);
                        ListViewItems = Helper.SetItemMenuContent(list);

                        if (list.Count != 0)
                        {
                            //check updates -----------------
                            (bool, bool, bool) result = Helper.CheckIfOnlineHaveUpdates(ListViewItems, list);
                            bLastPage = result.Item3;
                            bAllowLoadMore = true;
                        }

                        //set empty
                        if (list.Count == 0)
                        {
                            EmptyItemsTitle = Resources.NoDataFound;
                            bLastPage = true;
                        }

                    }

                    // The fetched list is cached as JSON without null fields whether or not
                    // anything changed, keyed by the first category Id and kept for one year.
                    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings
                    {
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    });

                    await _catalogDataService.SetIntoCache("CategoryItems_" + searchList?.Category?[0].Id, jsonString, DateTime.Now.AddYears(1));
                }

                else
                {
                    await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
        }

        /// <summary>
        /// Fetches the page in searchList.CurrentPage and appends it to ListViewItems, unless the
        /// last page was already reached.
        /// </summary>
        async Task LoadData(SearchList searchList)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            try
            {
                List<Item> list = null;
                bool bAdded = false;

                if (!bLastPage)
                {
                    list = await _catalogDataService.GetAllItems_SearchItems_Async(searchList);

                    if (list != null && list.Count != 0)
                    {
                        //check updates -----------------
                        (bool, bool, bool) result = Helper.CheckIfOnlineHaveUpdates(ListViewItems, list);
                        // Item1 decides whether the fetched items are appended below, and Item3
                        // whether this was the last page.
                        bAdded = result.Item1;
                        bLastPage = result.Item3;
                    }

                    //set empty
                    if (list != null && list.Count == 0)
                    {
                        EmptyItemsTitle = Resources.NoDataFound;
                        bLastPage = true;
                        return;
                    }
                }

                // At the last page the counter is stepped back so it names the last fetched page,
                // and bLastPage is cleared two seconds later, letting a later scroll try the next
                // page again.
                if (bLastPage) //if last page, dont get nexpage anymore
                {
                    searchList.CurrentPage--;
                    Device.StartTimer(TimeSpan.FromMilliseconds(2000), TimerElapsedResetLastPage);
                }

                //set content  -----------------
                ObservableCollection<Item> items = Helper.SetItemMenuContent(list);
                // A first load takes the new collection as it is; later loads add items one by one
                // to the existing collection only when Item1 allows it.
                if (ListViewItems == null)
                {
                    ListViewItems = items;
                }

                else if (bAdded)
                    items.ToList().ForEach(x => ListViewItems.Add(x));

                bAllowLoadMore = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
                // The page that failed is asked for again by the next load.
                searchList.CurrentPage--;
            }

            stopWatch.Stop();
        }
        /// <summary>
        /// Returning false makes Device.StartTimer run this once; the flag is cleared on the main
        /// thread, where the loads read it.
        /// </summary>
        bool TimerElapsedResetLastPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bLastPage = false;
            });

            return false;
        }

        /// <summary>
        /// The page number is advanced before the check and stepped back when loading is not
        /// allowed, e.g. page 2 becomes 3 and returns to 2 if bLastPage is set; LoadData may step
        /// it back too.
        /// </summary>
        async Task GetNextPage()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            if (searchList != null)
            {
                searchList.CurrentPage++;

                if (bAllowLoadMore && !bLastPage)
                    await LoadData(searchList);
                else
                    searchList.CurrentPage--;
            }


            IsBusy = false;
        }

        /// <summary>
        /// Restarts from page 1: clears the last-page flag and empties the shown collection before
        /// loading, so the reload goes through LoadData's append path, which adds items only if
        /// Item1 allows it.
        /// </summary>
        async Task RefreshData()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            if (searchList != null)
            {
                searchList.CurrentPage = 1;
                bLastPage = false;

                Helper.ClearObservableCollection<Item>(this.ListViewItems);

                await LoadData(searchList);

            }
            IsBusy = false;
        }


    }
}
