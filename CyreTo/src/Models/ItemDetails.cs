/*
 * Maps the product-detail JSON: stock quantity and state, bundle options with their product links,
 * media files and custom attributes. The members use the store's own names so the serializer can
 * bind them.
 */
using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// A product as GET products/{sku} returns it; brand is filled in by the app.
    /// </summary>
    public class ItemDetails
    {
        public string sku { get; set; }
        public string name { get; set; }
        public double price { get; set; }
        public string type_id { get; set; }
        public string brand { get; set; }
        public List<MagentoModels.CustomAttributeChild> custom_attributes { get; set; }
        public ExtensionAttributes extension_attributes { get; set; }
        public List<MediaGalleryEntry> media_gallery_entries { get; set; }
    }

    public class ExtensionAttributes
    {
        public StockItem stock_item { get; set; }
        public List<BundleProductOption> bundle_product_options { get; set; }
    }

    public class StockItem
    {
        public int qty { get; set; }
        public bool is_in_stock { get; set; }
    }

    public class BundleProductOption
    {
        public List<ProductLink> product_links { get; set; }
    }

    public class ProductLink
    {
        /// <summary>
        /// The link id arrives as a string, while AddToCartBundleOption.option_selections holds
        /// ints, so it has to be parsed before it goes into a bundle add.
        /// </summary>
        public string id { get; set; }
        public string sku { get; set; }
        public int option_id { get; set; }
        public bool is_default { get; set; }
    }

    public class MediaGalleryEntry
    {
        public string file { get; set; }
    }
}
