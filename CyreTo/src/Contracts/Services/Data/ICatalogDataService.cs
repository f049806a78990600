/*
 * Declares the asynchronous data contract that callers use for item lists, cart and checkout
 * calls, payment and order results, and a string-keyed cache. Apart from SetNotificationStatus,
 * which is synchronous and returns nothing, every member returns a Task, so callers await each
 * result. User-scoped members such as LoadUserOnlineCartItems and GetUserCartTotal take token
 * strings as parameters. Their guest counterparts take no token, and some take a quote id instead,
 * so the caller must supply any user or admin token. The contract itself sets no required order of
 * calls.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using CyreTo.Models;
using CyreTo.Enumerations;
using System;
using System.Net.Http;
using CyreTo.Constants;
using Newtonsoft.Json;
using Xamarin.Forms;
using CyreTo.MagentoModels;

namespace CyreTo.Contracts.Services.Data
{
    public interface ICatalogDataService
    {
        Task<IEnumerable<Item>> GetAllItems_WhatsNew_Async();
        Task<IEnumerable<Item>> GetAllItems_CommingSoon_Async();
        Task<IEnumerable<Item>> GetAllItems_WishList_Async();
        /// <summary>
        /// The OperationType argument chooses the kind of change made for the item. The result is
        /// only a bool, not the updated list, so callers must reload to see the new state.
        /// </summary>
        Task<bool> SaveFavouriteItem(Models.Item itemMenu, OperationType operationType);
        Task<IEnumerable<Item>> GetAllItems_Cart_Async();
        /// <summary>
        /// Unlike SaveFavouriteItem, this returns a cart totals object, so a caller can refresh
        /// totals from the same call.
        /// </summary>
        Task<MagentoModels.CartTotalRootObject> SaveCartItem(CyreTo.Models.Item itemMenu, OperationType operationType);
        Task<List<Item>> GetAllItems_SearchItems_Async(CyreTo.Models.SearchList searchList);
        Task<ItemDetails> Item_GetBySku(string Sku);
        Task<List<ItemDetails>> Item_GetConfigurableChildernBySku(string Sku);
        Task<string> GetWebViewPageContent(string pageID);

        void SetNotificationStatus(bool isNotificationChecked);
        Task<bool> GetNotificationStatus();

        Task<string> GetUserPaymentURL();
        Task<List<CyreTo.Models.PaymentMethodResult>> GetPaymentMethods();
        Task<bool> AddItemsToOnlineCart();

        Task<List<GetUserCartItemsResult>> LoadUserOnlineCartItems(string UserToken);
        Task<AddCartItemResult> UpdateUserOnlineCartItemQty(string userToken, Item itemMenu, string Qty);
        Task<bool> AddUserCoupon(string UserToken, string AdminToken, string Coupon);
        Task<CartTotalRootObject> GetUserCartTotal(string userProfileUserToken, string adminToken);
        Task<List<ParentChildCategory>> LoadParentChildCategoryList_Async();
        /// <summary>
        /// The optional flag defaults to false when a caller omits it.
        /// </summary>
        Task<string> GetGuestQouteID(bool EmptyGuestQouteID = false);
        Task<CartTotalRootObject> GetGuestCartTotal(string guestQuoteId);
        Task<List<GetUserCartItemsResult>> LoadGuestOnlineCartItems();
        Task<AddCartItemResult> UpdateGuestOnlineCartItemQty(Item itemMenu, string Qty);
        Task<AddCartItemResult> AddUserOnlineCartItem(string userToken, Item item);
        Task<bool> DeleteGuestOnlineCartItem(string ItemID);
        Task SetCurrentLanguage(string newLanguage);
        Task SaveCartCountToLocalCache(string cartCountFirstLoad);






        /// <summary>
        /// Each address and payment step has a guest form and a _User form with identical
        /// parameters. Neither form takes a token, so the method name is the only way a caller
        /// picks between them.
        /// </summary>
        Task<string> BillingAddress(CyreTo.Models.Address selectedAddress);
        Task<ShippingInformationRootObject> ShippingAddress(Models.Address selectedAddress);
        Task<string> PaymentInformation(Models.Address selectedAddress, string paymentMethod);
        Task<string> BillingAddress_User(Models.Address selectedAddress);
        Task<ShippingInformationRootObject> ShippingAddress_User(Models.Address selectedAddress);
        Task<string> PaymentInformation_User(Models.Address selectedAddress, string paymentMethod);

        Task<Models.PayTabPageResult> CreatePayTabPage(CyreTo.Models.PayTabPageData payTabPageData);
        Task<Models.VerifyPaymentResult> VerifyPayTabPayment(Models.VerifyPaymentData verifyPaymentData);
        Task<Models.OrderChangeStatusResult> ChangeOrderStatus(Models.OrderChangeStatusData orderChangeStatusData, string order_id);
        Task<Models.AddToCartBundleResult> SaveCartBundleItem(CyreTo.Models.AddToCartBundle addToCartBundle);
        /// <summary>
        /// The value is typed as object, and GetFromCache also returns object, so callers must cast
        /// back to the type they stored under that name.
        /// </summary>
        Task SetIntoCache(string CacheName, object Value, DateTimeOffset Expiration);
        Task<OrderHistoryResult> LoadUserOrderHistory();
        Task<OrderHistoryResult> LoadUserOrderCurrent();
        Task<OrderTrackResult> LoadUserOrderTrack(int? itemEntityId);
        Task LoadCartCountFromLocalCache();
        Task<List<ShippingMethodResult>> GetShippingMethods_User();
        Task<List<ShippingMethodResult>> GetShippingMethods_Guest();
        Task<string> GetUserQouteID(string userProfileUserToken);
        Task<string> LoadUserReOrder(int? itemEntityId);
        Task<ParentChildCategoryRootObiect> GetParentChildCategoryList_Async(List<int> catIds);
        Task<Models.CountryCodeResult> GetCountryCode(string code);
        Task<object> GetFromCache(string CacheName);
    }
}
