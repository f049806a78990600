/*
 * Fills and drives the home tab: LoadDataHomeBanner reads the wish list, then the whole
 * parent-child category list, and splits it by ParentId into the banner carousel (ImageCollection)
 * and the top-category tiles (ListViewItems), then lets homeViewModel run its app-version check. A
 * tapped banner opens the product detail page by SKU. A tapped tile either fetches that category's
 * children and opens LensCategoryViewModel, or runs a category search and opens
 * FilterItemsViewModel. MainBox uses Global.homeViewModel.DisplayProgressPopup both as its spinner
 * and as its busy flag, so taps made while a request runs are ignored.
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
    /// The home tab: the banner carousel and the top categories, both read from the category tree
    /// that LoadDataHomeBanner keeps in Global.ParentChildCategoryList.
    /// </summary>
    public class TabHomeSection : TabSection, ITabHomeSection
    {
        #region Fields
        private readonly ICatalogDataService _catalogDataService;
        private readonly IDialogService _dialogService;
        private readonly IConnectionService _connectionService;
        private readonly INavigationService _navigationService;
        private ObservableCollection<RotatorModel> imageCollection;
        private int currentIndex;
        private ObservableCollection<Item> listViewItems;
        #endregion

        /// <summary>
        /// The optional cache goes to BaseService together with the connection service.
        /// </summary>
        public TabHomeSection(IConnectionService connectionService,
            INavigationService navigationService, IDialogService dialogService,
            ICatalogDataService catalogDataService,
            IBlobCache cache = null)
            : base(connectionService, cache)
        {
            _catalogDataService = catalogDataService;
            _dialogService = dialogService;
            _navigationService = navigationService;
            // Kept here as well because MainBox checks IsConnected before it shows the popup or
            // sends a request.
            _connectionService = connectionService;
        }

        #region Commands
        /// <summary>
        /// A banner's name is the SKU of the product it advertises.
        /// </summary>
        public ICommand ImageRotatorClickCommand => new Command<string>(OnImageRotatorClickCommand);
        private async void OnImageRotatorClickCommand(string sku)
        {
            // A null or empty SKU does nothing; otherwise the detail page gets an Item that
            // carries only the Sku.
            if (!string.IsNullOrEmpty(sku))
                await _navigationService.NavigateToAsync<ItemDetailViewModel>(new Item { Sku = sku });
        }

        /// <summary>
        /// As LensCategoryViewModel.MainBox: a category with children opens its sub-categories, a
        /// leaf category opens its product list.
        /// </summary>
        public ICommand MainBoxCommand => new Command<Item>(MainBox);
        private async void MainBox(Item _item)
        {
            // Offline taps stop here, before the busy flag is set, so no spinner is left showing.
            if (!_connectionService.IsConnected)
            {
                await _dialogService.ShowDialog(Resources.CheckInternetConnection, "Error", Resources.OK);
                return;
            }

            // The popup flag is also the busy flag: a second tap while a request is still running
            // returns at once.
            if (Global.homeViewModel.DisplayProgressPopup)
                return;

            try
            {
                Global.homeViewModel.DisplayProgressPopup = true;
                if (_item.HasChild)
                {
                    // Only this category's id is sent, so the result holds its direct children;
                    // ItemId tells the sub-category page which parent was opened.
                    ParentChildCategoryRootObiect childrens = await _catalogDataService.GetParentChildCategoryList_Async(new List<int> { _item.Id });
                    childrens.ItemId = _item.Id;
                    await _navigationService.NavigateToAsync<LensCategoryViewModel>(childrens);
                }
                else
                {
                    // The browsed category is recorded globally before the search request, so
                    // these values are already set even when the request fails.
                    Global.SearchCategoryId = _item.Id;
                    Global.SearchCategoryName = _item.Name;
                    // The search filters on this one category alone; the category's name travels
                    // in the Item's Brand field, and every other filter list is empty.
                    List<Item> items = await _catalogDataService.GetAllItems_SearchItems_Async(new SearchList
                    {
                        Brand = new List<Item>(),
                        Category = new List<Item> { new Item { Id = _item.Id, Brand = _item.Name } },
                        Type = new List<Item>(),
                        Age = new List<Item>(),
                        Color = new List<Item>(),
                        CategoryList = CategoryList.Search
                    });
                    await _navigationService.NavigateToAsync<FilterItemsViewModel>(items);
                }
            }
            catch (Exception ex)
            {
                // A failed request gives a null result, which lands here as well.
                Console.WriteLine(ex);
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
            finally
            {
                // Runs on success, on failure and after navigation, so the next tap is not
                // blocked.
                Global.homeViewModel.DisplayProgressPopup = false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The wish list is fetched first, then the category tree; any exception stops the method
        /// and leaves the earlier collections and the version check untouched.
        /// </summary>
        public async Task LoadDataHomeBanner()
        {
            try
            {
                // The wish list is read first, so product lists mark the saved favourites.
                await _catalogDataService.GetAllItems_WishList_Async();

                List<ParentChildCategory> list = await _catalogDataService.LoadParentChildCategoryList_Async();

                // Convert.ToInt32 on the CategoryList value gives the ParentId that banner rows
                // carry. A row whose ParentId matches becomes a RotatorModel built from its image,
                // its id as text and its name.
                ImageCollection = new ObservableCollection<RotatorModel>(list
                    .Where(x => x.ParentId == Convert.ToInt32(CategoryList.HomeSliderBanner))
                    .Select(x => new RotatorModel(x.Image, x.Id.ToString(), x.Name)));

                // Tiles are the rows under MainCategory. HasChild is copied so that MainBox can
                // choose between the sub-category page and the product list; rows under any other
                // parent are left out of both collections.
                ListViewItems = new ObservableCollection<Item>(list
                    .Where(x => x.ParentId == Convert.ToInt32(CategoryList.MainCategory))
                    .Select(x => new Item { Id = x.Id, Image = x.Image, Name = x.Name, HasChild = x.HasChild }));

                // The version rows have just been read, so the check can run now.
                Global.homeViewModel?.CheckForNewAppVersion();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Any failure in the wish list, the category list or the version check lands here
                // and shows one retry message.
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);
            }
        }

        /// <summary>
        /// The home tab on a details page's tab bar goes back to the home page.
        /// </summary>
        protected override async void OnIsSelectedChanged()
        {
            // The base call updates Icon before navigation begins.
            base.OnIsSelectedChanged();

            // Only an instance that is not the home page's own section redirects: one shown on a
            // details page's tab bar.
            if (IsSelected && Global.IsTabDetailsPage && Global.homeViewModel?.tabHomeSection != this)
            {
                // The home tab is selected before the pop, so the root page appears with Home
                // already chosen.
                Helper.SelectHomeTabByIndex(MainTab.Home);
                await _navigationService.PopToRootAsync();
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<RotatorModel> ImageCollection
        {
            get => imageCollection;
            set
            {
                imageCollection = value;
                // The whole collection is replaced and announced, so the carousel rebinds even
                // when the new list has the same length.
                OnPropertyChanged(nameof(ImageCollection));
            }
        }

        public int CurrentIndex
        {
            get => currentIndex;
            set
            {
                currentIndex = value;
                OnPropertyChanged(nameof(CurrentIndex));
            }
        }

        public ObservableCollection<Item> ListViewItems
        {
            get => listViewItems;
            set
            {
                listViewItems = value;
                OnPropertyChanged(nameof(ListViewItems));
            }
        }
        #endregion
    }
}
