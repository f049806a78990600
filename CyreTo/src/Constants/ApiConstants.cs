/*
 * Holds the REST endpoint paths, base URLs, credentials and item lists shared across the app.
 * Instance fields build paths prefixed with Helper.StoreLanguage, while the const paths carry no
 * language segment and are fixed at compile time. Paths ending in '/' or '=' become complete only
 * when a value is appended. The static fields are shared mutable state: some lists start null and
 * others start empty, so readers handle the two kinds differently.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyreTo.Models;
using CyreTo.Services;

namespace CyreTo.Constants
{
    public class ApiConstants
    {
        /// <summary>
        /// Instance field initializers run on each new ApiConstants(), so these paths capture
        /// whatever Helper.StoreLanguage holds at construction. An instance created before a
        /// language change keeps the older prefix.
        /// </summary>
        public string CountryListEndpoint = "rest/" + Helper.StoreLanguage + "V1/directory/countries";
        public string Item_GetBySku = "rest/" + Helper.StoreLanguage + "V1/products/";
        /// <summary>
        /// Users_GetUserCartItems and Users_AddToUserCart are the same string. The two item paths
        /// that follow are also identical and take an id appended after the '/'.
        /// </summary>
        public string Users_GetUserCartItems = "rest/" + Helper.StoreLanguage + "V1/carts/mine/items";
        public string Users_DeleteUserCartItem = "rest/" + Helper.StoreLanguage + "V1/carts/mine/items/";
        public string Users_UpdateUserOnlineCartItemQty = "rest/" + Helper.StoreLanguage + "V1/carts/mine/items/";
        public string Users_AddToUserCart = "rest/" + Helper.StoreLanguage + "V1/carts/mine/items";
        /// <summary>
        /// The three guest-carts paths end in '/', so a guest cart id is appended to complete them.
        /// </summary>
        public string Guest_AddToCart = "rest/" + Helper.StoreLanguage + "V1/guest-carts/";
        public string Guest_BillingAddress = "rest/" + Helper.StoreLanguage + "V1/guest-carts/";
        public string Users_BillingAddress = "rest/" + Helper.StoreLanguage + "V1/carts/mine/billing-address";
        public string Users_SetShippingAddress = "rest/" + Helper.StoreLanguage + "V1/carts/mine/shipping-information";
        public string Users_GetShippingMethods = "rest/" + Helper.StoreLanguage + "V1/carts/mine/shipping-methods";
        public string Users_GetShippingMethods_Guest = "rest/" + Helper.StoreLanguage + "V1/guest-carts/";
        public string Users_SetPaymentInformation = "rest/" + Helper.StoreLanguage + "V1/carts/mine/payment-information";
        public string Cart_GetPaymentMethods = "rest/" + Helper.StoreLanguage + "V1/carts/";
        public string GetWebViewPageContent_Endpoint = "rest/" + Helper.StoreLanguage + "V1/cmsPage/";
        /// <summary>
        /// Filters products on visibility equal to 4 and names the item fields the response
        /// carries. Unlike the paged const queries, it sets no pageSize.
        /// </summary>
        public string AllItems_ProductsBase_Endpoint = "rest/" + Helper.StoreLanguage + "V1/products?fields=items[id,sku,name,price,status,visibility,created_at,updated_at,product_links,custom_attributes,type_id],search_criteria,total_count&searchCriteria[filterGroups][0][filters][0][field]=visibility&searchCriteria[filterGroups][0][filters][0][condition_type]=eq&searchCriteria[filterGroups][0][filters][0][value]=4";

        /// <summary>
        /// These fields are static, so every ApiConstants instance and the rest of the app share
        /// them. categoryList stays null until something assigns it.
        /// </summary>
        public static ObservableCollection<HeadItem> HeadItemList { get; set; }
        public static List<Category> categoryList = null;
        public static string GuestQuoteId = "";
        public static string AboutUs = "";
        public static bool AllowNotification { get; set; }

        // Settings: read once from the environment where set, otherwise the shipped values.
        public static readonly string BaseApiUrl = Environment.GetEnvironmentVariable("CYRETO_SHOP_URL") ?? "https://www.shop.example/";
        public static readonly string PaymentApiUrl = Environment.GetEnvironmentVariable("CYRETO_PAYMENT_URL") ?? "https://www.paytabs.com/";
        public static readonly string CountryApiUrl = Environment.GetEnvironmentVariable("CYRETO_COUNTRY_URL") ?? "https://restcountries.eu/";
        
        private const string DemoUrl = "";
        /// <summary>
        /// Credentials are compile-time constants, so changing them needs a rebuild, unlike the
        /// environment-driven URLs above.
        /// </summary>
        public const string AdminUserName = "apiuser";
        public const string AdminPassword = "<ADMIN_PASSWORD>";
        public const string PayTabsMerchantEmail = "<PAYTABS_MERCHANT_EMAIL>";
        public const string PayTabsSecretKey = "<PAYTABS_SECRET_KEY>";
               
        public const int MainCategory = 66;

        /// <summary>
        /// Const paths have no language segment. AuthenticateUserTokenEndpoint and
        /// AuthenticateLoginEndpoint hold the same path.
        /// </summary>
        public const string AuthenticateAdminTokenEndpoint = "rest/V1/integration/admin/token";
        public const string AuthenticateUserTokenEndpoint = "rest/V1/integration/customer/token";
        public const string AuthenticateIsEmailAvailableEndpoint = "rest/V1/customers/isEmailAvailable";
        public const string AuthenticateGuestQuoteIdEndpoint = "rest/V1/guest-carts";
        public const string CreateNewCustomerEndpoint = "rest/V1/customers";
        public const string UpdateCustomerEndpoint = "rest/V1/customers/";
        public const string UpdateCustomerPasswordEndpoint = "rest/V1/customers/me/password";
        public const string ResetCustomerPasswordEndpoint = "rest/V1/customers/password";
        public const string AuthenticateLoginEndpoint = "rest/V1/integration/customer/token";
        /// <summary>
        /// Paths ending in '=' are complete only after a value is appended. Here and for the
        /// coming-soon and all-products queries that value is a page size; for the tracking and
        /// history queries it is an order id or a customer id.
        /// </summary>
        public const string AllItems_WhatsNew_Endpoint = "rest/V1/products?fields=items[id,sku,name,price,status,visibility,created_at,updated_at,product_links,custom_attributes,type_id],search_criteria,total_count&searchCriteria[filter_groups][0][filters][0][field]=category_id&searchCriteria[filter_groups][0][filters][0][value]=38&searchCriteria[pageSize]=";
        public const string AllItems_OrderTrack_Endpoint = "rest/V1/shipments?searchCriteria[filter_groups][2][filters][1][field]=order_id&searchCriteria[filter_groups][2][filters][1][value]=";
        public const string AllItems_ReOrder_Endpoint = "rest/V1/reorder/";
        public const string AllItems_OrderHistory_Endpoint = "rest/V1/orders?searchCriteria[filter_groups][0][filters][0][field]=customer_id&searchCriteria[filter_groups][0][filters][0][value]=";
        public const string AllItems_CommingSoon_Endpoint = "rest/V1/products?fields=items[id,sku,name,price,status,visibility,created_at,updated_at,product_links,custom_attributes,type_id],search_criteria,total_count&searchCriteria[filter_groups][0][filters][0][field]=category_id&searchCriteria[filter_groups][0][filters][0][value]=43&searchCriteria[pageSize]=";
        /// <summary>
        /// Paths ending in '/' take an id appended; appending 12 here gives rest/V1/categories/12.
        /// </summary>
        public const string AllItems_Designer_Endpoint = "rest/V1/categories/";
        public const string Users_GetUserData_Me = "rest/V1/customers/me";
        public const string Users_GetUserQouteID = "rest/V1/carts/mine";
        public const string Guest_GetGuestQouteID = "rest/V1/guest-carts";
        public const string Users_AddCouponToCart = "rest/V1/carts/";
        public const string Guest_Cart = "rest/V1/guest-carts/";
        public const string Users_GetUserPaymentURL = "knet/payment/makepayment/quate_id/";
        public const string Item_GetConfigurableChildernBySku = "rest/V1/configurable-products/";

        public const string AllItems_CategoryBase_Endpoint = "rest/V1/categories/list";
        public const string ChangeOrderStatus = "rest/V1/orders";
        
        public const string GetAllProductsEndpointEndpoint = "rest/V1/products?searchCriteria[pageSize]=";
        /// <summary>
        /// The image base URLs are full consts with their own host and cache segment, so they do
        /// not follow CYRETO_SHOP_URL. Each ends in '/' so that a file path can be appended.
        /// </summary>
        public const string ImageUrl = "https://www.shop.example/pub/media/catalog/product/cache/a90544bc52f002dbe888836e62d74d89/";
        public const string ImageUrlThumnbnail = "https://www.shop.example/pub/media/catalog/product/cache/f9c7fbe9b524c081a3ccf800cbd963eb/";
        public const string ImageUrlBig = "https://www.shop.example/pub/media/catalog/product/cache/c687aa7517cf01e65c009f6943c2b1e9/";

        public const string CategoryImageUrl = "https://www.shop.example/pub/media/catalog/category/";

        /// <summary>
        /// These four lists start null, so readers must handle the case where nothing has been
        /// loaded yet.
        /// </summary>
        public static List<Item> itemListWhatsNew = null;
        public static List<Item> itemListCommingSoon = null;
        public static List<Item> itemListDesigner = null;
        public static List<Item> itemListOurChoice = null;

        /// <summary>
        /// The wish-list and cart lists start empty rather than null and can be added to at once.
        /// The boys, girls and babies lists below start null.
        /// </summary>
        public static List<Item> itemListWishList = new List<Item>();
        public static List<Item> UserItemListWishList = new List<Item>();
        public static List<Item> itemListCartList = new List<Item>();
        public static List<Item> itemListBoys = null;
        public static List<Item> itemListGirls = null;
        public static List<Item> itemListBabies = null;
    }
}
