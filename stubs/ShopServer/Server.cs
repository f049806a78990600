// Stand-in for the shop's web host: serves the Magento 2 REST API, the PayTabs gateway and the
// country calling-code service on 127.0.0.1. It reads each raw request target itself (the app
// puts the whole "path?query" into UriBuilder.Path, so a query arrives inside the path after a
// %3F) and hands it to the routes of CustomerApi, CatalogApi, CartApi, OrderApi and Gateways.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

namespace ShopServer;

public sealed class Server
{
    private readonly WebApplication _app;

    public string BaseUrl => Store.BaseUrl;

    public Store Store { get; }

    private Server(WebApplication app, Store store)
    {
        _app = app;
        Store = store;
    }

    /// <summary>Starts a server with a fresh store on 127.0.0.1 (port 0 picks a free port).</summary>
    public static async Task<Server> StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var server = new Server(app, Store.Load());
        app.Run(server.HandleAsync);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
            .Features.Get<IServerAddressesFeature>().Addresses.First();
        server.Store.BaseUrl = address.TrimEnd('/') + "/";
        return server;
    }

    public async Task StopAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    public static async Task Main(string[] args)
    {
        int port = 5080;
        int i = Array.IndexOf(args, "--urls");
        if (i >= 0 && i + 1 < args.Length)
        {
            // Only the port of the first --urls entry is used. Its host and any further entries
            // are ignored, and the server still listens on loopback only, whereas ASP.NET Core's
            // own --urls handling binds every listed address.
            port = new Uri(args[i + 1].Split(';')[0]).Port;
        }
        var server = await StartAsync(port);
        Console.WriteLine("ShopServer listening on " + server.BaseUrl + " (Ctrl+C stops it)");
        await server._app.WaitForShutdownAsync();
        await server.StopAsync();
    }

    private async Task HandleAsync(HttpContext ctx)
    {
        Res res;
        try
        {
            var req = await Req.ReadAsync(ctx, Store);
            res = Router.Dispatch(req);
        }
        catch (ApiError e)
        {
            res = Res.Error(e.Status, e.Message, e.Parameters);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            res = Res.Error(500, "Internal Error. Details are available in Magento log file. " + e.Message, null);
        }
        ctx.Response.StatusCode = res.Status;
        if (res.Location != null)
        {
            ctx.Response.Headers.Location = res.Location;
        }
        ctx.Response.ContentType = res.ContentType;
        if (res.Bytes != null)
        {
            await ctx.Response.Body.WriteAsync(res.Bytes);
        }
        else
        {
            await ctx.Response.WriteAsync(res.Body ?? "", Encoding.UTF8);
        }
    }
}

/// <summary>A Magento-style error: answered as {"message":..., "parameters":[...]}.</summary>
public sealed class ApiError : Exception
{
    public int Status { get; }
    public JsonNode Parameters { get; }

    public ApiError(int status, string message, params string[] parameters)
        : this(status, message, new JsonArray(parameters.Select(p => (JsonNode)p).ToArray()))
    {
    }

    public ApiError(int status, string message, JsonNode parameters) : base(message)
    {
        Status = status;
        Parameters = parameters;
    }

    public static ApiError NotFound(string message, params string[] p) => new ApiError(404, message, p);
    public static ApiError Bad(string message, params string[] p) => new ApiError(400, message, p);

    public static ApiError NoSuchEntity(string field, string value) =>
        NotFound("No such entity with %fieldName = %fieldValue", field, value);

    /// <summary>The message with its named parameters filled in, as Magento renders it inside another message.</summary>
    public string Text
    {
        get
        {
            string text = Message;
            if (Parameters is JsonObject named)
            {
                foreach (var (name, value) in named)
                {
                    text = text.Replace("%" + name, J.Str(value));
                }
            }
            return text;
        }
    }
}

public sealed class Res
{
    public int Status = 200;
    public string Body;
    public string ContentType = "application/json; charset=utf-8";
    public string Location;
    public byte[] Bytes;

    static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static Res Json(JsonNode node) => new Res { Body = node == null ? "null" : node.ToJsonString(Options) };
    public static Res Raw(string text) => new Res { Body = text };
    public static Res Html(string html) => new Res { Body = html, ContentType = "text/html; charset=utf-8" };
    public static Res Redirect(string url) => new Res { Status = 302, Location = url, Body = "" };

    public static Res Error(int status, string message, JsonNode parameters)
    {
        var body = new JsonObject { ["message"] = message };
        if (parameters is JsonArray a && a.Count > 0 || parameters is JsonObject)
        {
            body["parameters"] = parameters;
        }
        var res = Json(body);
        res.Status = status;
        return res;
    }
}

/// <summary>One request as the handlers see it: decoded path segments, raw query pairs, body, caller.</summary>
public sealed class Req
{
    public string Method;
    public bool Ar;                        // store view "ar" (rest/ar/V1/...): localises texts only
    public List<string> Segments;          // decoded, store prefix removed ("V1", "products", ...)
    public List<(string Name, string Raw)> Query = new();
    public Dictionary<string, string> Args = new();
    public string BodyText;
    public Dictionary<string, string> Form = new();
    public string Token;
    public Customer Customer;              // set for routes that need a customer token
    public Store Store;

    public static async Task<Req> ReadAsync(HttpContext ctx, Store store)
    {
        var req = new Req { Method = ctx.Request.Method, Store = store };
        string raw = ctx.Features.Get<IHttpRequestFeature>().RawTarget ?? "/";
        string path = raw, query = "";
        int q = raw.IndexOf('?');
        if (q < 0)
        {
            // Unlike a standard web server, which reads a %3F in the path as a literal '?' within
            // a segment, this takes the first %3F as the start of the query, but only when the
            // target has no real '?'.
            q = raw.IndexOf("%3F", StringComparison.OrdinalIgnoreCase);
            if (q >= 0)
            {
                path = raw.Substring(0, q);
                query = raw.Substring(q + 3);
            }
        }
        else
        {
            path = raw.Substring(0, q);
            query = raw.Substring(q + 1);
        }
        req.Segments = path.Split('/', StringSplitOptions.None).Skip(1).Select(Uri.UnescapeDataString).ToList();
        while (req.Segments.Count > 0 && req.Segments[^1] == "")
        {
            req.Segments.RemoveAt(req.Segments.Count - 1);
        }
        StripStore(req);
        foreach (var (name, value) in Pairs(query))
        {
            req.Query.Add((name.Trim(), value));
        }
        string auth = ctx.Request.Headers.Authorization.ToString();
        if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            req.Token = auth.Substring(7).Trim().Trim('"');
        }
        using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
        {
            req.BodyText = await reader.ReadToEndAsync();
        }
        if ((ctx.Request.ContentType ?? "").Contains("form-urlencoded"))
        {
            foreach (var (name, value) in Pairs(req.BodyText))
            {
                req.Form[name] = Decode(value);
            }
        }
        return req;
    }

    // rest/V1/x, rest/ar/V1/x and rest/ar\V1/x (UriBuilder turns '\' into '/'; %5C decodes to '\')
    // all become V1/x; the store code only picks the language.
    private static void StripStore(Req req)
    {
        var s = req.Segments;
        if (s.Count < 2 || s[0] != "rest")
        {
            return;
        }
        if (s[1].Contains('\\'))
        {
            var parts = s[1].Split('\\', 2);
            s.RemoveAt(1);
            s.InsertRange(1, parts);
        }
        if (s[1] == "V1")
        {
            s.RemoveAt(0);
        }
        else if (s.Count > 2 && s[2] == "V1")
        {
            req.Ar = s[1] == "ar";
            s.RemoveRange(0, 2);
        }
    }

    /// <summary>The pairs of "name=value&amp;...": the decoded name and the raw value ("" without '=').</summary>
    private static IEnumerable<(string Name, string Raw)> Pairs(string text) =>
        text.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair =>
        {
            int eq = pair.IndexOf('=');
            return (Decode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : pair.Substring(eq + 1));
        });

    /// <summary>Percent-decodes a query part as PHP does ('+' is a space).</summary>
    public static string Decode(string raw) => Uri.UnescapeDataString(raw.Replace('+', ' '));

    public string Q(string name) => Query.Where(p => p.Name == name).Select(p => Decode(p.Raw)).FirstOrDefault();

    public string this[string arg] => Args[arg];

    /// <summary>The JSON body, or null for an empty or "null" body.</summary>
    public JsonNode Body
    {
        get
        {
            if (string.IsNullOrWhiteSpace(BodyText))
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(BodyText);
            }
            catch (JsonException e)
            {
                throw ApiError.Bad("Decoding error: " + e.Message);
            }
        }
    }

    public string BaseUrl => Store.BaseUrl;
}

public enum Auth { None, Admin, AdminOptional, Customer }

/// <summary>The route table: templates over the decoded segments, "{name}" captures one segment.</summary>
public static class Router
{
    private sealed record Route(string Method, string[] Template, Auth Auth, Func<Req, Res> Handler);

    private static readonly List<Route> Routes = new();

    static Router()
    {
        CustomerApi.Register();
        CatalogApi.Register();
        CartApi.Register();
        OrderApi.Register();
        Gateways.Register();
    }

    public static void Add(string method, string template, Auth auth, Func<Req, Res> handler)
    {
        Routes.Add(new Route(method, template.Split('/'), auth, handler));
    }

    public static Res Dispatch(Req req)
    {
        foreach (var route in Routes)
        {
            if (route.Method != req.Method || !Match(route.Template, req))
            {
                continue;
            }
            lock (req.Store.Sync)
            {
                Authorize(route.Auth, req);
                return route.Handler(req);
            }
        }
        if (req.Segments.Count > 0 && req.Segments[0] == "V1")
        {
            throw ApiError.NotFound("Request does not match any route.");
        }
        return new Res { Status = 404, Body = "Not found", ContentType = "text/plain" };
    }

    // "{name}" captures one segment; a final "**" matches any rest of the path
    private static bool Match(string[] template, Req req)
    {
        bool rest = template[^1] == "**";
        int fixedLength = rest ? template.Length - 1 : template.Length;
        if (rest ? req.Segments.Count < fixedLength : req.Segments.Count != fixedLength)
        {
            return false;
        }
        req.Args.Clear();
        for (int i = 0; i < fixedLength; i++)
        {
            if (template[i].StartsWith('{'))
            {
                req.Args[template[i].Trim('{', '}')] = req.Segments[i];
            }
            else if (template[i] != req.Segments[i])
            {
                return false;
            }
        }
        return true;
    }

    private static void Authorize(Auth auth, Req req)
    {
        var store = req.Store;
        switch (auth)
        {
            case Auth.Admin when req.Token != store.AdminToken:
            case Auth.AdminOptional when !string.IsNullOrEmpty(req.Token) && req.Token != store.AdminToken:
                throw Unauthorized("Magento_Backend::admin");
            case Auth.Customer:
                req.Customer = store.CustomerByToken(req.Token) ?? throw Unauthorized("self");
                break;
        }
    }

    private static ApiError Unauthorized(string resource) =>
        new ApiError(401, "The consumer isn't authorized to access %resources.", new JsonObject { ["resources"] = resource });
}
