/*
 * Declares ShoppingCartItem, a model class that has no members.
 */
namespace CyreTo.Models
{
    public class ShoppingCartItem
    {
    }
}
