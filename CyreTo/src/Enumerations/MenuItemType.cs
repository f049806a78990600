/*
 * Lists five menu entries, numbered 0 through 4 in declaration order.
 */
namespace CyreTo.Enumerations
{
    public enum MenuItemType
    {
        Home,
        Pies,
        ShoppingCart,
        Contact,
        Logout
    }
}
