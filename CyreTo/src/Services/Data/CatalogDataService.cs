/*
 * Wraps the app's remote store REST calls and its local persistence: catalog and category loading,
 * product search and details, guest and signed-in carts, wish list, checkout, payment pages and
 * order history. Nearly every method builds a URL from ApiConstants with UriBuilder and picks a
 * credential: Global.AdminToken after AuthenticateAdmin, the user token from Global.UserProfile,
 * the guest quote id, or none. It then calls IGenericRepository and parses the reply with
 * Newtonsoft.Json. Results are kept in the Akavache Cache inherited from BaseService, in static
 * lists on ApiConstants and in Global, while settings go into Xamarin.Forms
 * Application.Properties. Cart calls refresh Global.GuestQuoteID or the user's QuoteID themselves,
 * but the guest checkout and payment-method helpers read Global.GuestQuoteID as it stands, so a
 * guest quote must be loaded before them. Most methods turn failures into null or false, though
 * several let exceptions through.
 */
using Akavache;
using CyreTo.Constants;
using CyreTo.Contracts.Repository;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.Models;
using CyreTo.MagentoModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyreTo.Services.Data
{
    public class CatalogDataService : BaseService, ICatalogDataService
    {
        /// <summary>
        /// Carries out all network requests in this class; each call gets a full URL string plus a
        /// token argument, which is the admin token, a user token, a guest quote id or an empty
        /// string depending on the method.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies AuthenticateAdmin, awaited before requests that send Global.AdminToken, and
        /// IsUserAuthenticated, which chooses between the signed-in and guest cart paths.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// The optional cache goes to BaseService together with the connection service; the Cache
        /// property and the generic GetFromCache used throughout are inherited from there.
        /// </summary>
        public CatalogDataService(IGenericRepository genericRepository, IAuthenticationService authenticationService, IConnectionService connectionService, IBlobCache cache = null) : base(connectionService, cache)
        {
            _genericRepository = genericRepository;
            _authenticationService = authenticationService;
        }
        /// <summary>
        /// Overwrites any existing entry for the key, then awaits SavePropertiesAsync so the write
        /// is flushed before the caller continues.
        /// </summary>
        public async Task SetAppProperty(string Key, string Value)
        {
            //Saviing in Xamarin persistence storeage
            Application.Current.Properties[Key] = Value;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Returns null when the key is absent or its stored value is null; any other stored object
        /// comes back through ToString. No await happens, so the task completes synchronously.
        /// </summary>
        public async Task<string> GetAppProperty(string key)
        {
            string sData = null;

            if (Application.Current.Properties.ContainsKey(key))
            {
                sData = Application.Current.Properties[key]?.ToString();
            }

            return sData;
        }
        /// <summary>
        /// Thin wrapper over the Akavache InsertObject call; once Expiration passes, the entry is
        /// no longer served from the cache.
        /// </summary>
        public async Task SetIntoCache(string CacheName, object Value, DateTimeOffset Expiration)
        {
            await Cache.InsertObject(CacheName, Value, Expiration);
        }

        /// <summary>
        /// Reads the entry through the base class typed as plain object, so callers must cast to
        /// whatever type they stored under that name.
        /// </summary>
        public async Task<object> GetFromCache(string CacheName)
        {
            return await base.GetFromCache<object>(CacheName);
        }
        /// <summary>
        /// Cache-first load. A non-null cached list is returned and mirrored into
        /// ApiConstants.itemListWhatsNew. Otherwise the admin is authenticated, the list is
        /// fetched, cached for 1000 seconds and mirrored the same way. Nothing is caught here, so
        /// network or parse failures reach the caller.
        /// </summary>
        public async Task<IEnumerable<Item>> GetAllItems_WhatsNew_Async()
        {
            var cachedValue = await Task.Run(() => GetFromCache<List<Item>>(CacheNameConstants.AllItems_WhatsNew));
            if (cachedValue != null)
            {
                // The static list mirrors whichever copy is returned, so code reading
                // ApiConstants.itemListWhatsNew sees cached and fresh data alike.
                ApiConstants.itemListWhatsNew = cachedValue;
                return cachedValue;
            }

            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            // The literal "20" is appended straight onto the endpoint path string.
            builder.Path = ApiConstants.AllItems_WhatsNew_Endpoint + "20";
            // Awaited first because the request on the next line sends Global.AdminToken.
            await _authenticationService.AuthenticateAdmin();
            var RootObjectItemList = await _genericRepository.GetAsync<RootObjectItemList>(builder.ToString(), Global.AdminToken);
            // Only the items array is cached, so a later cache hit returns the same list shape as
            // a fresh fetch; 1000 seconds is roughly 16.7 minutes.
            await Cache.InsertObject(CacheNameConstants.AllItems_WhatsNew, RootObjectItemList.items, DateTimeOffset.Now.AddSeconds(1000));
            ApiConstants.itemListWhatsNew = RootObjectItemList.items;
            return RootObjectItemList.items;
        }

        /// <summary>
        /// Same cache-first flow as the What's New loader, with "10" appended and its own cache key
        /// and static list. Every failure inside the try is swallowed and becomes a null return, so
        /// callers must handle null.
        /// </summary>
        public async Task<IEnumerable<Item>> GetAllItems_CommingSoon_Async()
        {
            try
            {
                var cachedValue = await GetFromCache<List<Item>>(CacheNameConstants.AllItems_CommingSoon);
                if (cachedValue != null)
                {
                    ApiConstants.itemListCommingSoon = cachedValue;
                    return cachedValue;
                }

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.AllItems_CommingSoon_Endpoint + "10";
                await _authenticationService.AuthenticateAdmin();
                var RootObjectItemList = await Task.Run(() => _genericRepository.GetAsync<RootObjectItemList>(builder.ToString(), Global.AdminToken));
                await Cache.InsertObject(CacheNameConstants.AllItems_CommingSoon, RootObjectItemList.items, DateTimeOffset.Now.AddSeconds(1000));
                ApiConstants.itemListCommingSoon = RootObjectItemList.items;
                return RootObjectItemList.items;
            }
            catch (Exception)
            {
            }
            // Reached only when an exception was swallowed; both successful paths return earlier.
            return null;
        }

        /// <summary>
        /// Builds the category search path that asks for categories whose parent_id is in the given
        /// ids and whose is_active equals 1. The language segment follows Helper.IsRtl: a base
        /// containing rest/V1/ becomes rest/ar/V1/ when RTL, and the reverse replacement restores
        /// it otherwise, so the prefix matches the current setting whichever way it was set before.
        /// </summary>
        private string ChildCategoriesUrlBuilder(List<int> arCatIds)
        {
            string Path = ApiConstants.AllItems_CategoryBase_Endpoint;

            if (Helper.IsRtl)
            {
                Path = Path.Replace("rest/V1/", "rest/ar/V1/");
            }
            else
            {
                Path = Path.Replace("rest/ar/V1/", "rest/V1/");
            }
            // Ids are joined with a trailing comma; for [3, 7] the value becomes "3,7,".
            string Ids = "";
            arCatIds.ToList().ForEach(x =>
            {
                Ids = Ids + x.ToString() + ",";
            });

            //Update Path String
            Path = Path + "?searchCriteria[filterGroups][0][filters][0][field]=parent_id& searchCriteria[filterGroups][0][filters][0][value]=" + Ids +
           "& searchCriteria[filterGroups][0][filters][0][conditionType]=in&" +
           "searchCriteria[filterGroups][1][filters][0][field]=is_active&" +
           "searchCriteria[filterGroups][1][filters][0][value]=" + 1 + "&" +
           "searchCriteria[filterGroups][1][filters][0][conditionType]=eq";

            return Path;
        }
        /// <summary>
        /// Authenticates the admin, fetches the category list as raw text and deserializes it. Null
        /// comes back when the response is null, when the JSON does not parse, or when any earlier
        /// step throws.
        /// </summary>
        public async Task<ParentChildCategoryRootObiect> GetParentChildCategoryList_Async(List<int> arCatIds)
        {
            ParentChildCategoryRootObiect jsonParenetChild = null;

            try
            {

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ChildCategoriesUrlBuilder(arCatIds);
                await _authenticationService.AuthenticateAdmin();

                // Fetching raw text lets the parse below run inside its own try, so a bad body
                // gives null rather than an exception.
                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), Global.AdminToken);
                if (result != null)
                {
                    try
                    {
                        jsonParenetChild = JsonConvert.DeserializeObject<ParentChildCategoryRootObiect>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return jsonParenetChild;
                    }
                }
            }
            catch (Exception e1)
            {
                //handle exception
                return jsonParenetChild;
            }
            return jsonParenetChild;
        }

        /// <summary>
        /// Memoized on Global.ParentChildCategoryList: the stored list is reused until
        /// Helper.ChangeLanguageFlag is set, which forces a reload through the RTL-aware URL. The
        /// request covers the HomeSliderBanner, AppVersion, Brands and MainCategory entries of
        /// CategoryList as parent ids.
        /// </summary>
        public async Task<List<ParentChildCategory>> LoadParentChildCategoryList_Async()
        {
            if (Global.ParentChildCategoryList != null && Helper.ChangeLanguageFlag == false)
                return Global.ParentChildCategoryList;

            List<int> arCatIds = new List<int>()
            {
                Convert.ToInt32(CategoryList.HomeSliderBanner),
                Convert.ToInt32(CategoryList.AppVersion),
                Convert.ToInt32(CategoryList.Brands),
                Convert.ToInt32(CategoryList.MainCategory)
            };
            var result = await GetParentChildCategoryList_Async(arCatIds);
            // A failed fetch returns a fresh empty list without touching
            // Global.ParentChildCategoryList or the language flag, so the next call tries the
            // network again.
            if (result == null)
                return new List<ParentChildCategory>();

            Global.ParentChildCategoryList = new List<ParentChildCategory>();
            // Entries are added in ascending position order, so consumers receive the list already
            // sorted.
            result?.items?.OrderBy(s => s.position).ForEach(x =>
            {
                // SingleOrDefault throws if an item carries more than one image attribute. With
                // none, customAttributes is null and Image becomes just the CategoryImageUrl
                // prefix.
                CustomAttributeChild customAttributes = x.custom_attributes.SingleOrDefault(c => c.attribute_code == "image");

                // HasChild is true whenever the children string is non-empty; its contents are not
                // parsed here.
                Global.ParentChildCategoryList.Add(new ParentChildCategory()
                {
                    Id = x.id,
                    Image = ApiConstants.CategoryImageUrl + customAttributes?.value,
                    Name = x.name,
                    ParentId = x.parent_id,
                    Position = x.position,
                    HasChild = !string.IsNullOrEmpty(x.children)
                });
            });
            // The flag is cleared only after a successful rebuild, so the rebuilt list stays in
            // use until the next language change.
            Helper.ChangeLanguageFlag = false;
            return Global.ParentChildCategoryList;
        }

        /// <summary>
        /// Builds a paged product search from SearchList: an optional category filter group, an
        /// optional name-contains filter group, then fixed paging and sorting. It fetches with the
        /// admin token, and items of the final page are flagged IsLastPage so the caller can tell
        /// when to stop paging.
        /// </summary>
        public async Task<List<Item>> GetAllItems_SearchItems_Async(SearchList searchList)
        {
            int iFilterGroup = 0;
            string UrlPath = new ApiConstants().AllItems_ProductsBase_Endpoint;
            string ids = string.Empty;

            // Only Category ids feed the category filter value, joined with a trailing comma;
            // categories 4 and 9 give "4,9,".
            searchList.Category.ForEach(x =>
            {
                ids = ids + x.Id.ToString() + ",";
            });

            // Page 0 is treated as page 1, and the adjusted value is written back onto the
            // caller's SearchList object.
            searchList.CurrentPage = searchList.CurrentPage == 0 ? 1 : searchList.CurrentPage;

            // Brand, Type and Age only decide whether the category group is added; their contents
            // never reach the URL, and the group's value is the Category id string built above.
            if (searchList.Brand.Count() > 0 || searchList.Category.Count() > 0 || searchList.Type.Count() > 0 || searchList.Age.Count() > 0)
            {
                // The counter is incremented before use, so groups are numbered from 1. With both
                // filters present the category group is 1 and the name group 2; with only search
                // text the name group is 1.
                iFilterGroup += 1;
                UrlPath = UrlPath + "&searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][field]=category_id&" +
                " searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][value]=" + ids + "&" +
                " searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][conditionType]=in";
            }

            if (!string.IsNullOrEmpty(searchList.SearchText))
            {
                iFilterGroup += 1;
                // The text is wrapped in % on both sides with a like condition, so a search for
                // "car" matches any name containing those letters.
                UrlPath = UrlPath + "&searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][field]=name&" +
                "searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][value]=%" + searchList.SearchText + "%&" +
                "searchCriteria[filterGroups][" + iFilterGroup.ToString() + "][filters][0][conditionType]=like";
            }

            // Fixed page size of 10, newest first by created_at, with the page number taken from
            // the adjusted CurrentPage.
            string UrlPath_Default = "&searchCriteria[pageSize]=10&" +
            "searchCriteria[currentPage]=" + searchList.CurrentPage.ToString() + "&" +
            "searchCriteria[sortOrders][2][field]=created_at&" +
            "searchCriteria[sortOrders][2][direction]=DESC";



            string UrlPathMain = UrlPath + UrlPath_Default;

            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = UrlPathMain;
            await _authenticationService.AuthenticateAdmin();

            RootObjectItemList rootObjectItemList = new RootObjectItemList();
            rootObjectItemList.items = new List<Item>();
            // The response replaces the pre-built empty object, so a null items array is
            // normalised on the following lines instead.
            rootObjectItemList = await _genericRepository.GetAsync<RootObjectItemList>(builder.ToString(), Global.AdminToken);

            if (rootObjectItemList.items == null)
                rootObjectItemList.items = new List<Item>();

            if (rootObjectItemList.search_criteria != null)
            {
                var iTotalCount = rootObjectItemList.total_count;
                // Last-page test. With page_size 10, current_page 3 and total_count 25, 30 >= 25
                // flags every returned item; on page 2, 20 < 25 leaves them unflagged. Without
                // search_criteria nothing is flagged.
                if ((rootObjectItemList.search_criteria.page_size * rootObjectItemList.search_criteria.current_page) >= iTotalCount)
                {
                    //last page
                    rootObjectItemList.items.ForEach(x =>
                    {
                        x.IsLastPage = true;
                    });
                }
            }

            return rootObjectItemList.items;
        }

        /// <summary>
        /// Appends one category_id filter per id, all written at filter group 0 and filter 0, then
        /// adds an ascending id sort, page size 10 and the requested page. For ids {5} and page 2,
        /// the query ends with value=5 followed by the sort, pageSize=10 and currentPage=2.
        /// </summary>
        private string CategoriesUrlBuilder(int[] arCatIds, int iPage)
        {
            string Path = new ApiConstants().AllItems_ProductsBase_Endpoint;

            foreach (var CatId in arCatIds)
            {
                Path = Path + "&searchCriteria[filter_groups][0][filters][0][field]=category_id&" +
                "searchCriteria[filter_groups][0][filters][0][value]=" + CatId.ToString();
            }

            string Path_Default = "&searchCriteria[sortOrders][0][field]=id&searchCriteria[sortOrders][0][direction]=ASC&" +
            "searchCriteria[pageSize]=10&" +
            "searchCriteria[currentPage]=" + iPage.ToString();

            Path = Path + Path_Default;
            return Path;
        }

        /// <summary>
        /// Routes a fetched page to the cache key and static list for its category, with a
        /// 100-second lifetime: OurChoice to the OurChoice key, Trend to the Boys key, Girls to
        /// Girls and Liquids to Babies. Any other id is ignored and nothing is cached.
        /// </summary>
        private async Task InsertCategoryInCache(RootObjectItemList rootObjectItemList, int CatId)
        {
            if (CatId == Convert.ToInt32(CategoryList.OurChoice))
            {
                await Cache.InsertObject(CacheNameConstants.AllItems_OurChoice, rootObjectItemList.items, DateTimeOffset.Now.AddSeconds(100));
                ApiConstants.itemListOurChoice = rootObjectItemList.items;
            }
            else if (CatId == Convert.ToInt32(CategoryList.Trend))
            {
                await Cache.InsertObject(CacheNameConstants.AllItems_Boys, rootObjectItemList.items, DateTimeOffset.Now.AddSeconds(100));
                ApiConstants.itemListBoys = rootObjectItemList.items;
            }
            else if (CatId == Convert.ToInt32(CategoryList.Girls))
            {
                await Cache.InsertObject(CacheNameConstants.AllItems_Girls, rootObjectItemList.items, DateTimeOffset.Now.AddSeconds(100));
                ApiConstants.itemListGirls = rootObjectItemList.items;
            }
            else if (CatId == Convert.ToInt32(CategoryList.Liquids))
            {
                await Cache.InsertObject(CacheNameConstants.AllItems_Babies, rootObjectItemList.items, DateTimeOffset.Now.AddSeconds(100));
                ApiConstants.itemListBabies = rootObjectItemList.items;
            }
        }

        /// <summary>
        /// Reads with the same category-to-key mapping as InsertCategoryInCache and mirrors a hit
        /// into the matching static list. A cache miss and an unmapped id both return null.
        /// </summary>
        public async Task<IEnumerable<Item>> GetCategoryFromCache(int Id)
        {
            var CacheName = string.Empty;
            List<Item> cachedValue = null;
            if (Id == Convert.ToInt32(CategoryList.OurChoice))
            {
                cachedValue = await GetFromCache<List<Item>>(CacheNameConstants.AllItems_OurChoice);
                if (cachedValue != null)
                {
                    ApiConstants.itemListOurChoice = cachedValue;
                    return cachedValue;
                }
            }
            else if (Id == Convert.ToInt32(CategoryList.Trend))
            {
                CacheName = CacheNameConstants.AllItems_Boys;
                cachedValue = await GetFromCache<List<Item>>(CacheName);
                if (cachedValue != null)
                {
                    ApiConstants.itemListBoys = cachedValue;
                    return cachedValue;
                }
            }
            else if (Id == Convert.ToInt32(CategoryList.Girls))
            {
                CacheName = CacheNameConstants.AllItems_Girls;
                cachedValue = await GetFromCache<List<Item>>(CacheName);
                if (cachedValue != null)
                {
                    ApiConstants.itemListGirls = cachedValue;
                    return cachedValue;
                }
            }
            else if (Id == Convert.ToInt32(CategoryList.Liquids))
            {
                CacheName = CacheNameConstants.AllItems_Babies;
                cachedValue = await GetFromCache<List<Item>>(CacheName);
                if (cachedValue != null)
                {
                    ApiConstants.itemListBabies = cachedValue;
                    return cachedValue;
                }
            }
            return cachedValue;
        }

        /// <summary>
        /// Local only: the wish list is not fetched from the server here. A cache hit replaces the
        /// static list; on a miss the existing static list is returned, which is null if nothing
        /// has assigned it.
        /// </summary>
        public async Task<IEnumerable<Item>> GetAllItems_WishList_Async()
        {
            var cachedValue = await GetFromCache<List<Item>>(CacheNameConstants.AllItems_WishList);
            if (cachedValue != null)
            {
                ApiConstants.itemListWishList = cachedValue;
                return cachedValue;
            }
            return ApiConstants.itemListWishList;
        }

        /// <summary>
        /// Returns the locally cached cart mirror, not the server cart, with the same fallback to
        /// the static list as the wish list.
        /// </summary>
        public async Task<IEnumerable<Item>> GetAllItems_Cart_Async()
        {
            var cachedValue = await GetFromCache<List<Item>>(CacheNameConstants.AllItems_CartList);
            if (cachedValue != null)
            {
                ApiConstants.itemListCartList = cachedValue;
                return cachedValue;
            }
            return ApiConstants.itemListCartList;
        }
        /// <summary>
        /// Reloads the wish list from cache, applies the change by Id, and writes the whole list
        /// back with a 365-day lifetime. Adding an Id already present leaves the list unchanged but
        /// still rewrites it; removing deletes every entry with that Id. Returns true once the
        /// write completes and false if anything threw.
        /// </summary>
        public async Task<bool> SaveFavouriteItem(Item itemMenu, OperationType operationType)
        {
            bool bReturn = false;
            try
            {
                var cachedValue = await Task.Run(() => GetFromCache<List<Item>>(CacheNameConstants.AllItems_WishList));
                if (cachedValue == null) cachedValue = new List<Item>();

                // The cached list becomes the static list before editing, so after the write the
                // static list and the cache hold the same contents.
                ApiConstants.itemListWishList = cachedValue;
                if (operationType == OperationType.Add && !ApiConstants.itemListWishList.Any(x => x.Id == itemMenu.Id))
                {
                    ApiConstants.itemListWishList.Add(itemMenu);
                }
                else if (operationType == OperationType.Remove)
                {
                    ApiConstants.itemListWishList.RemoveAll(x => x.Id == itemMenu.Id);
                }

                await Cache.InsertObject(CacheNameConstants.AllItems_WishList, ApiConstants.itemListWishList, DateTimeOffset.Now.AddDays(365));
                bReturn = true;


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Posts a bundle add-to-cart. A signed-in user goes to the user cart endpoint with the
        /// user token. A guest goes to the guest cart endpoint built from Global.GuestQuoteID,
        /// which is also passed as the token argument and is not refreshed here, so it must already
        /// be set. An empty response, a parse failure or an exception each give null.
        /// </summary>
        public async Task<AddToCartBundleResult> SaveCartBundleItem(AddToCartBundle addToCartBundle)
        {
            AddToCartBundleResult oReturn = null;
            try
            {
                string sToken = "";
                string sEndPoint = new ApiConstants().Users_AddToUserCart;
                if (_authenticationService.IsUserAuthenticated())
                {
                    sToken = Global.UserProfile.UserToken;
                }
                else
                {
                    sToken = Global.GuestQuoteID;
                    sEndPoint = (new ApiConstants().Guest_AddToCart) + Global.GuestQuoteID + "/items";
                }
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = sEndPoint;
                var result = await _genericRepository.PostAsyncReturnString<AddToCartBundle>(builder.ToString(), addToCartBundle, sToken);
                if (!string.IsNullOrEmpty(result))
                {
                    try
                    {
                        oReturn = JsonConvert.DeserializeObject<AddToCartBundleResult>(result);
                    }
                    catch(Exception)
                    { 
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return oReturn;
        }

        /// <summary>
        /// Adds or removes one item on the server cart, then refreshes totals and the local cart
        /// mirror. On Add, the server result supplies quote_id and CartItemID on itemMenu, which
        /// later removal and quantity updates depend on; on Remove, itemMenu.CartItemID must
        /// already hold that id. Returns the new totals, or null when the server step failed or
        /// threw before totals were read.
        /// </summary>
        public async Task<CartTotalRootObject> SaveCartItem(Item itemMenu, OperationType operationType)
        {
            CartTotalRootObject cartTotalRootObject = null;

            try
            {
                if (operationType == OperationType.Add)
                {

                    //Update Online
                    AddCartItemResult addCartItemResult = null;
                    if (_authenticationService.IsUserAuthenticated())
                    {
                        addCartItemResult = await AddUserOnlineCartItem(Global.UserProfile.UserToken, itemMenu);
                    }
                    else
                    {
                        addCartItemResult = await AddGuestOnlineCartItem(itemMenu);
                    }
                    if (addCartItemResult != null)
                    {
                        itemMenu.quote_id = addCartItemResult.quote_id;
                        itemMenu.CartItemID = addCartItemResult.item_id;

                        // The guest branch refreshes Global.GuestQuoteID first because
                        // GetGuestCartTotal builds its URL from the id passed in.
                        if (_authenticationService.IsUserAuthenticated())
                        {
                            cartTotalRootObject = await Task.Run(() => GetUserCartTotal(Global.UserProfile.UserToken, Global.AdminToken));
                        }
                        else
                        {
                            Global.GuestQuoteID = await Task.Run(() => GetGuestQouteID());
                            cartTotalRootObject = await Task.Run(() => GetGuestCartTotal(Global.GuestQuoteID));
                        }

                        //-----Item maniplation-------
                        Item item;
                        // The mirror is keyed by Sku and stores only Sku, Image and Brand, so an
                        // Sku already present is not added twice. SingleOrDefault throws if the
                        // Sku is already there twice, and the outer catch then skips the cache
                        // write.
                        if (ApiConstants.itemListCartList.SingleOrDefault(x => x.Sku == itemMenu.Sku) == null)
                        {
                            item = new Item()
                            {
                                Sku = itemMenu.Sku,
                                Image = itemMenu.Image,
                                Brand = itemMenu.Brand
                            };
                            ApiConstants.itemListCartList.Add(item);
                        }

                        // If the totals call returned null, the count string is null and
                        // Convert.ToInt32 turns it into 0. With items_qty 3, every entry's
                        // Quantity becomes 3; the Select runs only for this side effect, which
                        // ToList forces.
                        Global.CartCountFirstLoad = cartTotalRootObject?.items_qty.ToString();
                        ApiConstants.itemListCartList?.Select(c => { c.Quantity = Convert.ToInt32(Global.CartCountFirstLoad); return c; }).ToList(); //update cart quantity for all items

                        // Cached for 365 days; LoadCartCountFromLocalCache later reads the count
                        // back from the first entry.
                        await Cache.InsertObject(CacheNameConstants.AllItems_CartList, ApiConstants.itemListCartList, DateTimeOffset.Now.AddDays(365));
                    }
                }
                else if (operationType == OperationType.Remove)
                {
                    //Update Online
                    bool bRemoved = false;
                    if (_authenticationService.IsUserAuthenticated())
                    {
                        // CartItemID is the id stored by the Add branch, and its string form
                        // becomes the last path segment of the delete URL.
                        bRemoved = await DeleteUserOnlineCartItem(Global.UserProfile.UserToken, itemMenu.CartItemID.ToString());
                    }
                    else
                    {
                        bRemoved = await DeleteGuestOnlineCartItem(itemMenu.CartItemID.ToString());
                    }


                    if (bRemoved)
                    {
                        if (_authenticationService.IsUserAuthenticated())
                        {
                            cartTotalRootObject = await GetUserCartTotal(Global.UserProfile.UserToken, Global.AdminToken);
                        }
                        else
                        {
                            Global.GuestQuoteID = await GetGuestQouteID();
                            cartTotalRootObject = await GetGuestCartTotal(Global.GuestQuoteID);
                        }
                        // All mirror entries with the Sku are removed only after the server
                        // confirms; the count then comes from the fresh totals.
                        ApiConstants.itemListCartList.RemoveAll(x => x.Sku == itemMenu.Sku);
                        Global.CartCountFirstLoad = cartTotalRootObject?.items_qty.ToString();
                        ApiConstants.itemListCartList?.Select(c => { c.Quantity = Convert.ToInt32(Global.CartCountFirstLoad); return c; }).ToList(); //update cart quantity for all items
                        await Cache.InsertObject(CacheNameConstants.AllItems_CartList, ApiConstants.itemListCartList, DateTimeOffset.Now.AddDays(365));
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            return cartTotalRootObject;
        }


        /// <summary>
        /// Pushes the locally cached cart to a signed-in user's server cart. The server cart is
        /// emptied first, the user's quote id is fetched, and then each local item is posted with
        /// its Sku and Quantity. Requires Global.UserProfile with a token; exceptions are logged
        /// and rethrown rather than mapped to false.
        /// </summary>
        public async Task<bool> AddItemsToOnlineCart()
        {
            try
            {
                var cachedValue = await Task.Run(() => GetFromCache<List<Item>>(CacheNameConstants.AllItems_CartList));
                if (cachedValue == null) cachedValue = new List<Item>();

                ApiConstants.itemListCartList = cachedValue;

                //Empty User Online CArt
                await DeleteUserOnlineCartItemsList(Global.UserProfile.UserToken);

                //Get QouteID
                var QuoteID = await Task.Run(() => GetUserQouteID(Global.UserProfile.UserToken));


                var addCartItemResultList = new List<AddCartItemResult>();
                foreach (var x in ApiConstants.itemListCartList)
                {
                    //Add New Cartona
                    var cartItemRootObject = new CartItemRootObject();
                    cartItemRootObject.cartItem = new CartItem();
                    cartItemRootObject.cartItem.sku = x.Sku;
                    // Quantity is whatever the mirror holds; SaveCartItem and
                    // SaveCartCountToLocalCache write the total cart count into every entry.
                    cartItemRootObject.cartItem.qty = x.Quantity;
                    cartItemRootObject.cartItem.quote_id = QuoteID;

                    UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                    builder.Path = new ApiConstants().Users_AddToUserCart;
                    AddCartItemResult addCartItemResult = await _genericRepository.PostAsync<CartItemRootObject, AddCartItemResult>(builder.ToString(), cartItemRootObject, Global.UserProfile.UserToken);
                    addCartItemResultList.Add(addCartItemResult);

                }

                // One result is appended per pass whether or not the post succeeded, so this
                // compares the number of posts attempted with the number of local items.
                if (addCartItemResultList.Count == ApiConstants.itemListCartList.Count)
                    return true;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            return false;
        }

        /// <summary>
        /// Refreshes Global.GuestQuoteID, from cache or as a new quote, then lists that guest
        /// cart's items without a token. Null on an empty response, bad JSON or any exception.
        /// </summary>
        public async Task<List<GetUserCartItemsResult>> LoadGuestOnlineCartItems()
        {
            List<GetUserCartItemsResult> getUserCartItemsResult = null;
            try
            {
                Global.GuestQuoteID = await GetGuestQouteID();

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Guest_AddToCart + Global.GuestQuoteID + "/items";
                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), "");
                if (result != null)
                {
                    try
                    {
                        getUserCartItemsResult = JsonConvert.DeserializeObject<List<GetUserCartItemsResult>>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return getUserCartItemsResult;
        }


        /// <summary>
        /// The quote lookup's return value is ignored, but it updates Global.UserProfile.QuoteID
        /// before the items are listed with the user token. Null on a null reply, bad JSON or
        /// exception.
        /// </summary>
        public async Task<List<GetUserCartItemsResult>> LoadUserOnlineCartItems(string UserToken)
        {
            List<GetUserCartItemsResult> getUserCartItemsResult = null;
            try
            {
                await GetUserQouteID(UserToken);

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_GetUserCartItems;
                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), UserToken);
                if (result != null)
                {
                    try
                    {
                        getUserCartItemsResult = JsonConvert.DeserializeObject<List<GetUserCartItemsResult>>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return getUserCartItemsResult;
        }

        /// <summary>
        /// Fetches totals for the guest cart id passed in, with no token; SaveCartItem passes a
        /// freshly refreshed Global.GuestQuoteID. Null on a null reply, a parse failure or an
        /// exception.
        /// </summary>
        public async Task<CartTotalRootObject> GetGuestCartTotal(string GuestQuoteID)
        {
            CartTotalRootObject cartTotalRootObject = null;

            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.Guest_Cart + GuestQuoteID + "/totals";
                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), "");
                if (result != null)
                {
                    try
                    {
                        cartTotalRootObject = JsonConvert.DeserializeObject<CartTotalRootObject>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                cartTotalRootObject = null;
            }
            return cartTotalRootObject;
        }

        /// <summary>
        /// Looks up the user's current quote id with the user token, then reads that cart's totals
        /// under rest/V1/carts/ with the admin token, so both tokens are needed. Null on a null
        /// reply, a parse failure or an exception.
        /// </summary>
        public async Task<CartTotalRootObject> GetUserCartTotal(string UserToken, string AdminToken)
        {
            CartTotalRootObject cartTotalRootObject = null;

            try
            {
                var QuoteID = await GetUserQouteID(UserToken);


                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = "rest/V1/carts/" + QuoteID + "/totals";
                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), AdminToken);
                if (result != null)
                {
                    try
                    {
                        cartTotalRootObject = JsonConvert.DeserializeObject<CartTotalRootObject>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                cartTotalRootObject = null;
            }
            return cartTotalRootObject;
        }

        /// <summary>
        /// Applies the coupon code to the user's current quote with a bodiless PUT and the admin
        /// token. Returns true only when the reply, with double quotes removed, is exactly true, so
        /// a JSON reply of "true" in quotes passes; any other reply or an exception gives false.
        /// </summary>
        public async Task<bool> AddUserCoupon(string UserToken, string AdminToken, string Coupon)
        {

            bool bReturn = false;
            try
            {
                var QuoteID = await GetUserQouteID(UserToken);

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.Users_AddCouponToCart + QuoteID + "/coupons/" + Coupon;
                var result = await _genericRepository.PutAsyncReturnString<object>(builder.ToString(), null, AdminToken);
                if (result != null && result.Replace("\"", "") == "true")
                {
                    bReturn = true;
                }
                else
                {
                    bReturn = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                bReturn = false;
            }
            return bReturn;
        }


        /// <summary>
        /// Refreshes the guest quote id, then posts one item to that guest cart with no token. A
        /// QuantityToAddToCart of 0 is sent as 1, while 3 is sent as 3. Returns the parsed server
        /// result carrying quote_id and item_id, or null on an empty reply, bad JSON or an
        /// exception.
        /// </summary>
        public async Task<AddCartItemResult> AddGuestOnlineCartItem(Item item)
        {
            AddCartItemResult addCartItemResult = null;

            try
            {
                Global.GuestQuoteID = await Task.Run(() => GetGuestQouteID());
                var cartItemRootObject = new CartItemRootObject();
                cartItemRootObject.cartItem = new CartItem();
                cartItemRootObject.cartItem.sku = item.Sku;
                cartItemRootObject.cartItem.qty = item.QuantityToAddToCart==0 ? 1: item.QuantityToAddToCart;
                cartItemRootObject.cartItem.quote_id = Global.GuestQuoteID;

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Guest_AddToCart + Global.GuestQuoteID + "/items";
                var result = await _genericRepository.PostAsyncReturnString<CartItemRootObject>(builder.ToString(), cartItemRootObject, "");
                if (result != null)
                {
                    try
                    {
                        addCartItemResult = JsonConvert.DeserializeObject<AddCartItemResult>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
                else
                {
                    addCartItemResult = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return addCartItemResult;
        }

        /// <summary>
        /// Same as the guest add but for the signed-in cart. The quote id comes from GetUserQouteID
        /// with UserToken, while the post itself sends Global.UserProfile.UserToken; SaveCartItem
        /// passes that same token for both.
        /// </summary>
        public async Task<AddCartItemResult> AddUserOnlineCartItem(string UserToken, Item item)
        {
            AddCartItemResult addCartItemResult = null;

            try
            {
                var QuoteID = await GetUserQouteID(UserToken);

                //Add New Cartona
                var cartItemRootObject = new CartItemRootObject();
                cartItemRootObject.cartItem = new CartItem();
                cartItemRootObject.cartItem.sku = item.Sku;
                cartItemRootObject.cartItem.qty = item.QuantityToAddToCart==0 ? 1 : item.QuantityToAddToCart;
                cartItemRootObject.cartItem.quote_id = QuoteID;

                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_AddToUserCart;
                var result = await _genericRepository.PostAsyncReturnString<CartItemRootObject>(builder.ToString(), cartItemRootObject, Global.UserProfile.UserToken);
                if (result != null)
                {
                    try
                    {
                        addCartItemResult = JsonConvert.DeserializeObject<AddCartItemResult>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
                else
                {

                    addCartItemResult = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return addCartItemResult;
        }

        /// <summary>
        /// Refreshes the guest quote id and deletes the given cart item id from that cart. Returns
        /// true only for a reply that reads true once double quotes are stripped; any other reply
        /// or an exception gives false.
        /// </summary>
        public async Task<bool> DeleteGuestOnlineCartItem(string ItemID)
        {
            bool bReturn = false;

            try
            {
                Global.GuestQuoteID = await GetGuestQouteID();
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.Guest_Cart + Global.GuestQuoteID + "/items/" + ItemID;
                string result = await _genericRepository.DeleteAsyncReturnString(builder.ToString(), "");

                if (!string.IsNullOrEmpty(result) && result.Replace("\"", "") == "true")
                {
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return bReturn;
            }
            return bReturn;
        }

        /// <summary>
        /// Persists a cart count without a server call by writing it into every mirror entry's
        /// Quantity. An empty or null mirror gets one placeholder item so there is an entry to
        /// carry the count; count "4" on an empty mirror stores one item with Quantity 4.
        /// Non-numeric text makes Convert.ToInt32 throw out of this method.
        /// </summary>
        public async Task SaveCartCountToLocalCache(string cartCountFirstLoad)
        {
            if (ApiConstants.itemListCartList == null || ApiConstants.itemListCartList.Count == 0)
                ApiConstants.itemListCartList = new List<Item>() { new Item { Name = "", Id = 0 } };

            //Reinserret updated quantity
            ApiConstants.itemListCartList?.Select(c => { c.Quantity = Convert.ToInt32(cartCountFirstLoad); return c; }).ToList(); //update cart quantity for all items
            await Cache.InsertObject(CacheNameConstants.AllItems_CartList, ApiConstants.itemListCartList, DateTimeOffset.Now.AddDays(365));
        }
        /// <summary>
        /// Restores the mirror and reads the count from the first entry, relying on every entry
        /// holding the same Quantity. An empty cached list sets the count to null; a cache miss
        /// leaves both Global and ApiConstants untouched.
        /// </summary>
        public async Task LoadCartCountFromLocalCache()
        {
            var cachedValue = await GetFromCache<List<Item>>(CacheNameConstants.AllItems_CartList);
            if (cachedValue != null)
            {
                ApiConstants.itemListCartList = cachedValue;
                Global.CartCountFirstLoad = cachedValue.Count > 0 ? cachedValue[0].Quantity.ToString() : null;
            }
        }


        /// <summary>
        /// Deletes one line from the signed-in cart by its item id with the user token. Returns
        /// true only for a quote-stripped true reply; any other reply or an exception gives false.
        /// </summary>
        public async Task<bool> DeleteUserOnlineCartItem(string UserToken, string ItemID)
        {
            bool bReturn = false;

            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_DeleteUserCartItem + ItemID;
                string result = await _genericRepository.DeleteAsyncReturnString(builder.ToString(), UserToken);

                if (!string.IsNullOrEmpty(result) && result.Replace("\"", "") == "true")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return bReturn;
            }
            return bReturn;
        }

       
        /// <summary>
        /// Sets an absolute quantity on a guest cart line. The URL uses the freshly refreshed guest
        /// quote id, while the body carries itemMenu.quote_id as stored by the earlier add. Qty
        /// goes through Convert.ToInt32: null becomes 0, and non-numeric text throws, which is
        /// caught and returns null.
        /// </summary>
        public async Task<AddCartItemResult> UpdateGuestOnlineCartItemQty(Item itemMenu, string Qty)
        {
            AddCartItemResult addCartItemResult = null;

            try
            {
                Global.GuestQuoteID = await GetGuestQouteID();
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.Guest_Cart + Global.GuestQuoteID + "/items/" + itemMenu.CartItemID.ToString();

                var updateCartItemRootObject = new UpdateCartItemRootObject();
                updateCartItemRootObject.cartItem = new CartItem();
                updateCartItemRootObject.cartItem.sku = itemMenu.Sku;
                updateCartItemRootObject.cartItem.quote_id = itemMenu.quote_id;
                updateCartItemRootObject.cartItem.qty = Convert.ToInt32(Qty);

                var result = await _genericRepository.PutAsyncReturnString<UpdateCartItemRootObject>(builder.ToString(), updateCartItemRootObject, "");
                if (!string.IsNullOrEmpty(result))
                {
                    try
                    {
                        addCartItemResult = JsonConvert.DeserializeObject<AddCartItemResult>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return addCartItemResult;
        }

        /// <summary>
        /// Same PUT for the signed-in cart with UserToken and no quote lookup. The URL ends with
        /// the cart item id, and the body repeats the Sku and the stored quote_id, with the same
        /// Qty parsing and null results.
        /// </summary>
        public async Task<AddCartItemResult> UpdateUserOnlineCartItemQty(string UserToken, Item itemMenu, string Qty)
        {
            AddCartItemResult addCartItemResult = null;

            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_UpdateUserOnlineCartItemQty + itemMenu.CartItemID.ToString();

                var updateCartItemRootObject = new UpdateCartItemRootObject();
                updateCartItemRootObject.cartItem = new CartItem();
                updateCartItemRootObject.cartItem.sku = itemMenu.Sku;
                updateCartItemRootObject.cartItem.quote_id = itemMenu.quote_id;
                updateCartItemRootObject.cartItem.qty = Convert.ToInt32(Qty);

                var result = await _genericRepository.PutAsyncReturnString<UpdateCartItemRootObject>(builder.ToString(), updateCartItemRootObject, UserToken);
                if (!string.IsNullOrEmpty(result))
                {
                    try
                    {
                        addCartItemResult = JsonConvert.DeserializeObject<AddCartItemResult>(result);
                    }
                    catch (Exception e)
                    {
                        //handle exception
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return addCartItemResult;
        }
        /// <summary>
        /// Empties the signed-in cart one line at a time. Returns true only when every delete
        /// replies true after quote stripping, and an empty cart gives 0 == 0, which is true.
        /// Unlike the other cart helpers it rethrows exceptions, so AddItemsToOnlineCart stops
        /// before re-adding items.
        /// </summary>
        public async Task<bool> DeleteUserOnlineCartItemsList(string UserToken)
        {
            bool bReturn = false;

            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_GetUserCartItems;
                var items = await _genericRepository.GetAsync<List<GetUserCartItemsResult>>(builder.ToString(), UserToken);
                int iTotalItemsToDeleteCount = items.Count();
                int iDeletedItemsCount = 0;
                foreach (var x in items)
                {
                    builder = new UriBuilder(ApiConstants.BaseApiUrl);
                    builder.Path = new ApiConstants().Users_DeleteUserCartItem + x.item_id;
                    string result = await _genericRepository.DeleteAsync(builder.ToString(), UserToken);
                    // Three lines with replies true, true and false give 2 of 3 deleted, and the
                    // method returns false.
                    if (result.Replace("\"", "") == "true")
                    {
                        iDeletedItemsCount += 1;
                    }
                }

                if (iTotalItemsToDeleteCount == iDeletedItemsCount)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            return bReturn;
        }

        /// <summary>
        /// Posts with no body and the user token to get the user's quote. The reply has double
        /// quotes removed and is stored on Global.UserProfile.QuoteID, so a reply of "57" in quotes
        /// stores 57. An empty reply keeps and returns the previous QuoteID, and an exception
        /// returns an empty string.
        /// </summary>
        public async Task<string> GetUserQouteID(string UserToken)
        {
            string sResult = "";
            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = ApiConstants.Users_GetUserQouteID;
                string result = await _genericRepository.PostAsyncReturnString<LoginModel>(builder.ToString(), null, UserToken);
                if (!string.IsNullOrEmpty(result))
                {
                    Global.UserProfile.QuoteID = result.Replace("\"", "");
                }
                sResult = Global.UserProfile.QuoteID;
            }
            catch (Exception ex)
            {
                return sResult;
            }
            return sResult;
        }

        /// <summary>
        /// Returns the cached guest quote id when one exists. Passing true for EmptyGuestQouteID
        /// skips the cache and always requests a new id, which is stripped of double quotes, stored
        /// in Global.GuestQuoteID and cached for one year. If the request returns nothing, the
        /// current Global.GuestQuoteID is returned unchanged; an exception returns an empty string.
        /// </summary>
        public async Task<string> GetGuestQouteID(bool EmptyGuestQouteID = false)
        {
            var GuestQouteID = "";
            try
            {
                //get from Cache Guest Qoute ID
                var cachedValue = await GetFromCache<string>(CacheNameConstants.GuestQuoteID);
                // A cached id is used unless the caller forces a new one, so repeated calls reuse
                // one guest cart across restarts for up to a year.
                if (cachedValue != null && !EmptyGuestQouteID)
                {
                    Global.GuestQuoteID = cachedValue;
                    return Global.GuestQuoteID;
                }
                else
                {
                       //Get new Guest Qoute ID
                        UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                        builder.Path = ApiConstants.Guest_GetGuestQouteID;
                        string result = await _genericRepository.PostAsyncReturnString<LoginModel>(builder.ToString(), null, "");
                        if (!string.IsNullOrEmpty(result))
                        {
                            Global.GuestQuoteID = result.Replace("\"", "");
                            await Cache.InsertObject(CacheNameConstants.GuestQuoteID, Global.GuestQuoteID, DateTimeOffset.Now.AddYears(1));
                        }

                GuestQouteID = Global.GuestQuoteID;
                }
            }
            catch (Exception ex)
            {
                return GuestQouteID;
            }
            return GuestQouteID;
        }

        /// <summary>
        /// Fetches one product by Sku with the admin token, authenticating only when no token is
        /// held yet, then fills its brand from the category list. A '+' in the Sku is sent as %2B,
        /// so AB+1 becomes AB%2B1 and is not read as a space. Null on a null reply or bad JSON;
        /// errors from authentication, the request or LoadBrandName are not caught here.
        /// </summary>
        public async Task<ItemDetails> Item_GetBySku(string sku)
        {
            if (sku.IndexOf("+") != -1)
            {
                sku = sku.Replace("+", "%2B");
            }

            ItemDetails item = null;

            ApiConstants apiConstants = new ApiConstants();

            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = apiConstants.Item_GetBySku + sku;

            if (string.IsNullOrEmpty(Global.AdminToken))
            {
                await _authenticationService.AuthenticateAdmin();
            }

            var result = await _genericRepository.GetAsyncReturnStringForSku(builder.ToString(), Global.AdminToken);
            if (result != null)
            {
                try
                {
                    item = JsonConvert.DeserializeObject<ItemDetails>(result);
                }
                catch (Exception e)
                {
                    //handle exception
                    return null;
                }
            }

            if (item != null)
            {
                LoadBrandName(item);
            }

            return item;
        }

        /// <summary>
        /// Reads the category_ids attribute, strips quotes, brackets, newlines and spaces, and
        /// splits on commas, so a value rendered as [ "12", "40" ] yields 12 and 40. Each id is
        /// matched against ApiConstants.categoryList and every match overwrites brand, so the last
        /// matching id in attribute order wins. Nothing changes if categoryList is null or the
        /// attribute is absent.
        /// </summary>
        private void LoadBrandName(ItemDetails itemDeatils)
        {
            // SingleOrDefault throws if the product has two category_ids attributes, and a
            // non-numeric id later makes Convert.ToInt32 throw; neither is caught here.
            var category_ids_value = itemDeatils.custom_attributes.Where(x => x.attribute_code == "category_ids").Select(x => x.value).SingleOrDefault();
            string[] ids = new string[0];
            if (category_ids_value != null)
                ids = category_ids_value.ToString().Replace("\"", "").Replace("[", "").Replace("]", "").Replace("\n", "").Replace(" ", "").Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);

            if (ApiConstants.categoryList != null)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    var id = ids[i];
                    foreach (var catCustomAttributes in ApiConstants.categoryList)
                    {
                        if (catCustomAttributes.id == Convert.ToInt32(id.Trim()))
                        {
                            itemDeatils.brand = catCustomAttributes.name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the child products of a configurable product under the Sku's children path with
        /// the admin token, authenticating only when no token is held. Exceptions reach the caller.
        /// </summary>
        public async Task<List<ItemDetails>> Item_GetConfigurableChildernBySku(string Sku)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.Item_GetConfigurableChildernBySku + Sku + "/children";

            if (string.IsNullOrEmpty(Global.AdminToken))
            {
                await _authenticationService.AuthenticateAdmin();
            }

            return await _genericRepository.GetAsync<List<ItemDetails>>(builder.ToString(), Global.AdminToken);
        }

        /// <summary>
        /// Fetches a content page by id and wraps its content in a minimal HTML document. The
        /// paragraph is aligned right when Helper.IsRtl and left otherwise. A null page object
        /// makes the content read throw, which is not caught.
        /// </summary>
        public async Task<string> GetWebViewPageContent(string pageID)
        {
            ApiConstants apiConstants = new ApiConstants();

            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = apiConstants.GetWebViewPageContent_Endpoint + (pageID);

            if (string.IsNullOrEmpty(Global.AdminToken))
            {
                await _authenticationService.AuthenticateAdmin();
            }

            HtmlContentPage htmlContentPage = await _genericRepository.GetAsync<HtmlContentPage>(builder.ToString(), Global.AdminToken);

            string startTag = Helper.IsRtl ? "right" : "left";

            string htmlPageTemplete = "<html><head></head><body><p align='" + startTag + "'>" + htmlContentPage.content + "</p></body></html>";
            return htmlPageTemplete;
        }

        /// <summary>
        /// Notifications default to on, so a missing or empty stored value returns true. Only the
        /// exact string true, as written by SetNotificationStatus, counts as on, and any other
        /// stored text is off. Every path also copies the result into
        /// ApiConstants.AllowNotification.
        /// </summary>
        public async Task<bool> GetNotificationStatus()
        {
            string sData = null;

            if (Application.Current.Properties.ContainsKey(CacheNameConstants.NotificationStatus))
            {
                sData = Application.Current.Properties[CacheNameConstants.NotificationStatus]?.ToString();
            }

            if (string.IsNullOrEmpty(sData))
            {
                ApiConstants.AllowNotification = true;
                return true;
            }
            else
            {
                if (sData == "true")
                {
                    ApiConstants.AllowNotification = true;
                    return true;
                }
                else
                {
                    ApiConstants.AllowNotification = false;
                    return false;
                }
            }
        }

        /// <summary>
        /// Persists the language code under its own key; GetCurrentLanguage falls back to en when
        /// nothing is stored.
        /// </summary>
        public async Task SetCurrentLanguage(string lang)
        {
            Application.Current.Properties[CacheNameConstants.CurrentLanguage] = lang;
            await Application.Current.SavePropertiesAsync();

        }

        public async Task<string> GetCurrentLanguage()
        {
            string sData = null;

            if (Application.Current.Properties.ContainsKey(CacheNameConstants.CurrentLanguage))
            {
                sData = Application.Current.Properties[CacheNameConstants.CurrentLanguage]?.ToString();
            }

            if (string.IsNullOrEmpty(sData))
            {
                sData = "en";
                return sData;
            }
            else
            {
                return sData;
            }
        }


        /// <summary>
        /// Stores the flag as the string true or false, the format GetNotificationStatus compares
        /// against, and updates ApiConstants.AllowNotification at once. SavePropertiesAsync is
        /// started without being awaited.
        /// </summary>
        public void SetNotificationStatus(bool isNotificationChecked)
        {
            string sValue = "false";
            if (isNotificationChecked)
            {
                sValue = "true";
            }

            Application.Current.Properties[CacheNameConstants.NotificationStatus] = sValue;
            ApiConstants.AllowNotification = isNotificationChecked;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Posts the page data as form fields to PaymentApiUrl under apiv2/create_pay_page with no
        /// token and parses the reply. Null on a null reply or any exception, including bad JSON.
        /// </summary>
        public async Task<PayTabPageResult> CreatePayTabPage(PayTabPageData payTabPageData)
        {
            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.PaymentApiUrl);
                builder.Path = "apiv2/create_pay_page";
                var result = await _genericRepository.PostAsyncAsFormDataReturnString(builder.ToString(), payTabPageData, "");
                if (result != null)
                {
                    return JsonConvert.DeserializeObject<PayTabPageResult>(result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Same form post to apiv2/verify_payment, parsing the reply into VerifyPaymentResult, with
        /// the same null results.
        /// </summary>
        public async Task<VerifyPaymentResult> VerifyPayTabPayment(VerifyPaymentData verifyPaymentData)
        {
            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.PaymentApiUrl);
                builder.Path = "apiv2/verify_payment";
                var result = await _genericRepository.PostAsyncAsFormDataReturnString(builder.ToString(), verifyPaymentData, "");
                if (result != null)
                {
                    return JsonConvert.DeserializeObject<VerifyPaymentResult>(result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Makes two admin posts with the same body: first to the order's comments, then, only if
        /// that reply is exactly true, to its emails. A result object is returned only when the
        /// last reply is exactly true. The reply is compared as-is, without the double-quote
        /// removal the cart helpers apply, so a failed comment step, a failed email step or an
        /// exception each give null.
        /// </summary>
        public async Task<OrderChangeStatusResult> ChangeOrderStatus(OrderChangeStatusData orderChangeStatusData, string orderId)
        {
            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = "rest/V1/orders/" + orderId + "/comments";
                var result = await _genericRepository.PostAsyncReturnString(builder.ToString(), orderChangeStatusData, Global.AdminToken);
                if (result != null && result == "true")
                {
                    builder = new UriBuilder(ApiConstants.BaseApiUrl);
                    builder.Path = "rest/V1/orders/" + orderId + "/emails";
                    result = await _genericRepository.PostAsyncReturnString(builder.ToString(), orderChangeStatusData, Global.AdminToken);
                }
                if (result == "true")
                    return new OrderChangeStatusResult();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Posts the chosen address as the guest cart's billing address, also flagged for shipping,
        /// with no token. The cart comes from Global.GuestQuoteID as it stands, so the guest quote
        /// must be loaded first. region carries region_code, and a null address throws at
        /// region_id, which is caught and returns null. The raw reply string is returned.
        /// </summary>
        public async Task<string> BillingAddress(Address selectedAddress)
        {
            try
            {
                var billingInformationRootObject = new BillingInformationRootObject()
                {
                    address = new BillingAddress2()
                    {
                        region = selectedAddress?.region_code,
                        region_id = selectedAddress.region_id,
                        region_code = selectedAddress?.region_code,
                        country_id = selectedAddress?.country_id,
                        street = selectedAddress?.street,
                        postcode = selectedAddress?.postcode,
                        city = selectedAddress?.city,
                        firstname = selectedAddress?.firstname,
                        lastname = selectedAddress?.lastname,
                        customer_id = 0,
                        email = selectedAddress?.email,
                        telephone = selectedAddress?.telephone,
                        same_as_billing = 1
                    },
                    useForShipping = true
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Guest_BillingAddress + Global.GuestQuoteID + "/billing-address";
                var result = await _genericRepository.PostAsyncReturnString<BillingInformationRootObject>(builder.ToString(), billingInformationRootObject, "");
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Lists shipping methods for the current guest cart with no token. Null on a null reply or
        /// bad JSON; request exceptions are not caught here.
        /// </summary>
        public async Task<List<ShippingMethodResult>> GetShippingMethods_Guest()
        {

            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = new ApiConstants().Users_GetShippingMethods_Guest + Global.GuestQuoteID + "/shipping-methods";
            List<ShippingMethodResult> orderTotalResult = null;
            var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), "");
            if (result != null)
            {
                try
                {
                    orderTotalResult = JsonConvert.DeserializeObject<List<ShippingMethodResult>>(result);
                    return orderTotalResult;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return null;
                }
            }
            else
            {
                return orderTotalResult;
            }
        }

        /// <summary>
        /// Posts the shipping address together with method_code and carrier_code from the same
        /// Address to the guest cart's shipping-information endpoint, sending the admin token.
        /// Returns the parsed reply; bad JSON, a null reply or an exception give null. Empty codes
        /// are sent as they are, with no defaults filled in.
        /// </summary>
        public async Task<ShippingInformationRootObject> ShippingAddress(Address selectedAddress)
        {
            try
            {
                var ShippingAddressRootObject2 = new ShippingAddressRootObject2()
                {
                    addressInformation = new AddressInformation2()
                    {
                        shipping_address = new ShippingAddress2()
                        {
                            region = selectedAddress?.region_code,
                            region_id = selectedAddress.region_id,
                            region_code = selectedAddress?.region_code,
                            country_id = selectedAddress?.country_id,
                            street = selectedAddress?.street,
                            postcode = selectedAddress?.postcode,
                            city = selectedAddress?.city,
                            firstname = selectedAddress?.firstname,
                            lastname = selectedAddress?.lastname,
                            email = selectedAddress?.email,
                            telephone = selectedAddress?.telephone,
                            same_as_billing = 1
                        },
                        shipping_method_code = selectedAddress.method_code,
                        shipping_carrier_code = selectedAddress.carrier_code
                    }
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Guest_BillingAddress + Global.GuestQuoteID + "/shipping-information";
                var result = await _genericRepository.PostAsyncReturnString<ShippingAddressRootObject2>(builder.ToString(), ShippingAddressRootObject2, Global.AdminToken);
                if (result != null)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<ShippingInformationRootObject>(result);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Sets the guest cart's payment with the given method code, also sent as po_number and as
        /// the single additional_data entry, plus one fixed agreement id. Posts to
        /// payment-information with the admin token and returns the raw reply, or null.
        /// </summary>
        public async Task<string> PaymentInformation(Address selectedAddress, string paymentMethod)
        {
            try
            {
                var paymentInformationRootObject = new PaymentInformationRootObject()
                {
                    email = selectedAddress?.email,
                    paymentMethod = new PaymentMethod()
                    {
                        po_number = paymentMethod,
                        method = paymentMethod,
                        additional_data = new List<string>() { paymentMethod },
                        extension_attributes = new ExtensionAttributes3()
                        {
                            agreement_ids = new List<string> { "1" }
                        }
                    }
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Guest_BillingAddress + Global.GuestQuoteID + "/payment-information";
                var result = await _genericRepository.PostAsyncReturnString<PaymentInformationRootObject>(builder.ToString(), paymentInformationRootObject, Global.AdminToken);
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;
        }

        //For User
        public async Task<string> BillingAddress_User(Address selectedAddress)
        {
            // Builds the same billing payload as the guest version but posts to the user billing
            // endpoint with the signed-in token, read null-safely from Global.UserProfile; no
            // quote id appears in this URL.
            try
            {
                var billingInformationRootObject = new BillingInformationRootObject()
                {
                    address = new BillingAddress2()
                    {
                        region = selectedAddress?.region_code,
                        region_id = selectedAddress.region_id,
                        region_code = selectedAddress?.region_code,
                        country_id = selectedAddress?.country_id,
                        street = selectedAddress?.street,
                        postcode = selectedAddress?.postcode,
                        city = selectedAddress?.city,
                        firstname = selectedAddress?.firstname,
                        lastname = selectedAddress?.lastname,
                        customer_id = 0,
                        email = selectedAddress?.email,
                        telephone = selectedAddress?.telephone,
                        same_as_billing = 1
                    },
                    useForShipping = true
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_BillingAddress;
                var result = await _genericRepository.PostAsyncReturnString<BillingInformationRootObject>(builder.ToString(), billingInformationRootObject, Global.UserProfile?.UserToken);
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Lists shipping methods for the signed-in cart with the user token. Null on a null reply
        /// or bad JSON; request exceptions propagate.
        /// </summary>
        public async Task<List<ShippingMethodResult>> GetShippingMethods_User()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = new ApiConstants().Users_GetShippingMethods;
            List<ShippingMethodResult> getShippingMethodResult = null;
            var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), Global.UserProfile?.UserToken);
            if (result != null)
            {
                try
                {
                    getShippingMethodResult = JsonConvert.DeserializeObject<List<ShippingMethodResult>>(result);
                    return getShippingMethodResult;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return null;
                }
            }
            else
            {
                return getShippingMethodResult;
            }
        }

        /// <summary>
        /// Empty method and carrier codes get fixed defaults before the payload is built. The
        /// defaults are written back onto the caller's Address object, so later steps reading it
        /// see them. The post goes to the user shipping endpoint with the user token and returns
        /// the parsed reply or null.
        /// </summary>
        public async Task<ShippingInformationRootObject> ShippingAddress_User(Address selectedAddress)
        {
            try
            {
                if (string.IsNullOrEmpty(selectedAddress.method_code))
                    selectedAddress.method_code = "bestway";

                if (string.IsNullOrEmpty(selectedAddress.carrier_code))
                    selectedAddress.carrier_code = "tablerate";

                var ShippingAddressRootObject2 = new ShippingAddressRootObject2()
                {
                    addressInformation = new AddressInformation2()
                    {
                        shipping_address = new ShippingAddress2()
                        {
                            region = selectedAddress?.region_code,
                            region_id = selectedAddress.region_id,
                            region_code = selectedAddress?.region_code,
                            country_id = selectedAddress?.country_id,
                            street = selectedAddress?.street,
                            postcode = selectedAddress?.postcode,
                            city = selectedAddress?.city,
                            firstname = selectedAddress?.firstname,
                            lastname = selectedAddress?.lastname,
                            email = selectedAddress?.email,
                            telephone = selectedAddress?.telephone,
                            same_as_billing = 1
                        },
                        shipping_method_code = selectedAddress.method_code,
                        shipping_carrier_code = selectedAddress.carrier_code
                    }
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_SetShippingAddress;
                var result = await _genericRepository.PostAsyncReturnString<ShippingAddressRootObject2>(builder.ToString(), ShippingAddressRootObject2, Global.UserProfile?.UserToken);
                if (result != null)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<ShippingInformationRootObject>(result);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;
        }

        /// <summary>
        /// User counterpart of PaymentInformation: same payload with the method code in three
        /// fields and one agreement id, posted to the user payment endpoint with the signed-in
        /// token, returning the raw reply or null.
        /// </summary>
        public async Task<string> PaymentInformation_User(Address selectedAddress, string paymentMethod)
        {
            try
            {
                var paymentInformationRootObject = new PaymentInformationRootObject()
                {
                    email = selectedAddress?.email,
                    paymentMethod = new PaymentMethod()
                    {
                        po_number = paymentMethod,
                        method = paymentMethod,
                        additional_data = new List<string>() { paymentMethod },
                        extension_attributes = new ExtensionAttributes3()
                        {
                            agreement_ids = new List<string> { "1" }
                        }
                    }
                };
                UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
                builder.Path = new ApiConstants().Users_SetPaymentInformation;
                var result = await _genericRepository.PostAsyncReturnString<PaymentInformationRootObject>(builder.ToString(), paymentInformationRootObject, Global.UserProfile?.UserToken);
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception)
            {
                Console.WriteLine();
                return null;
            }
            return null;

        }

        /// <summary>
        /// Runs in two steps. It first sets a fixed payment method on the user cart identified by
        /// Global.UserProfile.QuoteID, then appends the reply, stripped of double quotes, to the
        /// payment URL endpoint and returns the url field. QuoteID must be numeric because
        /// Convert.ToInt32 parses it; nothing here is caught, and a null first reply returns null.
        /// </summary>
        public async Task<string> GetUserPaymentURL()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = new ApiConstants().Users_SetPaymentInformation;

            var paymentInformationRootObject = new PaymentMethodRootObject();
            paymentInformationRootObject.cart_id = Convert.ToInt32(Global.UserProfile.QuoteID);
            paymentInformationRootObject.paymentMethod = new PaymentMethod3();
            paymentInformationRootObject.paymentMethod.method = "knet";

            var normalResult = await _genericRepository.PostAsyncReturnString<PaymentMethodRootObject>(builder.ToString(), paymentInformationRootObject, Global.UserProfile.UserToken);
            if (normalResult == null)
                return null;

            builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.Users_GetUserPaymentURL + normalResult.Replace("\"", "");

            var result = await _genericRepository.GetAsync<UserPaymentURLResult>(builder.ToString(), Global.UserProfile.UserToken);

            return result?.url;
        }

        /// <summary>
        /// Queries a separate country service at CountryApiUrl under rest/v2/alpha/ plus the code,
        /// without a token. Null on a null reply or any exception.
        /// </summary>
        public async Task<CountryCodeResult> GetCountryCode(string code)
        {
            try
            {
                UriBuilder builder = new UriBuilder(ApiConstants.CountryApiUrl);
                builder.Path = "rest/v2/alpha/" + code;

                var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), "");
                if (result != null)
                {
                    return JsonConvert.DeserializeObject<CountryCodeResult>(result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Lists the signed-in customer's orders with status complete. The user id is appended
        /// directly after the endpoint, followed by an eq condition for that filter and a second
        /// group with status eq complete. Uses the admin token, and exceptions give null.
        /// </summary>
        public async Task<OrderHistoryResult> LoadUserOrderHistory()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.AllItems_OrderHistory_Endpoint + Global.UserProfile.UserId.ToString() + "&searchCriteria[filter_groups][0][filters][0][condition_type]=eq&searchCriteria[filter_groups][1][filters][0][field]=status&searchCriteria[filter_groups][1][filters][0][value]=complete&searchCriteria[filter_groups][1][filters][0][condition_type]=eq";

            try
            {
                await _authenticationService.AuthenticateAdmin();
                return await _genericRepository.GetAsync<OrderHistoryResult>(builder.ToString(), Global.AdminToken);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Same query as the history, except the status group uses nin with complete,
        /// pending_payment, canceled and closed, so it returns orders in any other state.
        /// </summary>
        public async Task<OrderHistoryResult> LoadUserOrderCurrent()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.AllItems_OrderHistory_Endpoint + Global.UserProfile.UserId.ToString() + "&searchCriteria[filter_groups][0][filters][0][condition_type]=eq&searchCriteria[filter_groups][1][filters][0][field]=status&searchCriteria[filter_groups][1][filters][0][value]=complete,pending_payment,canceled,closed&searchCriteria[filter_groups][1][filters][0][condition_type]=nin";

            try
            {
                await _authenticationService.AuthenticateAdmin();
                return await _genericRepository.GetAsync<OrderHistoryResult>(builder.ToString(), Global.AdminToken);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// A null itemEntityId concatenates as an empty string, leaving the filter value blank.
        /// Uses the admin token, and exceptions give null.
        /// </summary>
        public async Task<OrderTrackResult> LoadUserOrderTrack(int? itemEntityId)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.AllItems_OrderTrack_Endpoint + itemEntityId + "&searchCriteria[filter_groups][2][filters][1][condition_type]=eq";
            try
            {
                await _authenticationService.AuthenticateAdmin();
                return await _genericRepository.GetAsync<OrderTrackResult>(builder.ToString(), Global.AdminToken);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }
        /// <summary>
        /// Posts with no body and the user token to the reorder endpoint for the order id,
        /// returning the raw reply, or null on an exception.
        /// </summary>
        public async Task<string> LoadUserReOrder(int? itemEntityId)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = ApiConstants.AllItems_ReOrder_Endpoint + itemEntityId;
            try
            {
               var result = await _genericRepository.PostAsyncReturnString<string>(builder.ToString(), null, Global.UserProfile.UserToken);
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }
        /// <summary>
        /// Lists payment methods for the guest cart id with the admin token. Null for a null reply,
        /// a JSON null or bad JSON; request exceptions propagate.
        /// </summary>
        public async Task<List<PaymentMethodResult>> GetPaymentMethods()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.BaseApiUrl);
            builder.Path = new ApiConstants().Cart_GetPaymentMethods + Global.GuestQuoteID + "/payment-methods";
            var result = await _genericRepository.GetAsyncReturnString(builder.ToString(), Global.AdminToken);
            if (result != null)
            {
                try
                {
                    List<PaymentMethodResult> paymentMethodResult = JsonConvert.DeserializeObject<List<PaymentMethodResult>>(result);
                    if (paymentMethodResult != null)
                    {
                        return paymentMethodResult;
                    }
                }
                catch (Exception e)
                {
                    //handle exception
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Private request body for the quantity PUTs, wrapping a single CartItem under the
        /// cartItem property name.
        /// </summary>
        private class UpdateCartItemRootObject
        {
            public CartItem cartItem { get; set; }
        }
    }
}
