// Stand-in for Magento 2's searchCriteria handling (products, categories/list, orders, shipments):
// filter groups (AND) of filters (OR) with eq/neq/in/nin/like/gt/lt/gteq/lteq/null/notnull,
// sort orders, paging, the echoed search_criteria and the "fields" response mask.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ShopServer;

public sealed class Criteria
{
    public sealed class Filter
    {
        public string Field, Raw, Condition;

        public string Value => Condition == "like" ? LikeText(Raw).Text : Req.Decode(Raw);
    }

    private readonly SortedDictionary<int, SortedDictionary<int, Filter>> _groups = new();
    private readonly SortedDictionary<int, (string Field, string Direction)> _sorts = new();
    public int? PageSize, CurrentPage;

    /// <summary>Reads every searchCriteria[...] parameter; both key spellings, any indices.</summary>
    public static Criteria Parse(Req req)
    {
        var c = new Criteria();
        foreach (var (name, raw) in req.Query)
        {
            if (!name.StartsWith("searchCriteria[", StringComparison.Ordinal))
            {
                continue;
            }
            var keys = name.Substring("searchCriteria".Length).Trim('[', ']').Split("][").Select(Norm).ToArray();
            if (keys.Length == 1 && keys[0] == "pagesize")
            {
                c.PageSize = ParseInt(Req.Decode(raw));
            }
            else if (keys.Length == 1 && keys[0] == "currentpage")
            {
                c.CurrentPage = ParseInt(Req.Decode(raw));
            }
            else if (keys.Length == 5 && keys[0] == "filtergroups" && keys[2] == "filters"
                     && int.TryParse(keys[1], out int g) && int.TryParse(keys[3], out int f))
            {
                if (!c._groups.TryGetValue(g, out var group))
                {
                    c._groups[g] = group = new SortedDictionary<int, Filter>();
                }
                if (!group.TryGetValue(f, out var filter))
                {
                    group[f] = filter = new Filter();
                }
                switch (keys[4])
                {
                    case "field": filter.Field = Req.Decode(raw).Trim(); break;
                    case "value": filter.Raw = raw; break;
                    case "conditiontype": filter.Condition = Req.Decode(raw).Trim().ToLowerInvariant(); break;
                }
            }
            else if (keys.Length == 3 && keys[0] == "sortorders" && int.TryParse(keys[1], out int s))
            {
                var sort = c._sorts.GetValueOrDefault(s, (Field: "", Direction: "ASC"));
                if (keys[2] == "field") sort.Field = Req.Decode(raw).Trim();
                if (keys[2] == "direction") sort.Direction = Req.Decode(raw).Trim().ToUpperInvariant();
                c._sorts[s] = sort;
            }
        }
        return c;
    }

    private static string Norm(string key) => key.Replace("_", "").ToLowerInvariant();

    private static int ParseInt(string s) =>
        int.TryParse(s, out int v) ? v : throw ApiError.Bad("\"%fieldName\" is not an integer.", s);

    private IEnumerable<IEnumerable<Filter>> Groups =>
        _groups.Values.Select(g => g.Values.Where(f => !string.IsNullOrEmpty(f.Field)));

    /// <summary>Filters, sorts and pages; total is the count before paging.</summary>
    public List<T> Apply<T>(IEnumerable<T> items, Func<T, string, IEnumerable<string>> get, out int total)
    {
        var matched = items.Where(item => Groups.All(g => !g.Any() || g.Any(f => Test(f, get(item, f.Field))))).ToList();
        total = matched.Count;
        IOrderedEnumerable<T> sorted = null;
        foreach (var (field, direction) in _sorts.Values.Where(s => s.Field != ""))
        {
            Func<T, IComparable> key = item => SortKey(get(item, field).FirstOrDefault());
            bool desc = direction == "DESC";
            sorted = sorted == null
                ? (desc ? matched.OrderByDescending(key) : matched.OrderBy(key))
                : (desc ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
        }
        IEnumerable<T> result = sorted ?? (IEnumerable<T>)matched;
        if (PageSize > 0)
        {
            result = result.Skip(PageSize.Value * (Math.Max(CurrentPage ?? 1, 1) - 1)).Take(PageSize.Value);
        }
        return result.ToList();
    }

    private static IComparable SortKey(string v) =>
        double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (IComparable)(1, d, "") : (2, 0d, v ?? "");

    private static bool Test(Filter f, IEnumerable<string> values)
    {
        var vs = values.Where(v => v != null).ToList();
        string value = f.Value ?? "";
        var list = value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        switch (f.Condition ?? "eq")
        {
            case "eq": return vs.Any(v => Same(v, value));
            case "neq": return !vs.Any(v => Same(v, value));
            case "in":
            // finset is handled here like in, splitting the filter value at commas, whereas
            // Magento's finset looks for the single filter value inside the field's own
            // comma-separated set.
            case "finset": return vs.Any(v => list.Any(l => Same(v, l)));
            case "nin": return !vs.Any(v => list.Any(l => Same(v, l)));
            case "like": return vs.Any(LikeRegex(f.Raw).IsMatch);
            case "nlike": return !vs.Any(LikeRegex(f.Raw).IsMatch);
            // null also matches empty strings here, and notnull rejects them, whereas Magento's
            // conditions test SQL IS NULL and IS NOT NULL, where an empty string is not null.
            case "null": return vs.Count == 0 || vs.All(v => v == "");
            case "notnull": return vs.Any(v => v != "");
            case "gt": return vs.Any(v => Compare(v, value) > 0);
            case "gteq":
            case "from": return vs.Any(v => Compare(v, value) >= 0);
            case "lt": return vs.Any(v => Compare(v, value) < 0);
            case "lteq":
            case "to": return vs.Any(v => Compare(v, value) <= 0);
            default: throw ApiError.Bad("Invalid condition type: %1", f.Condition);
        }
    }

    private static bool Same(string a, string b) => Compare(a, b) == 0;

    /// <summary>
    /// Two values that both parse as numbers compare numerically, and anything else compares
    /// case-insensitively by ordinal, whereas Magento leaves the comparison to the database's own
    /// column types and collation.
    /// </summary>
    private static int Compare(string a, string b)
    {
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
            && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
        {
            return x.CompareTo(y);
        }
        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A like value arrives as %text% where UriBuilder left a leading "%" raw when two hex-looking
    /// characters follow it and escaped it as %25 otherwise. One leading and one trailing "%25" or
    /// "%" are wildcards; the rest is decoded and matched as a substring (inner % and _ still wild).
    /// </summary>
    private static (string Text, bool Start, bool End) LikeText(string raw)
    {
        raw ??= "";
        bool start = false, end = false;
        if (raw.StartsWith("%25")) { raw = raw.Substring(3); start = true; }
        else if (raw.StartsWith('%')) { raw = raw.Substring(1); start = true; }
        if (raw.EndsWith("%25")) { raw = raw.Substring(0, raw.Length - 3); end = true; }
        else if (raw.EndsWith('%')) { raw = raw.Substring(0, raw.Length - 1); end = true; }
        return (Req.Decode(raw), start, end);
    }

    private static string LikePattern(string raw)
    {
        var (text, start, end) = LikeText(raw);
        return (start ? "%" : "") + text + (end ? "%" : "");
    }

    private static Regex LikeRegex(string raw)
    {
        var (text, start, end) = LikeText(raw);
        string body = Regex.Escape(text).Replace("%", ".*").Replace("_", ".");
        return new Regex((start ? "" : "^") + body + (end ? "" : "$"), RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    /// <summary>The search_criteria object Magento echoes back.</summary>
    public JsonObject Echo()
    {
        var groups = new JsonArray();
        foreach (var g in Groups)
        {
            var filters = new JsonArray();
            foreach (var f in g)
            {
                var o = new JsonObject { ["field"] = f.Field, ["value"] = f.Condition == "like" ? LikePattern(f.Raw) : f.Value };
                if (f.Condition != null)
                {
                    o["condition_type"] = f.Condition;
                }
                filters.Add(o);
            }
            groups.Add(new JsonObject { ["filters"] = filters });
        }
        var echo = new JsonObject { ["filter_groups"] = groups };
        if (_sorts.Count > 0)
        {
            echo["sort_orders"] = new JsonArray(_sorts.Values.Select(s => (JsonNode)new JsonObject { ["field"] = s.Field, ["direction"] = s.Direction }).ToArray());
        }
        if (PageSize != null) echo["page_size"] = PageSize;
        if (CurrentPage != null) echo["current_page"] = CurrentPage;
        return echo;
    }

    /// <summary>The {items, search_criteria, total_count} answer of a search.</summary>
    public static Res Search<T>(Req req, IEnumerable<T> all, Func<T, string, IEnumerable<string>> get, Func<T, JsonNode> render)
    {
        var c = Parse(req);
        var page = c.Apply(all, get, out int total);
        var result = new JsonObject
        {
            ["items"] = new JsonArray(page.Select(render).ToArray()),
            ["search_criteria"] = c.Echo(),
            ["total_count"] = total
        };
        string fields = req.Q("fields");
        if (!string.IsNullOrEmpty(fields))
        {
            Mask(result, ParseFields(fields, 0, out _));
        }
        return Res.Json(result);
    }

    // "items[id,sku],search_criteria,total_count" -> { items: { id, sku }, search_criteria, total_count }
    private static Dictionary<string, object> ParseFields(string s, int i, out int next)
    {
        var tree = new Dictionary<string, object>();
        string name = "";
        for (; i < s.Length; i++)
        {
            char ch = s[i];
            if (ch == '[')
            {
                tree[name.Trim()] = ParseFields(s, i + 1, out i);
                name = "";
            }
            else if (ch == ']')
            {
                break;
            }
            else if (ch == ',')
            {
                if (name.Trim() != "") tree[name.Trim()] = null;
                name = "";
            }
            else
            {
                name += ch;
            }
        }
        if (name.Trim() != "") tree[name.Trim()] = null;
        next = i;
        return tree;
    }

    private static void Mask(JsonNode node, Dictionary<string, object> tree)
    {
        if (node is JsonArray array)
        {
            foreach (var element in array) Mask(element, tree);
        }
        else if (node is JsonObject obj)
        {
            foreach (var key in obj.Select(p => p.Key).ToList())
            {
                if (!tree.TryGetValue(key, out var sub)) obj.Remove(key);
                else if (sub is Dictionary<string, object> d) Mask(obj[key], d);
            }
        }
    }
}
