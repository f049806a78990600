// Stand-in for Magento 2's integration tokens and customer REST calls: admin and customer tokens,
// register, e-mail availability, password reset and change, customers/me (GET/PUT with the
// address list: kept by id, added without one, deleted when left out) and customers/{id}.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ShopServer;

public static class CustomerApi
{
    private const string SignInFailed =
        "The account sign-in was incorrect or your account is disabled temporarily. Please wait and try again later.";

    public static void Register()
    {
        Router.Add("POST", "V1/integration/admin/token", Auth.None, AdminToken);
        Router.Add("POST", "V1/integration/customer/token", Auth.None, CustomerToken);
        Router.Add("POST", "V1/customers/isEmailAvailable", Auth.None, r =>
            Res.Raw(FindByEmail(r.Store, J.Str(r.Body?["customerEmail"])) == null ? "true" : "false"));
        Router.Add("PUT", "V1/customers/password", Auth.None, ResetPassword);
        Router.Add("POST", "V1/customers", Auth.None, Create);
        Router.Add("GET", "V1/customers/me", Auth.Customer, r => Res.Json(Customer(r.Store, r.Customer)));
        Router.Add("PUT", "V1/customers/me", Auth.Customer, r => Update(r, r.Customer));
        Router.Add("PUT", "V1/customers/me/password", Auth.Customer, ChangePassword);
        Router.Add("GET", "V1/customers/{id}", Auth.Admin, r => Res.Json(Customer(r.Store, ById(r))));
        Router.Add("PUT", "V1/customers/{id}", Auth.Admin, r => Update(r, ById(r)));
    }

    private static Customer ById(Req r) =>
        r.Store.Customers.FirstOrDefault(c => c.Id.ToString() == r["id"])
        ?? throw ApiError.NoSuchEntity("customerId", r["id"]);

    private static Customer FindByEmail(Store store, string email) =>
        store.Customers.FirstOrDefault(c => string.Equals(c.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static Res AdminToken(Req r)
    {
        var body = r.Body;
        if (J.Str(body?["username"]) != r.Store.AdminUser || J.Str(body?["password"]) != r.Store.AdminPassword)
        {
            throw new ApiError(401, SignInFailed);
        }
        return Res.Json(r.Store.AdminToken);
    }

    private static Res CustomerToken(Req r)
    {
        var body = r.Body;
        var customer = FindByEmail(r.Store, J.Str(body?["username"]));
        if (customer == null || customer.Password != J.Str(body?["password"]))
        {
            throw new ApiError(401, SignInFailed);
        }
        return Res.Json(r.Store.TokenOf(customer));
    }

    private static Res Create(Req r)
    {
        var body = r.Body;
        var data = body?["customer"] ?? throw Required("customer");
        string email = J.Str(data["email"])?.Trim();
        CheckEmail(email);
        if (FindByEmail(r.Store, email) != null)
        {
            throw ApiError.Bad("A customer with the same email address already exists in an associated website.");
        }
        string password = J.Str(body["password"]);
        CheckPassword(password);
        var customer = new Customer { Id = r.Store.NextId(), Email = email, Password = password, Created = Store.Now };
        Apply(r, customer, data);
        r.Store.Customers.Add(customer);
        return Res.Json(Customer(r.Store, customer));
    }

    private static Res Update(Req r, Customer customer)
    {
        var data = r.Body?["customer"] ?? throw Required("customer");
        if (data["email"] != null)
        {
            string email = J.Str(data["email"])?.Trim();
            CheckEmail(email);
            var other = FindByEmail(r.Store, email);
            if (other != null && other != customer)
            {
                throw ApiError.Bad("A customer with the same email address already exists in an associated website.");
            }
            customer.Email = email;
        }
        Apply(r, customer, data);
        return Res.Json(Customer(r.Store, customer));
    }

    /// <summary>Names, newsletter flag, addresses and default address ids from a customer body.</summary>
    private static void Apply(Req r, Customer customer, JsonNode data)
    {
        foreach (var field in new[] { "firstname", "lastname" })
        {
            string value = J.Str(data[field])?.Trim();
            string current = field == "firstname" ? customer.Firstname : customer.Lastname;
            if (string.IsNullOrEmpty(value) && (data[field] != null || current == null))
            {
                throw Required(field);
            }
            if (!string.IsNullOrEmpty(value))
            {
                if (field == "firstname") customer.Firstname = value; else customer.Lastname = value;
            }
        }
        var subscribed = data["extension_attributes"]?["is_subscribed"];
        if (subscribed != null)
        {
            customer.Subscribed = J.Bool(subscribed);
        }
        if (data["addresses"] is JsonArray list)
        {
            var kept = new List<Address>();
            foreach (var node in list)
            {
                int id = J.Int(node?["id"]);
                var existing = customer.Addresses.FirstOrDefault(a => a.Id == id);
                if (id > 0 && existing == null)
                {
                    throw ApiError.NoSuchEntity("addressId", id.ToString());
                }
                var address = ReadAddress(r.Store, node, existing?.Copy() ?? new Address { Id = r.Store.NextId() });
                Validate(r.Store, address);
                kept.Add(address);
                if (J.Bool(node["default_billing"])) customer.DefaultBilling = address.Id;
                if (J.Bool(node["default_shipping"])) customer.DefaultShipping = address.Id;
            }
            customer.Addresses = kept;
        }
        int billing = J.Int(data["default_billing"]), shipping = J.Int(data["default_shipping"]);
        if (customer.Addresses.Any(a => a.Id == billing)) customer.DefaultBilling = billing;
        if (customer.Addresses.Any(a => a.Id == shipping)) customer.DefaultShipping = shipping;
        if (!customer.Addresses.Any(a => a.Id == customer.DefaultBilling)) customer.DefaultBilling = null;
        if (!customer.Addresses.Any(a => a.Id == customer.DefaultShipping)) customer.DefaultShipping = null;
        customer.Updated = Store.Now;
    }

    private static Res ResetPassword(Req r)
    {
        var body = r.Body;
        string email = J.Str(body?["email"]);
        string template = J.Str(body?["template"]);
        if (template != "email_reset" && template != "email_reminder")
        {
            throw ApiError.Bad("Invalid value of \"%value\" provided for the %fieldName field.", template ?? "", "template");
        }
        if (FindByEmail(r.Store, email) == null)
        {
            throw ApiError.NotFound("No such entity with %fieldName = %fieldValue, %field2Name = %field2Value", "email", email ?? "", "websiteId", "1");
        }
        return Res.Raw("true");
    }

    private static Res ChangePassword(Req r)
    {
        var body = r.Body;
        if (J.Str(body?["currentPassword"]) != r.Customer.Password)
        {
            throw new ApiError(401, "The password doesn't match this account. Verify the password and try again.");
        }
        string password = J.Str(body["newPassword"]);
        CheckPassword(password);
        r.Customer.Password = password;
        return Res.Raw("true");
    }

    public static ApiError Required(string field) =>
        new ApiError(400, "\"%fieldName\" is required. Enter and try again.", new JsonObject { ["fieldName"] = field });

    private static void CheckEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            throw Required("email");
        }
        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            throw ApiError.Bad("\"%1\" is not a valid email address.", email);
        }
    }

    private static void CheckPassword(string password)
    {
        if (string.IsNullOrEmpty(password) || password.Length < 8)
        {
            throw ApiError.Bad("The password needs at least %1 characters. Create a new password and try again.", "8");
        }
        int classes = new[] { @"[a-z]", @"[A-Z]", @"[0-9]", @"[^a-zA-Z0-9]" }.Count(p => Regex.IsMatch(password, p));
        if (classes < 3)
        {
            throw ApiError.Bad("Minimum of different classes of characters in password is %1. Classes of characters: Lower Case, Upper Case, Digits, Special Characters.", "3");
        }
    }

    // ---- addresses (customer addresses and the quote's billing/shipping addresses) ----

    /// <summary>
    /// Reads an address body. countryId stands in for a missing country_id; a top-level region_id
    /// wins over the region object's (the app sends a stale region object with a new region_id).
    /// </summary>
    public static Address ReadAddress(Store store, JsonNode n, Address a)
    {
        if (n == null)
        {
            return a;
        }
        a.Prefix = J.Str(n["prefix"]) ?? a.Prefix;
        a.Firstname = J.Str(n["firstname"]) ?? a.Firstname;
        a.Lastname = J.Str(n["lastname"]) ?? a.Lastname;
        a.Telephone = J.Str(n["telephone"]) ?? a.Telephone;
        a.City = J.Str(n["city"]) ?? a.City;
        a.Postcode = J.Str(n["postcode"]) ?? a.Postcode;
        a.Email = J.Str(n["email"]) ?? a.Email;
        a.CountryId = J.Str(n["country_id"]) ?? J.Str(n["countryId"]) ?? a.CountryId;
        if (n["street"] is JsonArray street)
        {
            a.Street = street.Select(s => J.Str(s) ?? "").ToList();
        }
        else if (J.Str(n["street"]) is string line)
        {
            a.Street = new List<string> { line };
        }
        var region = n["region"];
        int regionId = J.Int(n["region_id"]);
        if (regionId == 0 && region is JsonObject)
        {
            regionId = J.Int(region["region_id"]);
        }
        if (n["region_id"] != null || region != null)
        {
            a.RegionId = regionId;
            a.Region = region is JsonObject ? J.Str(region["region"]) : J.Str(region);
        }
        var regions = store.CountryById(a.CountryId)?.Regions ?? new List<Region>();
        var known = regions.FirstOrDefault(g => g.Id == a.RegionId)
                    ?? regions.FirstOrDefault(g => g.Code == a.Region || g.Name == a.Region);
        a.RegionId = known?.Id ?? 0;
        a.Region = known?.Name ?? a.Region;
        return a;
    }

    public static void Validate(Store store, Address a)
    {
        foreach (var (field, value) in new[]
                 {
                     ("firstname", a.Firstname), ("lastname", a.Lastname), ("street", a.Street.FirstOrDefault()),
                     ("city", a.City), ("telephone", a.Telephone), ("countryId", a.CountryId)
                 })
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw Required(field);
            }
        }
        var country = store.CountryById(a.CountryId)
                      ?? throw new ApiError(400, "Invalid value of \"%value\" provided for the %fieldName field.",
                          new JsonObject { ["fieldName"] = "countryId", ["value"] = a.CountryId });
        if (country.Regions.Count > 0 && a.RegionId == 0)
        {
            throw Required("regionId");
        }
    }

    public static JsonObject Region(Store store, Address a)
    {
        var known = store.CountryById(a.CountryId)?.Regions.FirstOrDefault(g => g.Id == a.RegionId);
        return new JsonObject
        {
            ["region_code"] = known?.Code,
            ["region"] = known?.Name ?? a.Region,
            ["region_id"] = known?.Id ?? 0
        };
    }

    public static JsonObject Address(Store store, Address a, Customer owner)
    {
        var o = new JsonObject
        {
            ["id"] = a.Id,
            ["customer_id"] = owner.Id,
            ["region"] = Region(store, a),
            ["region_id"] = a.RegionId,
            ["country_id"] = a.CountryId,
            ["street"] = new JsonArray(a.Street.Select(s => (JsonNode)s).ToArray()),
            ["telephone"] = a.Telephone,
            ["postcode"] = a.Postcode,
            ["city"] = a.City,
            ["firstname"] = a.Firstname,
            ["lastname"] = a.Lastname
        };
        if (!string.IsNullOrEmpty(a.Prefix)) o["prefix"] = a.Prefix;
        if (owner.DefaultShipping == a.Id) o["default_shipping"] = true;
        if (owner.DefaultBilling == a.Id) o["default_billing"] = true;
        return o;
    }

    public static JsonObject Customer(Store store, Customer c)
    {
        var o = new JsonObject { ["id"] = c.Id, ["group_id"] = 1 };
        if (c.DefaultBilling != null) o["default_billing"] = c.DefaultBilling.ToString();
        if (c.DefaultShipping != null) o["default_shipping"] = c.DefaultShipping.ToString();
        o["created_at"] = c.Created;
        o["updated_at"] = c.Updated ?? c.Created;
        o["created_in"] = "Default Store View";
        o["email"] = c.Email;
        o["firstname"] = c.Firstname;
        o["lastname"] = c.Lastname;
        o["store_id"] = 1;
        o["website_id"] = 1;
        o["addresses"] = J.Arr(c.Addresses, a => Address(store, a, c));
        o["disable_auto_group_change"] = 0;
        o["extension_attributes"] = new JsonObject { ["is_subscribed"] = c.Subscribed };
        return o;
    }
}
