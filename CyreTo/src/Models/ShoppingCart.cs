/*
 * A cart with its id, the owning UserId and its lines; ShoppingCartItems stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace CyreTo.Models
{
    public class ShoppingCart
    {
        public int ShoppingCartId { get; set; }
        public string UserId { get; set; }

        public IEnumerable<ShoppingCartItem> ShoppingCartItems { get; set; }
    }
}
