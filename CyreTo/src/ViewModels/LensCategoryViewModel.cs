/*
 * Shows one level of a category tree as a list and lets the user drill down. InitializeAsync
 * passes a ParentChildCategoryRootObiect to LoadData, which fills ListViewItems at once and then
 * queues a server refresh of the same parent. That refresh rewrites the cache and rebuilds the
 * list only when something differs. Tapping an entry (MainBoxCommand) either opens another
 * instance of this view model with the child categories or loads the category's products and opens
 * FilterItemsViewModel. Both paths read the cache first, under keys "CategoryParent_{id}" and
 * "CategoryItems_{id}", unless Helper.CancelCachingAfterLanguChanged is set.
 */
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels;
using CyreTo.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyreTo.ViewModels
{
    public class LensCategoryViewModel : ViewModelBase
    {
        readonly ICatalogDataService _catalogDataService;
        IAuthenticationService _authenticationService;

        /// <summary>
        /// Renames and re-icons the four injected tab sections in place, so anything else holding
        /// the same instances sees these values too. When offline, the dialog call is not awaited,
        /// so construction still completes.
        /// </summary>
        public LensCategoryViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IAuthenticationService authenticationService,
            ICatalogDataService catalogDataService,
            IDialogService dialogService, 
            ITabHomeSection _tabHomeSection,
            ITabPromotionSection _tabPromotionSection,
            ITabCartSection _tabCartSection,
            ITabProfileSection _tabProfileSection)
            : base(connectionService, navigationService, dialogService)
        {

            // Stays true until the finally block of LoadData clears it.
            IsBusy = true;

            _authenticationService = authenticationService;
            _catalogDataService = catalogDataService;

            this.tabHomeSection = _tabHomeSection;
            this.tabHomeSection.Name = Resources.TabTextHome;
            this.tabHomeSection.NormalIcon = "tab_menu_home";
            this.tabHomeSection.SelectedIcon = "tab_menu_home_selected";

            this.tabPromotionSection = _tabPromotionSection;
            this.tabPromotionSection.Name = Resources.TabTextPromotion;
            this.tabPromotionSection.NormalIcon = "tab_menu_lens_promotion";
            this.tabPromotionSection.SelectedIcon = "tab_menu_lens_promotion_selected";

            this.tabCartSection = _tabCartSection;
            this.tabCartSection.Name = Resources.TabTextCart;
            this.tabCartSection.NormalIcon = "tab_menu_cart";
            this.tabCartSection.SelectedIcon = "tab_menu_cart_selected";

            this.TabProfileSection = _tabProfileSection;
            this.TabProfileSection.Name = Resources.PROFILE;
            this.TabProfileSection.NormalIcon = "tab_menu_profile";
            this.TabProfileSection.SelectedIcon = "tab_menu_profile_selected";

            CyreTo.Constants.Global.IsTabDetailsPage = true;

            if (!_connectionService.IsConnected)
            {
                _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
            }              
        }

        public ITabHomeSection tabHomeSection { get; private set; }
        public ITabProfileSection TabProfileSection { get; private set; }
        public ITabPromotionSection tabPromotionSection { get; private set; }
        public ITabCartSection tabCartSection { get; private set; }


        /// <summary>
        /// Data of any other type is ignored, so the list is never filled from it.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data is ParentChildCategoryRootObiect parentChildCategoryRootObiect)
            {
                await LoadData(parentChildCategoryRootObiect);
            }
        }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand MainBoxCommand => new Command<Item>(MainBox);

        /// <summary>
        /// Runs as async void, so every failure has to be caught here; an exception that escaped
        /// would not reach the command's caller.
        /// </summary>
        async void MainBox(Item _item)
        {
            try
            {
                if (!_connectionService.IsConnected)
                {                  
                    await _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
                    return;
                }

                // A tap that arrives while a previous tap is still loading returns at once.
                if (DisplayProgressPopup)
                    return;
            
                DisplayProgressPopup = true;

                // HasChild was set from a non-empty children string when the list was built, so a
                // parent opens its sub-level and a leaf opens its product list.
                if (_item.HasChild)
                {
                    ParentChildCategoryRootObiect ListChildrens = await LoadCategoryList(_item);
                    // A null result means LoadCategoryList already showed an error dialog, so no
                    // navigation is made.
                    if (ListChildrens != null)
                        await _navigationService.NavigateToAsync<LensCategoryViewModel>(ListChildrens);
                }
                else
                {
                    // The home pane is closed before the product list is opened.
                    Global.homeViewModel.IsOpen = false;
                    List<Item> ListViewCatItems = await LoadCategoryItems(_item);
                    await _navigationService.NavigateToAsync<FilterItemsViewModel>(ListViewCatItems);
                }
            }
            catch (Exception ex)
            {
                await _dialogService.ShowDialog(ex.Message, "", Resources.OK);
            }
            finally
            {
                DisplayProgressPopup = false;
            }
        }

        /// <summary>
        /// Builds the visible list straight from the object it was given, then schedules the
        /// refresh. Any exception while building is only written to the console. The finally block
        /// clears the busy flags before the queued refresh has run.
        /// </summary>
        private async Task LoadData(ParentChildCategoryRootObiect parentChildCategoryRootObiect)
        {
            try
            {
                if (parentChildCategoryRootObiect != null)
                {
                    ListViewItems = new ObservableCollection<Item>();

                    // Entries are sorted ascending by position, so positions 3, 1, 2 display as 1,
                    // 2, 3. Entries with id 1 are always left out. The same filter and order are
                    // used in the refresh.
                    parentChildCategoryRootObiect?.items?.OrderBy(s => s.position).ForEach(x => {

                        if (x.id != 1)
                        {
                            // SingleOrDefault throws when more than one attribute is coded
                            // "image". When none is, the value is null and the concatenation below
                            // yields only the base path.
                            var image = x.custom_attributes.SingleOrDefault(c => c.attribute_code == "image");

                            ListViewItems.Add(new Item
                            {
                                Id = x.id,
                                Image = "https://www.cysavo.com/pub/media/catalog/category/" + image?.value,
                                Name = x.name,
                                HasChild = !string.IsNullOrEmpty(x.children)
                            });
                        }

                    });
                }

                // The refresh is queued and then marshalled back to the main thread because it
                // changes the bound ListViewItems. As a result the page first shows the passed-in
                // data, and the refresh replaces it later only if needed.
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (parentChildCategoryRootObiect != null)
                        {
                            await this.LoadCategoryListByParentId(parentChildCategoryRootObiect.ItemId);

                        }
                    });
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
                DisplayProgressPopup = false;
            }
        }

        /// <summary>
        /// Fetches the children of parentId again, stores them in the same cache key that
        /// LoadCategoryList reads, and compares them with the list on screen.
        /// </summary>
        async Task LoadCategoryListByParentId(int parentId)
        {

            try
            {
                // The service takes a list of parent ids; only this one is requested.
                var _itemChilds = new List<int>() { parentId };

                ParentChildCategoryRootObiect parentChildCategoryRootObiect = await _catalogDataService.GetParentChildCategoryList_Async(_itemChilds);

                if (parentChildCategoryRootObiect != null)
                {
                    // The parent id goes into the cached copy too, so the next visit refreshes
                    // this category again.
                    parentChildCategoryRootObiect.ItemId = parentId;

                    // NullValueHandling.Ignore leaves null properties out of the cached JSON.
                    string js = JsonConvert.SerializeObject(parentChildCategoryRootObiect, Formatting.None,
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });

                    // The entry expires one year from now. For parentId 12 the key is
                    // "CategoryParent_12".
                    await _catalogDataService.SetIntoCache("CategoryParent" + "_" + parentId.ToString(), js, DateTime.Now.AddYears(1));

                    // A different number of entries is a change too, so a removed category goes.
                    var bIsUpdatesFound = ListViewItems?.Count != parentChildCategoryRootObiect.items?.Count(x => x.id != 1);

                    // Runs only while no change is known. For example, with 4 items shown and 4
                    // non-1 items fetched, each fetched entry is matched by Id against the shown
                    // list. The first one that is missing or differs in image, name or HasChild
                    // sets the flag, and the check is skipped for all the rest.
                    parentChildCategoryRootObiect?.items?.OrderBy(s => s.position).ForEach(x => {

                        if (x.id != 1 && !bIsUpdatesFound)
                        {
                            var image = x.custom_attributes.SingleOrDefault(c => c.attribute_code == "image");
                            var newimage = "https://www.cysavo.com/pub/media/catalog/category/" + image?.value;

                            // SingleOrDefault throws if two shown items share an Id; the catch
                            // below then shows the message.
                            var existitem = ListViewItems.SingleOrDefault(y => y.Id == x.id);

                            if (existitem != null && existitem.Id == x.id && existitem.Image == newimage && existitem.Name == x.name && existitem.HasChild == !string.IsNullOrEmpty(x.children))
                                bIsUpdatesFound = false;
                            else
                                bIsUpdatesFound = true;
                        }

                    });

                    // The existing collection instance is kept and refilled rather than replaced;
                    // a new one is created only when none exists.
                    if (bIsUpdatesFound)
                    {
                        ListViewItems = ListViewItems ?? new ObservableCollection<Item>();
                        Helper.ClearObservableCollection(ListViewItems);

                        parentChildCategoryRootObiect?.items?.OrderBy(s => s.position).ForEach(x => {

                            if (x.id != 1)
                            {
                                var image = x.custom_attributes.SingleOrDefault(c => c.attribute_code == "image");

                                ListViewItems.Add(new Item
                                {
                                    Id = x.id,
                                    Image = "https://www.cysavo.com/pub/media/catalog/category/" + image?.value,
                                    Name = x.name,
                                    HasChild = !string.IsNullOrEmpty(x.children)
                                });
                            }

                        });
                    }
                }
                else
                {
                    // On a null reply the list on screen is left unchanged.
                    await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                await _dialogService.ShowDialog(ex.Message, "", Resources.OK);
            }
        }

        /// <summary>
        /// Returns the cached children when caching is allowed. Otherwise it fetches them from the
        /// server while the progress popup of the global home view model is shown, caches the
        /// reply, and returns it.
        /// </summary>
        async Task<ParentChildCategoryRootObiect> LoadCategoryList(Item _item)
        {
            try
            {
                object cache = await _catalogDataService.GetFromCache("CategoryParent" + "_" + _item.Id.ToString());

                // The cast throws if the cached object is not a string; the catch below reports
                // that.
                if (!Helper.CancelCachingAfterLanguChanged && cache != null)
                    return JsonConvert.DeserializeObject<ParentChildCategoryRootObiect>((string)cache);

                IsBusy = true;
                // Cleared before each server load; the only other writer is
                // TimerElapsedResetLastPage.
                bLastPage = false;
                CyreTo.Constants.Global.homeViewModel.DisplayProgressPopup = true;

                var _itemChilds = new List<int>() { _item.Id };

                ParentChildCategoryRootObiect parentChildCategoryRootObiect = await _catalogDataService.GetParentChildCategoryList_Async(_itemChilds);

                if (parentChildCategoryRootObiect != null)
                {
                    parentChildCategoryRootObiect.ItemId = _item.Id;

                    string js = JsonConvert.SerializeObject(parentChildCategoryRootObiect, Formatting.None,
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });

                    await _catalogDataService.SetIntoCache("CategoryParent" + "_" + _item.Id.ToString(), js, DateTime.Now.AddYears(1));

                    return parentChildCategoryRootObiect;
                }

                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                await _dialogService.ShowDialog(ex.Message, "", Resources.OK);
            }
            finally
            {
                // Also runs after a cache hit, so both flags end up false even though they were
                // never set on that path.
                IsBusy = false;
                CyreTo.Constants.Global.homeViewModel.DisplayProgressPopup = false;
            }
            // Reached after a failed call or a null reply; the caller then stays on its screen.
            return null;
        }
      
        /// <summary>
        /// Returns the product list of a leaf category, first from the cache and otherwise through
        /// a search request that is filtered only by this category.
        /// </summary>
        async Task<List<Item>> LoadCategoryItems(Item _item)
        {
            try
            {
                
                // Set before the cache check, so the search id and name reflect the tapped
                // category even when the cached list is returned.
                Global.SearchCategoryId = _item.Id;
                Global.SearchCategoryName = _item.Name;

                object cache = await _catalogDataService.GetFromCache("CategoryItems" + "_" + _item.Id.ToString());

                if (!Helper.CancelCachingAfterLanguChanged && cache != null)
                    return JsonConvert.DeserializeObject<List<Item>>((string)cache);


                // load Items From Server
                SearchList _searchList = new SearchList();

                // All five filter lists are created empty, and only the category filter gets an
                // entry.
                _searchList.Brand = new List<Item>();
                _searchList.Category = new List<Item>();
                _searchList.Type = new List<Item>();
                _searchList.Age = new List<Item>();
                _searchList.Color = new List<Item>();

                // The category's name is carried in the Brand property of the filter item.
                _searchList.Category.Add(new Item() { Id = _item.Id, Brand = _item.Name });

                _searchList.CategoryList = CategoryList.Search;

                IsBusy = true;
                CyreTo.Constants.Global.homeViewModel.DisplayProgressPopup = true;

                List<Item> ListViewCatItems = await _catalogDataService.GetAllItems_SearchItems_Async(_searchList);
             

                if (ListViewCatItems != null)
                {
                    string js = JsonConvert.SerializeObject(ListViewCatItems, Formatting.None,
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });

                    // For category 12 the key is "CategoryItems_12".
                    await _catalogDataService.SetIntoCache("CategoryItems" + "_" + _item.Id.ToString(), js, DateTime.Now.AddYears(1));

                    return ListViewCatItems;
                }
                    

                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                await _dialogService.ShowDialog(ex.Message, "", Resources.OK);
            }
            finally
            {
                IsBusy = false;
                CyreTo.Constants.Global.homeViewModel.DisplayProgressPopup = false;
            }
            // Reached after a null reply or a caught exception, once the dialog has been shown.
            return null;
        }

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Resets bLastPage on the main thread. The false return means that, when used as a
        /// Device.StartTimer callback, it runs only once.
        /// </summary>
        bool TimerElapsedResetLastPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bLastPage = false;
                return;
            });

            return false;
        }

        bool bAllowLoadMore = true;

        SearchList searchList = new SearchList();

        bool bLastPage = false;

        Item itemMenuTimerElapsed;
        bool isSelected;
        HomeViewModel _homeViewModel;

        /// <summary>
        /// Plain property: assigning it raises no change notification.
        /// </summary>
        public HomeViewModel homeViewModel
        {
            get
            {
                return _homeViewModel;
            }
            set
            {
                _homeViewModel = value;
            }
        }

        private bool _isOpened;      
        private bool _bCloseFilterPane;

        /// <summary>
        /// A write takes effect only while _bCloseFilterPane is true; otherwise the new value is
        /// dropped without a notification.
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
    }
}
