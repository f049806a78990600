/*
 * Data shapes for the store's REST calls: cart lines and totals, CMS pages, categories, customers,
 * orders with their shipments and tracks, shipping and billing addresses, and payment methods. The
 * types only hold properties and contain no logic; callers fill them directly or a serializer
 * fills them. The lowercase, underscore names are the field names as sent and received, so a
 * name-based mapping binds them without attributes. Several RootObject types hold their payload
 * under one property, such as cartItem, customer or addressInformation, which becomes the outer
 * key of the body. Some classes inherit from another and add nothing, which gives one shape a
 * second name for another call.
 */
using System.Collections.Generic;
namespace CyreTo.MagentoModels
{
    public class BoleanResult
    {
        public bool Result { get; set; }
    }

    /// <summary>
    /// A line to put in a cart: the product sku, its quantity and the quote_id of the target cart.
    /// GetUserCartItemsResult extends it with the id, name and price the store assigns.
    /// </summary>
    public class CartItem
    {
        public string sku { get; set; }
        /// <summary>
        /// An int here, while Item_Total.qty and Item3.qty_ordered are doubles, so only whole
        /// quantities fit.
        /// </summary>
        public int qty { get; set; }
        /// <summary>
        /// A string here, while PaymentMethodRootObject.cart_id is an int, so moving between the
        /// two needs a conversion.
        /// </summary>
        public string quote_id { get; set; }



    }

    /// <summary>
    /// Nests the line under cartItem, the outer key of the add-to-cart body.
    /// </summary>
    public class CartItemRootObject
    {
        public CartItem cartItem { get; set; }
    }


    public class UserPaymentURLResult
    {
        public string url { get; set; }
    }
    /// <summary>
    /// One line of the cart totals. Every amount has a plain and a base_ form, matching the quote
    /// and base currency codes that CartTotalRootObject carries.
    /// </summary>
    public class Item_Total
    {
        /// <summary>
        /// A double here but an int on GetUserCartItemsResult, so matching a totals line to a cart
        /// line needs a cast.
        /// </summary>
        public double item_id { get; set; }
        public double price { get; set; }
        public double base_price { get; set; }
        public double qty { get; set; }
        public double row_total { get; set; }
        public double base_row_total { get; set; }
        public double row_total_with_discount { get; set; }
        public double tax_amount { get; set; }
        public double base_tax_amount { get; set; }
        public double tax_percent { get; set; }
        public double discount_amount { get; set; }
        public double base_discount_amount { get; set; }
        public double discount_percent { get; set; }
        public double price_incl_tax { get; set; }
        public double base_price_incl_tax { get; set; }
        public double row_total_incl_tax { get; set; }
        public double base_row_total_incl_tax { get; set; }
        public string options { get; set; }
        public string name { get; set; }
    }
    public class CartTotalExtensionAttributes
    {
        /// <summary>
        /// Typed as object, so each entry keeps whatever untyped form the serializer produces and
        /// must be cast before use.
        /// </summary>
        public List<object> tax_grandtotal_details { get; set; }
    }

    public class CartTotalTotalSegment
    {
        public string code { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Nullable, so a segment that is sent without an amount, or with null, keeps null instead
        /// of 0.
        /// </summary>
        public double? value { get; set; }
        public CartTotalExtensionAttributes extension_attributes { get; set; }
        public string area { get; set; }
    }

    public class CartTotalRootObject
    {
        public double grand_total { get; set; }
        public double base_grand_total { get; set; }
        public double subtotal { get; set; }
        public double base_subtotal { get; set; }
        public double discount_amount { get; set; }
        public double base_discount_amount { get; set; }
        public double subtotal_with_discount { get; set; }
        public double base_subtotal_with_discount { get; set; }
        public double shipping_amount { get; set; }
        public double base_shipping_amount { get; set; }
        public double shipping_discount_amount { get; set; }
        public double base_shipping_discount_amount { get; set; }
        public double tax_amount { get; set; }
        public double base_tax_amount { get; set; }
        /// <summary>
        /// Left untyped, so its content must be cast before it is read.
        /// </summary>
        public object weee_tax_applied_amount { get; set; }
        public double shipping_tax_amount { get; set; }
        public double base_shipping_tax_amount { get; set; }
        public double subtotal_incl_tax { get; set; }
        public double shipping_incl_tax { get; set; }
        public double base_shipping_incl_tax { get; set; }
        public string base_currency_code { get; set; }
        public string quote_currency_code { get; set; }
        public double items_qty { get; set; }
        /// <summary>
        /// Read as CartItem, so only sku, qty and quote_id bind for each line.
        /// </summary>
        public List<CartItem> items { get; set; }
        public List<CartTotalTotalSegment> total_segments { get; set; }
    }
    /// <summary>
    /// creation_time, update_time and sort_order are kept as strings, so a date or number
    /// comparison needs parsing first.
    /// </summary>
    public class HtmlContentPage
    {
        public int id { get; set; }
        public string identifier { get; set; }
        public string title { get; set; }
        public string page_layout { get; set; }
        public string meta_keywords { get; set; }
        public string meta_description { get; set; }
        public string content_heading { get; set; }
        public string content { get; set; }
        public string creation_time { get; set; }
        public string update_time { get; set; }
        public string sort_order { get; set; }
        public string layout_update_xml { get; set; }
        public string custom_theme { get; set; }
        public string custom_root_template { get; set; }
        public string custom_layout_update_xml { get; set; }
        public bool active { get; set; }
    }
    /// <summary>
    /// Total has no properties, so nothing sent under total is kept.
    /// </summary>
    public class Shipping
    {
        public Address2 address { get; set; }
        public string method { get; set; }
        public Total total { get; set; }
    }
    /// <summary>
    /// Reached through Item5.extension_attributes.shipping_assignments; its shipping.address holds
    /// the delivery address of an order.
    /// </summary>
    public class ShippingAssignment
    {
        public Shipping shipping { get; set; }
        public List<Item3> items { get; set; }
    }
    public class ExtensionAttributes2
    {
        public List<ShippingAssignment> shipping_assignments { get; set; }
    }
    /// <summary>
    /// Filter2 and FilterGroup2 match Filter and FilterGroup field for field, but they are separate
    /// types and cannot be assigned to one another.
    /// </summary>
    public class Filter2
    {
        public string field { get; set; }
        public string value { get; set; }
        public string condition_type { get; set; }
    }

    public class FilterGroup2
    {
        public List<Filter2> filters { get; set; }
    }

    /// <summary>
    /// This SearchCriteria is a different type from CyreTo.Models.SearchCriteria; code that
    /// imports both namespaces needs to qualify the name.
    /// </summary>
    public class SearchCriteria
    {
        public List<FilterGroup2> filter_groups { get; set; }
    }
    /// <summary>
    /// A page of orders together with the criteria used to query them; total_count is the number
    /// the store reports, and it is not computed from items.
    /// </summary>
    public class OrderHistoryResult
    {
        public List<Item5> items { get; set; }
        public SearchCriteria search_criteria { get; set; }
        public int total_count { get; set; }
    }

    /// <summary>
    /// value is a string for most codes and a JSON array for category_ids.
    /// </summary>
    public class CustomAttributeChild
    {
        public string attribute_code { get; set; }
        public object value { get; set; }
    }
    /// <summary>
    /// The filter type used in SearchCriteriaChild, which describes a category query.
    /// </summary>
    public class Filter
    {
        public string field { get; set; }
        public string value { get; set; }
        public string condition_type { get; set; }
    }

    public class FilterGroup
    {
        public List<Filter> filters { get; set; }
    }

    public class SearchCriteriaChild
    {
        public List<FilterGroup> filter_groups { get; set; }
    }


    /// <summary>
    /// Result of a category list query: the categories in items, the criteria echoed back, and the
    /// store's total_count.
    /// </summary>
    public class ParentChildCategoryRootObiect
    {
        public List<ItemChild> items { get; set; }
        public SearchCriteriaChild search_criteria { get; set; }
        public int total_count { get; set; }

        /// <summary>
        /// ItemId does not follow the underscore naming of the fields around it.
        /// </summary>
        public int ItemId { get; set; }
    }

    /// <summary>
    /// A payment option; code identifies it and title is the display text. The same type is the
    /// paymentMethod sent with the payment information (po_number, method, additional_data,
    /// extension_attributes).
    /// </summary>
    public class PaymentMethod
    {
        public string code { get; set; }
        public string title { get; set; }
        public string po_number { get; set; }
        public string method { get; set; }
        public List<string> additional_data { get; set; }
        public ExtensionAttributes3 extension_attributes { get; set; }
    }

    /// <summary>
    /// Holds the ids of the terms agreements that accompany a payment.
    /// </summary>
    public class ExtensionAttributes3
    {
        public List<string> agreement_ids { get; set; }
    }

    /// <summary>
    /// Body that sends the payer's email together with the chosen paymentMethod.
    /// </summary>
    public class PaymentInformationRootObject
    {
        public string email { get; set; }
        public PaymentMethod paymentMethod { get; set; }
    }

    /// <summary>
    /// Body of the knet payment call; only method is set on its payment method.
    /// </summary>
    public class PaymentMethodRootObject
    {
        /// <summary>
        /// An int, while CartItem.quote_id is a string.
        /// </summary>
        public int cart_id { get; set; }
        public PaymentMethod3 paymentMethod { get; set; }
    }

    /// <summary>
    /// Adds nothing to PaymentMethod; it only gives the knet body its own type name.
    /// </summary>
    public class PaymentMethod3 : PaymentMethod
    {
    }

    /// <summary>
    /// Body of a password reset call; websiteId is camelCase, unlike most names in this file.
    /// </summary>
    public class ResetCustomerPassword
    {
        public string email { get; set; }
        public string template { get; set; }
        public int websiteId { get; set; }
    }

    /// <summary>
    /// The customer of customers/me, read, changed and sent back whole under "customer".
    /// </summary>
    public class Customer
    {
        public int id { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        /// <summary>
        /// default_billing and default_shipping are strings, while id is an int.
        /// </summary>
        public string default_billing { get; set; }
        public string default_shipping { get; set; }
        /// <summary>
        /// Inside CyreTo.MagentoModels, Models resolves to CyreTo.Models, so customer addresses use
        /// that namespace's Address type, not Address2 or ShippingAddress2 from this file.
        /// </summary>
        public List<Models.Address> addresses { get; set; }
        public CustomerExtensionAttributes extension_attributes { get; set; }
    }

    public class CustomerExtensionAttributes
    {
        /// <summary>
        /// A bool, so a customer read without this flag holds false and sends false when the whole
        /// customer goes back.
        /// </summary>
        public bool is_subscribed { get; set; }
    }

    public class CustomerRootObject
    {
        public Customer customer { get; set; }
    }

    /// <summary>
    /// A cart line as the store returns it; item_id is what update and delete address.
    /// </summary>
    public class GetUserCartItemsResult : CartItem
    {
        public int item_id { get; set; }
        public string name { get; set; }
        public double price { get; set; }
    }

    /// <summary>
    /// Same shape as GetUserCartItemsResult, under its own name for the answer to an add.
    /// </summary>
    public class AddCartItemResult : GetUserCartItemsResult
    {
    }

    /// <summary>
    /// A category of categories/list; children lists the child ids, empty for a leaf.
    /// </summary>
    public class ItemChild
    {
        public int id { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public int position { get; set; }
        /// <summary>
        /// Kept as one string, so the ids have to be split out before they can be used as numbers.
        /// </summary>
        public string children { get; set; }
        /// <summary>
        /// Each value must be checked for its type before use, as CustomAttributeChild notes.
        /// </summary>
        public List<CustomAttributeChild> custom_attributes { get; set; }
    }

    /// <summary>
    /// An order of GET orders.
    /// </summary>
    public class Item5
    {
        /// <summary>
        /// entity_id is the numeric key of the order; increment_id is a separate string number.
        /// </summary>
        public int entity_id { get; set; }
        public string increment_id { get; set; }
        public string status { get; set; }
        public string updated_at { get; set; }
        public double base_grand_total { get; set; }
        public double base_subtotal { get; set; }
        public double base_shipping_amount { get; set; }
        public string base_currency_code { get; set; }
        public List<Item3> items { get; set; }
        public Payment payment { get; set; }
        /// <summary>
        /// The path to the order's delivery address and shipping method runs through
        /// shipping_assignments here.
        /// </summary>
        public ExtensionAttributes2 extension_attributes { get; set; }
    }

    public class Payment
    {
        public string method { get; set; }
    }

    /// <summary>
    /// An order line.
    /// </summary>
    public class Item3
    {
        /// <summary>
        /// order_id ties the line to Item5.entity_id.
        /// </summary>
        public int order_id { get; set; }
        public string name { get; set; }
        public double qty_ordered { get; set; }
        public double row_total { get; set; }
    }

    public class Address2
    {
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Each entry is one street line.
        /// </summary>
        public List<string> street { get; set; }
        public string city { get; set; }
        public string telephone { get; set; }
    }

    /// <summary>
    /// Has no properties, so it binds nothing.
    /// </summary>
    public class Total
    {
    }

    /// <summary>
    /// The shipments of an order, each with its carrier tracks.
    /// </summary>
    public class OrderTrackResult
    {
        public List<Shipment> items { get; set; }
    }

    public class Shipment
    {
        public List<Track> tracks { get; set; }
    }

    public class Track
    {
        public string carrier_code { get; set; }
        public string track_number { get; set; }
    }

    /// <summary>
    /// One shipping option for a cart. Its carrier_code and method_code are strings of the kind
    /// AddressInformation2 sends as shipping_carrier_code and shipping_method_code.
    /// </summary>
    public class ShippingMethodResult
    {
        public string carrier_code { get; set; }
        public string method_code { get; set; }
        public string carrier_title { get; set; }
        public string method_title { get; set; }
        public double amount { get; set; }
    }

    /// <summary>
    /// The answer to the shipping information: the payment methods and totals of the cart.
    /// </summary>
    public class ShippingInformationRootObject
    {
        /// <summary>
        /// Reuses PaymentMethod, so only code and title are expected to be filled here; the payment
        /// fields stay null.
        /// </summary>
        public List<PaymentMethod> payment_methods { get; set; }
        public CartTotalRootObject totals { get; set; }
    }

    /// <summary>
    /// Body that sets a cart's billing address; useForShipping is sent as true or false.
    /// </summary>
    public class BillingInformationRootObject
    {
        public BillingAddress2 address { get; set; }
        public bool useForShipping { get; set; }
    }

    /// <summary>
    /// Reuses every field of ShippingAddress2 and adds customer_id, which stays 0 unless it is set.
    /// </summary>
    public class BillingAddress2 : ShippingAddress2
    {
        public int customer_id { get; set; }
    }

    public class ShippingAddressRootObject2
    {
        /// <summary>
        /// Nests the address and chosen method under addressInformation, the outer key of the body.
        /// </summary>
        public AddressInformation2 addressInformation { get; set; }
    }

    public class AddressInformation2
    {
        public ShippingAddress2 shipping_address { get; set; }
        public string shipping_method_code { get; set; }
        public string shipping_carrier_code { get; set; }
    }

    /// <summary>
    /// A cart address under the store's field names.
    /// </summary>
    public class ShippingAddress2
    {
        public string region { get; set; }
        /// <summary>
        /// region is the name, region_code the code and region_id the numeric id; an unset
        /// region_id goes out as 0.
        /// </summary>
        public int region_id { get; set; }
        public string region_code { get; set; }
        public string country_id { get; set; }
        public List<string> street { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string telephone { get; set; }
        /// <summary>
        /// An int rather than a bool, so it travels as a number such as 1 or 0.
        /// </summary>
        public int same_as_billing { get; set; }
    }
}
