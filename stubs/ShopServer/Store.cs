// Stand-in for the Magento 2 store's database: the catalogue, customers, carts (quotes), orders,
// shipments and gateway payments, in memory, seeded from seed.json, and the rules of prices,
// totals and stock. Tests reach it through Server.Store (set the app-version rows, mark a PayTabs
// payment paid, set a product's stock, ...).
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ShopServer;

public sealed class Category
{
    public int Id { get; set; }
    public int Parent { get; set; }
    public string Name { get; set; }
    public string Ar { get; set; }
    public int Pos { get; set; }
    public string Image { get; set; }
    public bool Active { get; set; } = true;
}

public sealed class BundleLink
{
    public int Id { get; set; }
    public string Sku { get; set; }
    public bool Default { get; set; }
    public double Price { get; set; }
}

public sealed class BundleOption
{
    public int Id { get; set; }
    public string Title { get; set; }
    public List<BundleLink> Links { get; set; } = new();
}

public sealed class Product
{
    public int Id { get; set; }
    public string Sku { get; set; }
    public string Type { get; set; } = "simple";
    public string Name { get; set; }
    public string Ar { get; set; }
    public double Price { get; set; }
    public int Qty { get; set; }
    public int Visibility { get; set; } = 4;
    public List<int> Cats { get; set; } = new();
    public string Image { get; set; }
    public List<string> Gallery { get; set; } = new();
    public string Created { get; set; } = "2024-01-01 09:00:00";
    public string Short { get; set; }
    public string ShortAr { get; set; }
    public string Desc { get; set; }
    public string DescAr { get; set; }
    public Dictionary<string, string> Attrs { get; set; } = new();
    public List<string> Children { get; set; } = new();
    public List<string> Related { get; set; } = new();
    public List<BundleOption> Options { get; set; } = new();

    public string NameIn(bool ar) => ar && !string.IsNullOrEmpty(Ar) ? Ar : Name;

    /// <summary>The bundle selection with this id, in any of the options.</summary>
    public BundleLink Link(int id) => Options.SelectMany(o => o.Links).FirstOrDefault(l => l.Id == id);

    /// <summary>The price a cart charges: special_price when it is set and lower.</summary>
    public double FinalPrice =>
        Attrs.TryGetValue("special_price", out var s) && double.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, out var sp) && sp > 0 && sp < Price ? sp : Price;
}

public sealed class CmsPage
{
    public int Id { get; set; }
    public string Identifier { get; set; }
    public string Title { get; set; }
    public string Content { get; set; }
}

public sealed class Region
{
    public int Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Ar { get; set; }
}

public sealed class Country
{
    public string Id { get; set; }
    public string Iso3 { get; set; }
    public string Name { get; set; }
    public string Ar { get; set; }
    public string Calling { get; set; }
    public List<Region> Regions { get; set; } = new();
}

public sealed class Address
{
    public int Id { get; set; }
    public string Prefix { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Telephone { get; set; }
    public List<string> Street { get; set; } = new();
    public string City { get; set; }
    public int RegionId { get; set; }
    public string Region { get; set; }
    public string Postcode { get; set; }
    public string CountryId { get; set; }
    public string Email { get; set; }

    public Address Copy() => (Address)MemberwiseClone();
}

public sealed class Customer
{
    public int Id { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public bool Subscribed { get; set; }
    public int? DefaultBilling { get; set; }
    public int? DefaultShipping { get; set; }
    public string Created { get; set; } = "2024-01-01 09:00:00";
    public string Updated { get; set; }
    public List<Address> Addresses { get; set; } = new();
}

public sealed class BundleChoice
{
    public int OptionId { get; set; }
    public int Qty { get; set; } = 1;
    public List<int> Selections { get; set; } = new();
}

public sealed class CartLine
{
    public int ItemId { get; set; }
    public string Sku { get; set; }
    public int Qty { get; set; }
    public List<BundleChoice> Bundle { get; set; }
}

public sealed class Cart
{
    public int Id { get; set; }
    public string Masked { get; set; }
    public int? CustomerId { get; set; }
    public bool Active { get; set; } = true;
    public string Created { get; set; }
    public string Updated { get; set; }
    public List<CartLine> Items { get; } = new();
    public Address Billing { get; set; }
    public Address Shipping { get; set; }
    public string Carrier { get; set; }
    public string Method { get; set; }
    public string Coupon { get; set; }
}

public sealed class OrderLine
{
    public int ItemId { get; set; }
    public string Sku { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public int ProductId { get; set; }
    public int Qty { get; set; }
    public double Price { get; set; }
    public List<BundleChoice> Bundle { get; set; }
}

public sealed class StatusEntry
{
    public int Id { get; set; }
    public string Comment { get; set; }
    public string Status { get; set; }
    public string Created { get; set; }
    public int Notified { get; set; }
    public int Visible { get; set; }
}

public sealed class Order
{
    public int Id { get; set; }
    public string IncrementId => Id.ToString("000000000");
    public int? CustomerId { get; set; }
    public string Email { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Status { get; set; }

    /// <summary>The state that goes with the status.</summary>
    public string State => Status switch
    {
        "pending" => "new",
        "handled" => "processing",
        _ => Status
    };

    public string Created { get; set; }
    public string Updated { get; set; }
    public bool Ar { get; set; }
    public List<OrderLine> Lines { get; set; } = new();
    public double Subtotal { get; set; }
    public double ShippingAmount { get; set; }
    public double Discount { get; set; }
    public double GrandTotal { get; set; }
    public string Coupon { get; set; }
    public Address Billing { get; set; }
    public Address Shipping { get; set; }
    public string ShippingMethod { get; set; }
    public string ShippingTitle { get; set; }
    public string Payment { get; set; }
    public List<StatusEntry> History { get; set; } = new();
}

public sealed class Track
{
    public int Id { get; set; }
    public string Carrier { get; set; }
    public string Number { get; set; }
    public string Title { get; set; }
}

public sealed class Shipment
{
    public int Id { get; set; }
    public int OrderId { get; set; }
    public string Created { get; set; }
    public List<Track> Tracks { get; set; } = new();
}

public sealed class ShippingRate
{
    public string Carrier { get; set; }
    public string Method { get; set; }
    public string CarrierTitle { get; set; }
    public string MethodTitle { get; set; }
    public double Amount { get; set; }

    /// <summary>The shipping method as an order names it: carrier_method.</summary>
    public string Code => Carrier + "_" + Method;

    public string Title => CarrierTitle + " - " + MethodTitle;
}

public sealed class PaymentOption
{
    public string Code { get; set; }
    public string Title { get; set; }
    public bool Online { get; set; }
}

public sealed class Coupon
{
    public string Code { get; set; }
    public double Percent { get; set; }
    public double Fixed { get; set; }
}

/// <summary>A PayTabs pay page: which order it pays, where the browser returns, and whether paid.</summary>
public sealed class Payment
{
    public long PId { get; set; }
    public string OrderId { get; set; }
    public string ReturnUrl { get; set; }
    public string Amount { get; set; }
    public string Currency { get; set; }
    public bool Paid { get; set; }
}

public sealed class Store
{
    public readonly object Sync = new();

    public string BaseUrl { get; internal set; } = "http://127.0.0.1/";
    public string AdminUser { get; set; }
    public string AdminPassword { get; set; }
    public string Currency { get; set; } = "SAR";
    public List<Category> Categories { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public List<CmsPage> Pages { get; set; } = new();
    public List<Country> Countries { get; set; } = new();
    public List<ShippingRate> ShippingRates { get; set; } = new();
    public List<PaymentOption> PaymentMethods { get; set; } = new();
    public List<Coupon> Coupons { get; set; } = new();
    public List<Customer> Customers { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Shipment> Shipments { get; set; } = new();
    public List<Cart> Carts { get; } = new();
    public List<Payment> Payments { get; } = new();

    private int _nextId = 1000;

    public int NextId() => ++_nextId;

    public static string Now => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

    /// <summary>A fresh store from the embedded seed.json.</summary>
    public static Store Load()
    {
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ShopServer.seed.json");
        var store = JsonSerializer.Deserialize<Store>(stream, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip
        });
        foreach (var order in store.Orders)
        {
            store.Reprice(order);
        }
        return store;
    }

    // ---- tokens: deterministic, so the app's cached tokens outlive a restart of the server; a
    // customer's token stays the same across e-mail and password changes ----

    public string AdminToken => Hash("admin:" + AdminUser + ":" + AdminPassword);

    public string TokenOf(Customer c) => Hash("customer:" + c.Id + ":" + c.Created);

    public Customer CustomerByToken(string token) =>
        string.IsNullOrEmpty(token) ? null : Customers.FirstOrDefault(c => TokenOf(c) == token);

    private static string Hash(string s) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant().Substring(0, 32);

    // ---- lookups ----

    public Product ProductBySku(string sku) => Products.FirstOrDefault(p => string.Equals(p.Sku, sku, StringComparison.OrdinalIgnoreCase));

    public Country CountryById(string id) => Countries.FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));

    public Order OrderById(int id) => Orders.FirstOrDefault(o => o.Id == id);

    /// <summary>A guest cart by masked id. Unknown ids of our own shape (32 hex digits) come back as
    /// new empty carts, so a masked id the device cached survives a restart of this server.</summary>
    public Cart GuestCart(string masked)
    {
        var cart = Carts.FirstOrDefault(c => c.Masked == masked);
        if (cart == null && masked.Length == 32 && masked.All(Uri.IsHexDigit))
        {
            cart = NewCart(null, masked);
        }
        if (cart == null || !cart.Active)
        {
            throw ApiError.NoSuchEntity("cartId", masked);
        }
        return cart;
    }

    public Cart NewCart(int? customerId, string masked = null)
    {
        var cart = new Cart
        {
            Id = NextId(),
            CustomerId = customerId,
            Masked = customerId == null ? masked ?? Guid.NewGuid().ToString("N") : null,
            Created = Now,
            Updated = Now
        };
        Carts.Add(cart);
        return cart;
    }

    /// <summary>The customer's active quote, created when there is none (POST carts/mine).</summary>
    public Cart CustomerCart(Customer c) => Carts.FirstOrDefault(x => x.CustomerId == c.Id && x.Active) ?? NewCart(c.Id);

    // ---- prices, totals and stock ----

    public double LinePrice(CartLine line)
    {
        var p = ProductBySku(line.Sku);
        double price = p?.FinalPrice ?? 0;
        foreach (var sel in (line.Bundle ?? new()).SelectMany(b => b.Selections))
        {
            price += p.Link(sel)?.Price ?? 0;
        }
        return Math.Round(price, 2);
    }

    /// <summary>A coupon by its code, in any case.</summary>
    public Coupon CouponByCode(string code) =>
        Coupons.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));

    public ShippingRate Rate(string carrier, string method) =>
        ShippingRates.FirstOrDefault(r => r.Carrier == carrier && r.Method == method);

    /// <summary>A cart of virtual products only: it takes no shipping address, method or charge.</summary>
    public bool IsVirtual(Cart cart) =>
        cart.Items.Count > 0 && cart.Items.All(l => ProductBySku(l.Sku).Type == "virtual");

    /// <summary>The shipping method a cart is charged for: none for a virtual cart.</summary>
    public ShippingRate RateOf(Cart cart) => IsVirtual(cart) ? null : Rate(cart.Carrier, cart.Method);

    /// <summary>The totals a cart shows and its order keeps.</summary>
    public (double Sub, double Discount, double Ship, double Grand) Totals(Cart cart) =>
        Totals(cart.Items.Select(l => (LinePrice(l), l.Qty)), cart.Coupon, cart.Items.Count == 0 ? 0 : RateOf(cart)?.Amount ?? 0);

    /// <summary>Subtotal, the coupon's discount (negative, at most the subtotal), shipping and grand total.</summary>
    private (double Sub, double Discount, double Ship, double Grand) Totals(IEnumerable<(double Price, int Qty)> lines, string code, double ship)
    {
        double sub = Math.Round(lines.Sum(l => l.Price * l.Qty), 2);
        var coupon = CouponByCode(code);
        double discount = coupon == null ? 0 : -Math.Round(Math.Min(sub, sub * coupon.Percent / 100 + coupon.Fixed), 2);
        return (sub, discount, ship, Math.Round(sub + discount + ship, 2));
    }

    /// <summary>What qty of a product (with these bundle choices) takes from stock: the product and
    /// each selection, per product, a product picked twice taking twice the qty.</summary>
    public List<(Product Product, int Qty)> StockTaken(Product p, int qty, List<BundleChoice> bundle)
    {
        var used = new List<Product> { p };
        used.AddRange((bundle ?? new()).SelectMany(b => b.Selections).Select(s => ProductBySku(p.Link(s).Sku)));
        return used.Where(x => x != null).GroupBy(x => x).Select(g => (g.Key, qty * g.Count())).ToList();
    }

    /// <summary>Seeded orders name only sku and qty per line: fill in names, prices and totals.</summary>
    private void Reprice(Order order)
    {
        foreach (var line in order.Lines)
        {
            var p = ProductBySku(line.Sku);
            line.ItemId = line.ItemId == 0 ? NextId() : line.ItemId;
            line.Name ??= p.NameIn(order.Ar);
            line.Type ??= p.Type;
            line.ProductId = p.Id;
            line.Price = line.Price == 0 ? p.FinalPrice : line.Price;
        }
        var rate = ShippingRates.First(r => r.Code == order.ShippingMethod);
        (order.Subtotal, order.Discount, order.ShippingAmount, order.GrandTotal) =
            Totals(order.Lines.Select(l => (l.Price, l.Qty)), order.Coupon, rate.Amount);
        order.ShippingTitle = rate.Title;
        order.Updated ??= order.Created;
        if (order.History.Count == 0)
        {
            order.History.Add(new StatusEntry { Id = NextId(), Status = order.Status, Created = order.Updated });
        }
    }

    // ---- for tests (take the lock themselves) ----

    /// <summary>Replaces the app-version rows under category 68: "ios:v", "android:v", optional "mandatory:1".</summary>
    public void SetAppVersion(string ios, string android, bool mandatory = false)
    {
        lock (Sync)
        {
            Categories.RemoveAll(c => c.Parent == 68);
            Categories.Add(new Category { Id = 880, Parent = 68, Pos = 1, Name = "ios:" + ios });
            Categories.Add(new Category { Id = 881, Parent = 68, Pos = 2, Name = "android:" + android });
            if (mandatory)
            {
                Categories.Add(new Category { Id = 882, Parent = 68, Pos = 3, Name = "mandatory:1" });
            }
        }
    }

    /// <summary>Marks a PayTabs payment paid (by p_id; the latest one when null); verify_payment then succeeds.</summary>
    public Payment MarkPaid(long? pId = null)
    {
        lock (Sync)
        {
            var payment = pId == null ? Payments.LastOrDefault() : Payments.FirstOrDefault(p => p.PId == pId);
            if (payment != null)
            {
                payment.Paid = true;
            }
            return payment;
        }
    }

    /// <summary>Sets the stock quantity of a product.</summary>
    public void SetStock(string sku, int qty)
    {
        lock (Sync)
        {
            ProductBySku(sku).Qty = qty;
        }
    }

    /// <summary>The orders of the customer with this e-mail, oldest first.</summary>
    public List<Order> OrdersOf(string email)
    {
        lock (Sync)
        {
            return Orders.Where(o => string.Equals(o.Email, email, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
