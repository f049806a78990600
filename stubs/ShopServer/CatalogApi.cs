// Stand-in for Magento 2's catalogue REST calls: categories (list, tree, one), products (search,
// by sku, configurable children), CMS pages and the directory of countries with regions.
// The store code (rest/ar/V1) picks the Arabic names and texts.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ShopServer;

public static class CatalogApi
{
    public static void Register()
    {
        Router.Add("GET", "V1/categories/list", Auth.Admin, CategoryList);
        Router.Add("GET", "V1/categories", Auth.Admin, CategoryTree);
        Router.Add("GET", "V1/categories/{id}", Auth.Admin, r => Res.Json(Category(r, FindCategory(r.Store, r["id"]))));
        Router.Add("GET", "V1/products", Auth.Admin, ProductSearch);
        Router.Add("GET", "V1/products/{sku}", Auth.Admin, r => Res.Json(Product(r, FindProduct(r.Store, r["sku"]))));
        Router.Add("GET", "V1/configurable-products/{sku}/children", Auth.AdminOptional, Children);
        Router.Add("GET", "V1/cmsPage/{id}", Auth.AdminOptional, CmsPage);
        Router.Add("GET", "V1/directory/countries", Auth.None, r => Res.Json(J.Arr(r.Store.Countries, c => Country(r, c))));
        Router.Add("GET", "V1/directory/countries/{id}", Auth.None, r => Res.Json(Country(r,
            r.Store.CountryById(r["id"]) ?? throw ApiError.NotFound("Requested country is not available."))));
    }

    // ---- categories ----

    private static Category FindCategory(Store store, string id) =>
        store.Categories.FirstOrDefault(c => c.Id.ToString() == id)
        ?? throw ApiError.NoSuchEntity("id", id);

    private static List<Category> ChildrenOf(Store store, int id) =>
        store.Categories.Where(c => c.Parent == id && c.Id != id).OrderBy(c => c.Pos).ThenBy(c => c.Id).ToList();

    private static string PathOf(Store store, Category c)
    {
        var ids = new List<int> { c.Id };
        for (var p = store.Categories.FirstOrDefault(x => x.Id == c.Parent); p != null && !ids.Contains(p.Id); p = store.Categories.FirstOrDefault(x => x.Id == p.Parent))
        {
            ids.Insert(0, p.Id);
        }
        return string.Join("/", ids);
    }

    private static int LevelOf(Store store, Category c) => PathOf(store, c).Split('/').Length - 1;

    private static string NameOf(Req r, Category c) => r.Ar && !string.IsNullOrEmpty(c.Ar) ? c.Ar : c.Name;

    private static JsonObject Category(Req r, Category c)
    {
        var children = ChildrenOf(r.Store, c.Id);
        string path = PathOf(r.Store, c);
        var attrs = new JsonArray();
        if (!string.IsNullOrEmpty(c.Image))
        {
            attrs.Add(J.Attr("image", c.Image));
        }
        attrs.Add(J.Attr("url_key", J.Slug(c.Name)));
        attrs.Add(J.Attr("display_mode", "PRODUCTS"));
        attrs.Add(J.Attr("is_anchor", "1"));
        attrs.Add(J.Attr("path", path));
        attrs.Add(J.Attr("children_count", children.Count.ToString()));
        // Every category gets the same fixed created_at and updated_at, include_in_menu is always
        // true and available_sort_by is always empty in this stub, whereas Magento returns each
        // category's stored values.
        return new JsonObject
        {
            ["id"] = c.Id,
            ["parent_id"] = c.Parent,
            ["name"] = NameOf(r, c),
            ["is_active"] = c.Active,
            ["position"] = c.Pos,
            ["level"] = LevelOf(r.Store, c),
            ["children"] = string.Join(",", children.Select(x => x.Id)),
            ["created_at"] = "2024-01-01 09:00:00",
            ["updated_at"] = "2024-01-01 09:00:00",
            ["path"] = path,
            ["available_sort_by"] = new JsonArray(),
            ["include_in_menu"] = true,
            ["custom_attributes"] = attrs
        };
    }

    /// <summary>
    /// include_in_menu always reads "1" here, so a filter for 0 matches nothing, while Magento
    /// filters on the category's stored flag.
    /// </summary>
    private static Res CategoryList(Req r) => Criteria.Search(r, r.Store.Categories, (c, field) => field switch
    {
        "id" or "entity_id" => J.One(c.Id),
        "parent_id" => J.One(c.Parent),
        "name" => J.One(NameOf(r, c)),
        "is_active" => J.One(c.Active ? "1" : "0"),
        "position" => J.One(c.Pos),
        "level" => J.One(LevelOf(r.Store, c)),
        "path" => J.One(PathOf(r.Store, c)),
        "include_in_menu" => J.One("1"),
        "image" => J.One(c.Image),
        _ => Array.Empty<string>()
    }, c => Category(r, c));

    private static Res CategoryTree(Req r)
    {
        var root = FindCategory(r.Store, r.Q("rootCategoryId") ?? "2");
        int depth = int.TryParse(r.Q("depth"), out int d) ? d : int.MaxValue;
        return Res.Json(Node(r, root, depth));
    }

    private static JsonObject Node(Req r, Category c, int depth) => new JsonObject
    {
        ["id"] = c.Id,
        ["parent_id"] = c.Parent,
        ["name"] = NameOf(r, c),
        ["is_active"] = c.Active,
        ["position"] = c.Pos,
        ["level"] = LevelOf(r.Store, c),
        ["product_count"] = r.Store.Products.Count(p => p.Cats.Contains(c.Id)),
        ["children_data"] = depth <= 0 ? new JsonArray() : J.Arr(ChildrenOf(r.Store, c.Id), x => Node(r, x, depth - 1))
    };

    // ---- products ----

    public static Product FindProduct(Store store, string sku) =>
        store.ProductBySku(sku) ?? throw ApiError.NotFound("The product that was requested doesn't exist. Verify the product and try again.");

    /// <summary>
    /// status always reads 1, so a filter for disabled products (status 2) matches nothing here,
    /// unlike Magento, where status comes from each product.
    /// </summary>
    private static Res ProductSearch(Req r) => Criteria.Search(r, r.Store.Products, (p, field) => field switch
    {
        "category_id" => p.Cats.Select(c => c.ToString()),
        "id" or "entity_id" => J.One(p.Id),
        "sku" => J.One(p.Sku),
        "name" => J.One(p.NameIn(r.Ar)),
        "type_id" => J.One(p.Type),
        "visibility" => J.One(p.Visibility),
        "status" => J.One(1),
        "price" => J.One(p.Price),
        "created_at" or "updated_at" => J.One(p.Created),
        _ => p.Attrs.TryGetValue(field, out var v) ? J.One(v) : Array.Empty<string>()
    }, p => Product(r, p));

    private static Res Children(Req r)
    {
        var parent = FindProduct(r.Store, r["sku"]);
        return Res.Json(J.Arr(parent.Children.Select(r.Store.ProductBySku).Where(p => p != null), p => Product(r, p)));
    }

    public static JsonObject Product(Req r, Product p)
    {
        var store = r.Store;
        // tax_class_id is the same fixed value for every product in this stub, unlike Magento,
        // where it comes from the product.
        var attrs = new Dictionary<string, JsonNode>
        {
            ["description"] = p.Desc == null ? null : (r.Ar && p.DescAr != null ? p.DescAr : p.Desc),
            ["short_description"] = p.Short == null ? null : (r.Ar && p.ShortAr != null ? p.ShortAr : p.Short),
            ["image"] = p.Image,
            ["small_image"] = p.Image,
            ["thumbnail"] = p.Image,
            ["category_ids"] = new JsonArray(p.Cats.Select(c => (JsonNode)c.ToString()).ToArray()),
            ["url_key"] = J.Slug(p.Name),
            ["options_container"] = "container2",
            ["required_options"] = p.Type == "simple" || p.Type == "virtual" ? "0" : "1",
            ["has_options"] = p.Type == "simple" || p.Type == "virtual" ? "0" : "1",
            ["tax_class_id"] = "2"
        };
        foreach (var (code, value) in p.Attrs)
        {
            attrs[code] = value;
        }
        // website_ids is always [1], and min_sale_qty, max_sale_qty and manage_stock are the same
        // for every product, unlike Magento, which reports each product's own website assignment
        // and stock configuration.
        var ext = new JsonObject
        {
            ["website_ids"] = new JsonArray(1),
            ["category_links"] = J.Arr(p.Cats, c => new JsonObject { ["position"] = 0, ["category_id"] = c.ToString() }),
            ["stock_item"] = new JsonObject
            {
                ["item_id"] = p.Id,
                ["product_id"] = p.Id,
                ["stock_id"] = 1,
                ["qty"] = p.Qty,
                ["is_in_stock"] = p.Qty > 0,
                ["is_qty_decimal"] = false,
                ["min_sale_qty"] = 1,
                ["max_sale_qty"] = 10000,
                ["manage_stock"] = true
            }
        };
        if (p.Type == "bundle")
        {
            ext["bundle_product_options"] = J.Arr(p.Options, o => new JsonObject
            {
                ["option_id"] = o.Id,
                ["title"] = o.Title,
                ["required"] = true,
                ["type"] = "select",
                ["position"] = o.Id,
                ["sku"] = p.Sku,
                ["product_links"] = J.Arr(o.Links, l => new JsonObject
                {
                    ["id"] = l.Id.ToString(),
                    ["sku"] = l.Sku,
                    ["option_id"] = o.Id,
                    ["qty"] = 1,
                    ["position"] = l.Id,
                    ["is_default"] = l.Default,
                    ["price"] = l.Price,
                    ["price_type"] = 0,
                    ["can_change_quantity"] = 0
                })
            });
        }
        if (p.Type == "configurable")
        {
            ext["configurable_product_links"] = new JsonArray(p.Children.Select(store.ProductBySku).Where(c => c != null).Select(c => (JsonNode)c.Id).ToArray());
        }
        var images = new[] { p.Image }.Concat(p.Gallery).Where(f => !string.IsNullOrEmpty(f)).ToList();
        // attribute_set_id and status are fixed at 4 and 1, updated_at repeats created_at, and
        // options and tier_prices are always empty, unlike Magento, which returns the product's
        // stored values.
        return new JsonObject
        {
            ["id"] = p.Id,
            ["sku"] = p.Sku,
            ["name"] = p.NameIn(r.Ar),
            ["attribute_set_id"] = 4,
            ["price"] = p.Price,
            ["status"] = 1,
            ["visibility"] = p.Visibility,
            ["type_id"] = p.Type,
            ["created_at"] = p.Created,
            ["updated_at"] = p.Created,
            ["extension_attributes"] = ext,
            ["product_links"] = J.Arr(p.Related, (s, i) => new JsonObject
            {
                ["sku"] = p.Sku,
                ["link_type"] = "related",
                ["linked_product_sku"] = s,
                ["linked_product_type"] = store.ProductBySku(s)?.Type ?? "simple",
                ["position"] = i + 1
            }),
            ["options"] = new JsonArray(),
            ["media_gallery_entries"] = J.Arr(images, (f, i) => new JsonObject
            {
                ["id"] = p.Id * 100 + i,
                ["media_type"] = "image",
                ["label"] = null,
                ["position"] = i + 1,
                ["disabled"] = false,
                ["types"] = i == 0 ? new JsonArray("image", "small_image", "thumbnail") : new JsonArray(),
                ["file"] = f
            }),
            ["tier_prices"] = new JsonArray(),
            ["custom_attributes"] = new JsonArray(attrs.Where(a => a.Value != null)
                .Select(a => (JsonNode)new JsonObject { ["attribute_code"] = a.Key, ["value"] = a.Value.DeepClone() }).ToArray())
        };
    }

    // ---- CMS pages and countries ----

    private static Res CmsPage(Req r)
    {
        var page = r.Store.Pages.FirstOrDefault(p => p.Id.ToString() == r["id"])
                   ?? throw ApiError.NotFound("The CMS page with the \"%1\" ID doesn't exist.", r["id"]);
        // The meta fields are empty, both timestamps and page_layout are fixed and active is
        // always true, unlike Magento, which returns the page's stored values.
        return Res.Json(new JsonObject
        {
            ["id"] = page.Id,
            ["identifier"] = page.Identifier,
            ["title"] = page.Title,
            ["page_layout"] = "1column",
            ["meta_keywords"] = "",
            ["meta_description"] = "",
            ["content_heading"] = page.Title,
            ["content"] = page.Content,
            ["creation_time"] = "2024-01-01 09:00:00",
            ["update_time"] = "2024-01-01 09:00:00",
            ["sort_order"] = "0",
            ["active"] = true
        });
    }

    private static JsonObject Country(Req r, Country c)
    {
        var o = new JsonObject
        {
            ["id"] = c.Id,
            ["two_letter_abbreviation"] = c.Id,
            ["three_letter_abbreviation"] = c.Iso3,
            ["full_name_locale"] = r.Ar && c.Ar != null ? c.Ar : c.Name,
            ["full_name_english"] = c.Name
        };
        if (c.Regions.Count > 0)
        {
            o["available_regions"] = J.Arr(c.Regions, g => new JsonObject
            {
                ["id"] = g.Id.ToString(),
                ["code"] = g.Code,
                ["name"] = r.Ar && g.Ar != null ? g.Ar : g.Name
            });
        }
        return o;
    }
}

/// <summary>Small JSON helpers shared by the handlers.</summary>
public static class J
{
    public static JsonArray Arr<T>(IEnumerable<T> items, Func<T, JsonNode> render) =>
        new JsonArray(items.Select(render).ToArray());

    public static JsonArray Arr<T>(IEnumerable<T> items, Func<T, int, JsonNode> render) =>
        new JsonArray(items.Select(render).ToArray());

    public static JsonObject Attr(string code, string value) => new JsonObject { ["attribute_code"] = code, ["value"] = value };

    public static string[] One(object value) =>
        new[] { Convert.ToString(value, CultureInfo.InvariantCulture) };

    public static string Slug(string s) =>
        string.Join("-", (s ?? "").ToLowerInvariant().Split(s?.Where(ch => !char.IsLetterOrDigit(ch)).Distinct().ToArray() ?? Array.Empty<char>(), StringSplitOptions.RemoveEmptyEntries));

    public static string Str(JsonNode node)
    {
        if (node is JsonValue v)
        {
            return v.TryGetValue(out string s) ? s : v.ToJsonString().Trim('"');
        }
        return null;
    }

    public static int Int(JsonNode node) =>
        int.TryParse(Str(node), NumberStyles.Float, CultureInfo.InvariantCulture, out int i) ? i
        : double.TryParse(Str(node), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;

    public static bool Bool(JsonNode node) => Str(node) is "true" or "1" or "True";
}
