/*
 * Pairs one ShoppingCartItem with the UserId it belongs to.
 */
namespace CyreTo.Models
{
    public class UserShoppingCartItem
    {
        public string UserId { get; set; }

        public ShoppingCartItem ShoppingCartItem { get; set; }

    }
}
