using System.Collections.Generic;

namespace CyreTo.Models
{
    /// <summary>
    /// Body that adds a bundle (lens) product to the cart.
    /// </summary>
    public class AddToCartBundle
    {
        public AddToCartBundleItem cartItem { get; set; }
    }

    /// <summary>
    /// The cart item with the option chosen for each of the bundle's options.
    /// </summary>
    public class AddToCartBundleItem : MagentoModels.CartItem
    {
        public AddToCartBundleProductOption product_option { get; set; }
    }

    public class AddToCartBundleProductOption
    {
        public AddToCartBundleExtensionAttributes extension_attributes { get; set; }
    }

    public class AddToCartBundleExtensionAttributes
    {
        public List<AddToCartBundleOption> bundle_options { get; set; }
    }

    /// <summary>
    /// option_selections holds the ids of the chosen product links.
    /// </summary>
    public class AddToCartBundleOption
    {
        public int option_id { get; set; }
        public int option_qty { get; set; }
        public List<int> option_selections { get; set; }
    }

    /// <summary>
    /// The cart item the store answers with, as for any other add.
    /// </summary>
    public class AddToCartBundleResult : MagentoModels.AddCartItemResult
    {
    }
}
