namespace CyreTo.Models
{
    /// <summary>
    /// Body that adds a bundle (lens) product to the cart.
    /// </summary>
    public class AddToCartBundle
    {
    }

    /// <summary>
    /// The cart item the store answers with, as for any other add.
    /// </summary>
    public class AddToCartBundleResult : MagentoModels.AddCartItemResult
    {
    }
}
