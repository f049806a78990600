// Stand-in for Magento 2's quote and checkout REST calls: guest carts (masked ids) and customer
// carts (carts/mine), items with stock checks, totals, coupons, billing address, shipping methods
// and information, payment methods, and payment-information that places the order.
using System.Text.Json.Nodes;

namespace ShopServer;

public static class CartApi
{
    public static void Register()
    {
        Router.Add("POST", "V1/guest-carts", Auth.None, r => Res.Json(r.Store.NewCart(null).Masked));
        Router.Add("POST", "V1/carts/mine", Auth.Customer, r => Res.Json(r.Store.CustomerCart(r.Customer).Id));
        Router.Add("GET", "V1/carts/mine", Auth.Customer, r => Res.Json(Cart(r, r.Store.CustomerCart(r.Customer))));
        Router.Add("GET", "V1/guest-carts/{cart}", Auth.None, r => Res.Json(Cart(r, Guest(r))));
        // the same calls on a guest cart, on the customer's cart and (admin) on a cart by id
        foreach (var (prefix, auth, find) in new (string, Auth, Func<Req, Cart>)[]
                 {
                     ("V1/guest-carts/{cart}", Auth.None, Guest),
                     ("V1/carts/mine", Auth.Customer, r => r.Store.CustomerCart(r.Customer)),
                     ("V1/carts/{cart}", Auth.Admin, ById)
                 })
        {
            Router.Add("GET", prefix + "/items", auth, r => Res.Json(Items(r, find(r))));
            Router.Add("POST", prefix + "/items", auth, r => AddItem(r, find(r)));
            Router.Add("PUT", prefix + "/items/{item}", auth, r => UpdateItem(r, find(r)));
            Router.Add("DELETE", prefix + "/items/{item}", auth, r => DeleteItem(r, find(r)));
            Router.Add("GET", prefix + "/totals", auth, r => Res.Json(Totals(r, find(r))));
            Router.Add("PUT", prefix + "/coupons/{code}", auth, r => SetCoupon(r, find(r)));
            Router.Add("DELETE", prefix + "/coupons", auth, r => { find(r).Coupon = null; return Res.Raw("true"); });
            Router.Add("POST", prefix + "/billing-address", auth, r => SetBilling(r, find(r)));
            Router.Add("GET", prefix + "/shipping-methods", auth, r => ShippingMethods(r, find(r)));
            Router.Add("POST", prefix + "/shipping-information", auth, r => SetShipping(r, find(r)));
            Router.Add("GET", prefix + "/payment-methods", auth, r =>
            {
                if (auth == Auth.Admin) ById(r, false); else find(r);
                return Res.Json(PaymentMethods(r.Store));
            });
            Router.Add("POST", prefix + "/payment-information", auth, r => PlaceOrder(r, find(r)));
        }
    }

    private static Cart Guest(Req r) => r.Store.GuestCart(r["cart"]);

    /// <summary>An admin path takes a numeric quote id or (as the app sends it) a masked guest id;
    /// payment methods are listed for a closed quote too.</summary>
    private static Cart ById(Req r) => ById(r, true);

    private static Cart ById(Req r, bool active)
    {
        string id = r["cart"];
        var cart = r.Store.Carts.FirstOrDefault(c => c.Id.ToString() == id || c.Masked == id)
                   ?? (id.All(char.IsDigit) ? null : r.Store.GuestCart(id));
        if (cart == null || active && !cart.Active)
        {
            throw ApiError.NoSuchEntity("cartId", id);
        }
        return cart;
    }

    private static string QuoteId(Cart cart) => cart.Masked ?? cart.Id.ToString();

    private static JsonObject Cart(Req r, Cart cart)
    {
        // is_virtual is fixed at false here, even for a cart that store.IsVirtual treats as
        // virtual; Magento reports true when every item is virtual.
        var o = new JsonObject
        {
            ["id"] = cart.Id,
            ["created_at"] = cart.Created,
            ["updated_at"] = cart.Updated,
            ["is_active"] = cart.Active,
            ["is_virtual"] = false,
            ["items"] = Items(r, cart),
            ["items_count"] = cart.Items.Count,
            ["items_qty"] = cart.Items.Sum(l => l.Qty),
            ["customer"] = cart.CustomerId == null
                ? new JsonObject { ["email"] = null, ["firstname"] = null, ["lastname"] = null }
                : CustomerApi.Customer(r.Store, r.Store.Customers.First(c => c.Id == cart.CustomerId)),
            ["customer_is_guest"] = cart.CustomerId == null,
            ["currency"] = new JsonObject { ["base_currency_code"] = r.Store.Currency, ["quote_currency_code"] = r.Store.Currency },
            ["store_id"] = r.Ar ? 2 : 1
        };
        if (cart.Billing != null)
        {
            o["billing_address"] = QuoteAddress(r.Store, cart.Billing, "billing");
        }
        return o;
    }

    private static JsonArray Items(Req r, Cart cart) => J.Arr(cart.Items, l => Item(r, cart, l));

    private static JsonObject Item(Req r, Cart cart, CartLine line)
    {
        var p = r.Store.ProductBySku(line.Sku);
        var o = new JsonObject
        {
            ["item_id"] = line.ItemId,
            ["sku"] = line.Sku,
            ["qty"] = line.Qty,
            ["name"] = p.NameIn(r.Ar),
            ["price"] = r.Store.LinePrice(line),
            ["product_type"] = p.Type,
            ["quote_id"] = QuoteId(cart)
        };
        if (line.Bundle != null)
        {
            o["product_option"] = new JsonObject
            {
                ["extension_attributes"] = new JsonObject
                {
                    ["bundle_options"] = J.Arr(line.Bundle, b => new JsonObject
                    {
                        ["option_id"] = b.OptionId,
                        ["option_qty"] = b.Qty,
                        ["option_selections"] = new JsonArray(b.Selections.Select(s => (JsonNode)s).ToArray())
                    })
                }
            };
        }
        return o;
    }

    private static CartLine Line(Cart cart, string itemId) =>
        cart.Items.FirstOrDefault(l => l.ItemId.ToString() == itemId)
        ?? throw ApiError.NotFound("The %1 Cart doesn't contain the %2 item.", QuoteId(cart), itemId);

    /// <summary>Adds a product (same sku and bundle choices: the quantities add up), checking stock.</summary>
    public static CartLine Add(Store store, Cart cart, string sku, int qty, List<BundleChoice> bundle)
    {
        var p = CatalogApi.FindProduct(store, sku);
        if (qty <= 0)
        {
            throw ApiError.Bad("The product quantity should be greater than 0");
        }
        // A configurable product is always refused, since no configurable_item_options are read;
        // Magento accepts one whose options are chosen in the request.
        if (p.Type == "configurable")
        {
            throw ApiError.Bad("You need to choose options for your item.");
        }
        if (p.Type == "bundle")
        {
            if (bundle == null || bundle.Count == 0)
            {
                throw ApiError.Bad("Please specify product option(s).");
            }
            // Every option of the bundle needs a non-empty selection drawn from that option's
            // links; Magento insists only on options marked required.
            if (p.Options.Any(o => !bundle.Any(b => b.OptionId == o.Id && b.Selections.Count > 0 && b.Selections.All(s => o.Links.Any(l => l.Id == s)))))
            {
                throw ApiError.Bad("Please select all required options.");
            }
        }
        else
        {
            bundle = null;
        }
        var line = cart.Items.FirstOrDefault(l => l.Sku == p.Sku && Key(l.Bundle) == Key(bundle));
        CheckStock(store, p, (line?.Qty ?? 0) + qty, bundle);
        if (line == null)
        {
            line = new CartLine { ItemId = store.NextId(), Sku = p.Sku, Bundle = bundle };
            cart.Items.Add(line);
        }
        line.Qty += qty;
        cart.Updated = Store.Now;
        return line;
    }

    private static string Key(List<BundleChoice> bundle) =>
        bundle == null ? "" : string.Join(";", bundle.OrderBy(b => b.OptionId).Select(b => b.OptionId + ":" + string.Join(",", b.Selections.OrderBy(s => s))));

    private static void CheckStock(Store store, Product p, int qty, List<BundleChoice> bundle)
    {
        foreach (var (product, taken) in store.StockTaken(p, qty, bundle))
        {
            if (product.Qty <= 0)
            {
                throw ApiError.Bad("Product that you are trying to add is not available.");
            }
            if (product.Qty < taken)
            {
                throw ApiError.Bad("The requested qty is not available");
            }
        }
    }

    private static Res AddItem(Req r, Cart cart)
    {
        var item = r.Body?["cartItem"] ?? throw ApiError.Bad("\"%fieldName\" is required. Enter and try again.", "cartItem");
        List<BundleChoice> bundle = null;
        if (item["product_option"]?["extension_attributes"]?["bundle_options"] is JsonArray options)
        {
            bundle = options.Select(o => new BundleChoice
            {
                OptionId = J.Int(o?["option_id"]),
                Qty = Math.Max(1, J.Int(o?["option_qty"])),
                Selections = (o?["option_selections"] as JsonArray ?? new JsonArray()).Select(J.Int).ToList()
            }).ToList();
        }
        var line = Add(r.Store, cart, J.Str(item["sku"]), J.Int(item["qty"]), bundle);
        return Res.Json(Item(r, cart, line));
    }

    private static Res UpdateItem(Req r, Cart cart)
    {
        var line = Line(cart, r["item"]);
        int qty = J.Int(r.Body?["cartItem"]?["qty"]);
        if (qty <= 0)
        {
            throw ApiError.Bad("The product quantity should be greater than 0");
        }
        var p = r.Store.ProductBySku(line.Sku);
        CheckStock(r.Store, p, qty, line.Bundle);
        line.Qty = qty;
        cart.Updated = Store.Now;
        return Res.Json(Item(r, cart, line));
    }

    private static Res DeleteItem(Req r, Cart cart)
    {
        cart.Items.Remove(Line(cart, r["item"]));
        cart.Updated = Store.Now;
        return Res.Raw("true");
    }

    private static Res SetCoupon(Req r, Cart cart)
    {
        if (cart.Items.Count == 0)
        {
            throw ApiError.NotFound("The \"%1\" Cart doesn't contain products.", QuoteId(cart));
        }
        var coupon = r.Store.CouponByCode(r["code"])
                     ?? throw ApiError.NotFound("The coupon code isn't valid. Verify the code and try again.");
        cart.Coupon = coupon.Code;
        return Res.Raw("true");
    }

    public static JsonObject Totals(Req r, Cart cart)
    {
        var store = r.Store;
        var (sub, discount, ship, grand) = store.Totals(cart);
        var rate = store.RateOf(cart);
        var segments = new JsonArray
        {
            new JsonObject { ["code"] = "subtotal", ["title"] = "Subtotal", ["value"] = sub },
            new JsonObject
            {
                ["code"] = "shipping",
                ["title"] = rate == null ? "Shipping & Handling" : "Shipping & Handling (" + rate.Title + ")",
                ["value"] = ship
            }
        };
        if (discount != 0)
        {
            segments.Add(new JsonObject { ["code"] = "discount", ["title"] = "Discount (" + cart.Coupon + ")", ["value"] = discount });
        }
        // Tax is always 0 with an empty detail list, and the tax and incl_tax fields below follow
        // suit; Magento works tax out from its tax rules.
        segments.Add(new JsonObject { ["code"] = "tax", ["title"] = "Tax", ["value"] = 0, ["extension_attributes"] = new JsonObject { ["tax_grandtotal_details"] = new JsonArray() } });
        segments.Add(new JsonObject { ["code"] = "grand_total", ["title"] = "Grand Total", ["value"] = grand, ["area"] = "footer" });
        var o = new JsonObject
        {
            ["grand_total"] = grand,
            ["base_grand_total"] = grand,
            ["subtotal"] = sub,
            ["base_subtotal"] = sub,
            ["discount_amount"] = discount,
            ["base_discount_amount"] = discount,
            ["subtotal_with_discount"] = Math.Round(sub + discount, 2),
            ["base_subtotal_with_discount"] = Math.Round(sub + discount, 2),
            ["shipping_amount"] = ship,
            ["base_shipping_amount"] = ship,
            ["shipping_discount_amount"] = 0,
            ["base_shipping_discount_amount"] = 0,
            ["tax_amount"] = 0,
            ["base_tax_amount"] = 0,
            ["weee_tax_applied_amount"] = null,
            ["shipping_tax_amount"] = 0,
            ["base_shipping_tax_amount"] = 0,
            ["subtotal_incl_tax"] = sub,
            ["shipping_incl_tax"] = ship,
            ["base_shipping_incl_tax"] = ship,
            ["base_currency_code"] = store.Currency,
            ["quote_currency_code"] = store.Currency,
            ["items_qty"] = cart.Items.Sum(l => l.Qty),
            ["items"] = J.Arr(cart.Items, l =>
            {
                double price = store.LinePrice(l), row = Math.Round(price * l.Qty, 2);
                return new JsonObject
                {
                    ["item_id"] = l.ItemId,
                    ["price"] = price,
                    ["base_price"] = price,
                    ["qty"] = l.Qty,
                    ["row_total"] = row,
                    ["base_row_total"] = row,
                    ["row_total_with_discount"] = 0,
                    ["tax_amount"] = 0,
                    ["base_tax_amount"] = 0,
                    ["tax_percent"] = 0,
                    ["discount_amount"] = sub == 0 ? 0 : Math.Round(-discount * row / sub, 2),
                    ["base_discount_amount"] = sub == 0 ? 0 : Math.Round(-discount * row / sub, 2),
                    ["discount_percent"] = 0,
                    ["price_incl_tax"] = price,
                    ["base_price_incl_tax"] = price,
                    ["row_total_incl_tax"] = row,
                    ["base_row_total_incl_tax"] = row,
                    ["options"] = "[]",
                    ["weee_tax_applied_amount"] = null,
                    ["weee_tax_applied"] = null,
                    ["name"] = store.ProductBySku(l.Sku).NameIn(r.Ar)
                };
            }),
            ["total_segments"] = segments
        };
        if (cart.Coupon != null)
        {
            o["coupon_code"] = cart.Coupon;
        }
        return o;
    }

    // ---- checkout ----

    public static JsonObject QuoteAddress(Store store, Address a, string type)
    {
        var region = CustomerApi.Region(store, a);
        return new JsonObject
        {
            ["id"] = a.Id,
            ["address_type"] = type,
            ["region"] = region["region"]?.DeepClone(),
            ["region_id"] = a.RegionId,
            ["region_code"] = region["region_code"]?.DeepClone(),
            ["country_id"] = a.CountryId,
            ["street"] = new JsonArray(a.Street.Select(s => (JsonNode)s).ToArray()),
            ["telephone"] = a.Telephone,
            ["postcode"] = a.Postcode,
            ["city"] = a.City,
            ["firstname"] = a.Firstname,
            ["lastname"] = a.Lastname,
            ["email"] = a.Email
        };
    }

    private static Res SetBilling(Req r, Cart cart)
    {
        var body = r.Body;
        var address = CustomerApi.ReadAddress(r.Store, body?["address"], new Address { Id = r.Store.NextId() });
        cart.Billing = address;
        if (J.Bool(body?["useForShipping"]))
        {
            cart.Shipping = address.Copy();
            cart.Shipping.Id = r.Store.NextId();
        }
        cart.Updated = Store.Now;
        return Res.Json(address.Id);
    }

    private static Res ShippingMethods(Req r, Cart cart)
    {
        if (string.IsNullOrEmpty(cart.Shipping?.CountryId))
        {
            throw ApiError.Bad("The shipping address is missing. Set the address and try again.");
        }
        if (cart.Items.Count == 0 || r.Store.IsVirtual(cart))
        {
            return Res.Json(new JsonArray());
        }
        // Every rate in store.ShippingRates is offered as available at its fixed amount, whatever
        // the address or items; in Magento each carrier decides per address and cart.
        return Res.Json(J.Arr(r.Store.ShippingRates, rate => new JsonObject
        {
            ["carrier_code"] = rate.Carrier,
            ["method_code"] = rate.Method,
            ["carrier_title"] = rate.CarrierTitle,
            ["method_title"] = rate.MethodTitle,
            ["amount"] = rate.Amount,
            ["base_amount"] = rate.Amount,
            ["available"] = true,
            ["error_message"] = "",
            ["price_excl_tax"] = rate.Amount,
            ["price_incl_tax"] = rate.Amount
        }));
    }

    private static Res SetShipping(Req r, Cart cart)
    {
        var info = r.Body?["addressInformation"] ?? throw ApiError.Bad("\"%fieldName\" is required. Enter and try again.", "addressInformation");
        if (cart.Items.Count == 0)
        {
            throw ApiError.Bad("The shipping method can't be set for an empty cart. Add an item to cart and try again.");
        }
        string carrier = J.Str(info["shipping_carrier_code"]), method = J.Str(info["shipping_method_code"]);
        if (r.Store.Rate(carrier, method) == null)
        {
            throw ApiError.Bad("Carrier with such method not found: %1, %2", carrier ?? "", method ?? "");
        }
        cart.Shipping = CustomerApi.ReadAddress(r.Store, info["shipping_address"], new Address { Id = r.Store.NextId() });
        if (info["billing_address"] is JsonObject billing)
        {
            cart.Billing = CustomerApi.ReadAddress(r.Store, billing, new Address { Id = r.Store.NextId() });
        }
        else if (cart.Billing == null)
        {
            cart.Billing = cart.Shipping.Copy();
            cart.Billing.Id = r.Store.NextId();
        }
        cart.Carrier = carrier;
        cart.Method = method;
        cart.Updated = Store.Now;
        return Res.Json(new JsonObject { ["payment_methods"] = PaymentMethods(r.Store), ["totals"] = Totals(r, cart) });
    }

    private static JsonArray PaymentMethods(Store store) =>
        J.Arr(store.PaymentMethods, m => new JsonObject { ["code"] = m.Code, ["title"] = m.Title });

    /// <summary>payment-information: checks the quote, creates the order, takes the stock, closes the quote.</summary>
    private static Res PlaceOrder(Req r, Cart cart)
    {
        var store = r.Store;
        var body = r.Body;
        string code = J.Str(body?["paymentMethod"]?["method"]);
        var payment = store.PaymentMethods.FirstOrDefault(m => m.Code == code)
                      ?? throw ApiError.Bad("The requested Payment Method is not available.");
        if (body?["billingAddress"] is JsonObject billing)
        {
            cart.Billing = CustomerApi.ReadAddress(store, billing, new Address { Id = store.NextId() });
        }
        if (cart.Items.Count == 0)
        {
            throw ApiError.Bad("A server error stopped your order from being placed. Please try to place your order again.");
        }
        Check(store, cart.Billing, "Please check the billing address information. ");
        bool isVirtual = store.IsVirtual(cart);
        var rate = store.RateOf(cart);
        if (!isVirtual)
        {
            Check(store, cart.Shipping, "Please check the shipping address information. ");
            if (rate == null)
            {
                throw ApiError.Bad("The shipping method is missing. Select the shipping method and try again.");
            }
        }
        var customer = store.Customers.FirstOrDefault(c => c.Id == cart.CustomerId);
        string email = customer?.Email ?? J.Str(body?["email"]) ?? cart.Billing.Email ?? cart.Shipping?.Email;
        if (string.IsNullOrWhiteSpace(email))
        {
            throw CustomerApi.Required("email");
        }
        foreach (var line in cart.Items)
        {
            try
            {
                CheckStock(store, store.ProductBySku(line.Sku), line.Qty, line.Bundle);
            }
            catch (ApiError)
            {
                throw ApiError.Bad("Not all of your products are available in the requested quantity.");
            }
        }
        var (sub, discount, ship, grand) = store.Totals(cart);
        // No payment is authorized or captured and no invoice is made: an online method only
        // leaves the order at pending_payment, unlike Magento, where the payment method's own
        // processing runs when the order is placed.
        var order = new Order
        {
            Id = store.Orders.Count == 0 ? 1 : store.Orders.Max(o => o.Id) + 1,
            CustomerId = cart.CustomerId,
            Email = email,
            Firstname = customer?.Firstname ?? cart.Billing.Firstname,
            Lastname = customer?.Lastname ?? cart.Billing.Lastname,
            Status = payment.Online ? "pending_payment" : "pending",
            Created = Store.Now,
            Ar = r.Ar,
            Subtotal = sub,
            Discount = discount,
            ShippingAmount = ship,
            GrandTotal = grand,
            Coupon = cart.Coupon,
            Billing = cart.Billing.Copy(),
            Shipping = isVirtual ? null : cart.Shipping.Copy(),
            ShippingMethod = rate?.Code,
            ShippingTitle = rate?.Title,
            Payment = payment.Code
        };
        order.Updated = order.Created;
        foreach (var line in cart.Items)
        {
            var p = store.ProductBySku(line.Sku);
            order.Lines.Add(new OrderLine
            {
                ItemId = store.NextId(), Sku = p.Sku, Name = p.NameIn(r.Ar), Type = p.Type, ProductId = p.Id,
                Qty = line.Qty, Price = store.LinePrice(line), Bundle = line.Bundle
            });
            foreach (var (product, taken) in store.StockTaken(p, line.Qty, line.Bundle))
            {
                product.Qty -= taken;
            }
        }
        order.History.Add(new StatusEntry { Id = store.NextId(), Status = order.Status, Created = order.Created });
        store.Orders.Add(order);
        cart.Active = false;
        return Res.Json(order.Id.ToString());
    }

    /// <summary>Validates a quote address (a missing one lacks its first name) for the order.</summary>
    private static void Check(Store store, Address address, string prefix)
    {
        try
        {
            CustomerApi.Validate(store, address ?? new Address());
        }
        catch (ApiError e)
        {
            throw ApiError.Bad(prefix + e.Text);
        }
    }
}
