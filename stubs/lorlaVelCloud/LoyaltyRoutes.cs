// Stands in for the lorlaVel loyalty engine (LoyaltyService in 004): device sessions, profiles and
// registration, and carts priced by the stand-in's own rules, kept by Uid and by SourceExternalId.
using System.Text.Json;
using System.Text.Json.Nodes;

public class LoyaltyState
{
    public class Device { public string StoreCode { get; set; } public string DeviceCode { get; set; } public string ShippingAllocationCode { get; set; } public string SalesTaxAllocationCode { get; set; } public string MachineName { get; set; } public string Version { get; set; } public DateTime? Registered { get; set; } }
    public class Customer { public string Code { get; set; } public string FirstName { get; set; } public string LoyaltyCardNumber { get; set; } public decimal DiscountPercent { get; set; } public decimal LoyaltyBalance { get; set; } }
    public record Coupon(string Code, decimal Amount);
    public record Seed(List<Device> Devices, List<Customer> Customers, List<Coupon> Coupons, List<string> ExcludedProducts, decimal? AccrualPercent);
    public record CartSetting(string CustomerCode, List<string> Coupons, List<string> ExcludedLines);
    public class CartState { public JsonObject Cart; public string CustomerCode, Status; public List<string> Coupons = new(); public HashSet<string> ExcludedLines = new(); public JsonArray Alerts = new(); public bool Accrued; }

    public readonly Dictionary<string, Device> Devices = new(StringComparer.OrdinalIgnoreCase);   // "store/device"
    public readonly Dictionary<string, string> Sessions = new();                                  // session key -> "store/device"
    public readonly Dictionary<string, Customer> Customers = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, decimal> Coupons = new(StringComparer.OrdinalIgnoreCase);
    public readonly HashSet<string> ExcludedProducts = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<Guid, CartState> Carts = new();
    public readonly Dictionary<string, Guid> BySource = new();
    public decimal AccrualPercent = 5;

    public static string Id(string store, string device) => store + "/" + device;
    public Device DeviceOf(string id) => Devices.TryGetValue(id, out var d) ? d : Devices[id] = new Device { StoreCode = id.Split('/')[0], DeviceCode = id.Split('/')[1] };
    public CartState Cart(Guid uid) => Carts.TryGetValue(uid, out var c) ? c : Carts[uid] = new CartState();

    public void Add(Seed seed)
    {
        foreach (var d in seed.Devices ?? new()) Devices[Id(d.StoreCode, d.DeviceCode)] = d;
        foreach (var c in seed.Customers ?? new()) Customers[c.Code] = c;
        foreach (var c in seed.Coupons ?? new()) Coupons[c.Code] = c.Amount;
        ExcludedProducts.UnionWith(seed.ExcludedProducts ?? new());
        AccrualPercent = seed.AccrualPercent ?? AccrualPercent;
    }

    public void Set(Guid uid, CartSetting setting)
    {
        var c = Cart(uid);
        c.CustomerCode = setting.CustomerCode ?? c.CustomerCode;
        c.Coupons.AddRange((setting.Coupons ?? new()).Except(c.Coupons, StringComparer.OrdinalIgnoreCase));
        c.ExcludedLines.UnionWith(setting.ExcludedLines ?? new());
    }
}

public static class LoyaltyRoutes
{
    static Guid Uid(JsonNode n) => Guid.TryParse((string)n, out var g) ? g : Guid.Empty;
    static decimal Dec(JsonNode n) => (decimal?)n ?? 0;
    static IEnumerable<JsonObject> Lines(JsonObject cart) => (cart["Lines"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
    static decimal Net(JsonObject cart) => Lines(cart).Sum(l => (Dec(l["Price"]) - Dec(l["Discount"])) * Dec(l["Quantity"])) - Dec(cart["Discount"]);
    static decimal Round(decimal d) => Math.Round(d, 2, MidpointRounding.AwayFromZero);

    static JsonObject CustomerNode(LoyaltyState.Customer x) => new() { ["Code"] = x.Code, ["ExternalId"] = x.Code, ["FirstName"] = x.FirstName,
        ["LoyaltyCardNumber"] = x.LoyaltyCardNumber, ["CurrentLoyaltyCurrency"] = x.LoyaltyBalance };

    static JsonObject Calculated(LoyaltyState.CartState c) =>
        new() { ["Cart"] = c.Cart.DeepClone(), ["LoyaltySummary"] = new JsonObject { ["Alerts"] = c.Alerts.DeepClone() } };

    static object Profile(LoyaltyState.Device d) => new { d.ShippingAllocationCode, d.SalesTaxAllocationCode };

    /// <summary>
    /// Each line not discounted outside the engine gets the customer's percentage off its price
    /// (per unit, rounded to cents) unless its line or product is excluded; the cart's coupons then
    /// take their amounts off the order, at most the rest of the non-excluded lines.
    /// </summary>
    static void Price(LoyaltyState s, LoyaltyState.CartState c, JsonObject cart, Guid uid, string baseUrl)
    {
        s.Customers.TryGetValue(c.CustomerCode ?? (string)cart["Customer"]?["Code"] ?? "", out var customer);
        if (customer != null) cart["Customer"] = CustomerNode(customer);
        decimal eligible = 0;
        foreach (var line in Lines(cart).Where(l => (bool?)l["ExternallyAppliedDiscount"] != true))
        {
            var excluded = c.ExcludedLines.Contains((string)line["ExternalId"] ?? "") || s.ExcludedProducts.Contains((string)line["ProductCode"] ?? "");
            var discount = excluded ? 0 : Round(Dec(line["Price"]) * (customer?.DiscountPercent ?? 0) / 100);
            line["Discount"] = discount;
            line["DiscountReasonCode"] = discount != 0 ? "CUSTOMER" : null;
            if (!excluded) eligible += (Dec(line["Price"]) - discount) * Dec(line["Quantity"]);
        }
        var coupons = c.Coupons.Where(s.Coupons.ContainsKey).ToList();
        if ((bool?)cart["ExternallyAppliedDiscount"] != true)
        {
            var orderDiscount = Math.Min(coupons.Sum(x => s.Coupons[x]), Math.Max(0, eligible));
            cart["Discount"] = orderDiscount;
            cart["DiscountReasonCode"] = orderDiscount != 0 ? string.Join(",", coupons) : null;
        }
        c.Alerts = new JsonArray();
        void Alert(string code, string message) => c.Alerts.Add(new JsonObject { ["Uid"] = Guid.NewGuid(), ["CartUid"] = uid,
            ["SnippetCode"] = code, ["Message"] = new JsonArray(message), ["SnippetUrl"] = $"{baseUrl}/POS/Alerts/{code}?CartUID={uid}" });
        foreach (var x in coupons) Alert("CouponApplied", $"Coupon {x} applied: {s.Coupons[x]:0.00} off.");
        if (customer?.LoyaltyBalance > 0) Alert("LoyaltyAvailable", $"{customer.FirstName} has {customer.LoyaltyBalance:0.00} loyalty to redeem.");
        c.Cart = cart;
        c.Status = "Calculated";
        if (!string.IsNullOrEmpty((string)cart["SourceExternalId"])) s.BySource[(string)cart["SourceExternalId"]] = uid;
    }

    public static void MapLoyalty(WebApplication app)
    {
        const string R = "/api/v4/{key}/";
        var notFound = Api.Error("NotFound", "The loyalty engine holds no such cart.", null, 404);
        // The key in the path: a device session key, or an access key (the service's own calls).
        Func<string, LoyaltyState, KeyState, bool> known = (key, s, keys) => s.Sessions.ContainsKey(key) || keys.AccessKeys.ContainsKey(key);
        var badKey = Api.Error("InvalidKey", "Unknown session or access key.");
        var seedFile = app.Configuration["LoyaltySeed"];
        if (seedFile != null)
            app.Services.GetRequiredService<LoyaltyState>().Add(JsonSerializer.Deserialize<LoyaltyState.Seed>(File.ReadAllText(seedFile), JsonSerializerOptions.Web));

        // A session for a store and device the access key was provisioned for (a key without a
        // device needs the device seeded).
        app.MapGet(R + "System/Session", (string key, string deviceCode, string storeCode, LoyaltyState s, KeyState keys) =>
        {
            if (!keys.AccessKeys.TryGetValue(key, out var info)) return Api.Error("InvalidAccessKey", "Unknown access key.", key);
            lock (s)
            {
                var id = LoyaltyState.Id(storeCode, deviceCode);
                var isKnown = info.DeviceCode != null
                    ? string.Equals(info.StoreCode, storeCode, StringComparison.OrdinalIgnoreCase) && string.Equals(info.DeviceCode, deviceCode, StringComparison.OrdinalIgnoreCase)
                    : s.Devices.ContainsKey(id);
                if (!isKnown) return Api.Error("UnknownDevice", $"Store {storeCode} device {deviceCode} is not known for this access key.", id);
                var session = Guid.NewGuid().ToString("N");
                s.Sessions[session] = id;
                return Api.Ok(new { Key = session });
            }
        });
        app.MapGet(R + "System/DeviceProfile", (string key, string deviceCode, string storeCode, LoyaltyState s, KeyState keys) =>
        {
            lock (s) return known(key, s, keys) ? Api.Ok(Profile(s.DeviceOf(LoyaltyState.Id(storeCode, deviceCode)))) : badKey;
        });
        app.MapPost(R + "System/Devices", (string key, JsonObject cmd, LoyaltyState s) =>
        {
            lock (s)
            {
                if (!s.Sessions.TryGetValue(key, out var id)) return Api.Error("InvalidSessionKey", "Registration needs a device session key.", key);
                var d = s.DeviceOf(id);
                (d.MachineName, d.Version, d.Registered) = ((string)cmd["MachineName"], (string)cmd["Version"], DateTime.UtcNow);
                return Api.Ok(Profile(d));
            }
        });

        app.MapPost(R + "Carts/Calculate", (string key, JsonObject cmd, HttpRequest req, LoyaltyState s, KeyState keys) =>
        {
            if (cmd["Cart"] is not JsonObject cart) return Api.Error("InvalidCommand", "Calculate needs a cart.");
            lock (s)
            {
                if (!known(key, s, keys)) return badKey;
                var uid = Uid(cart["Uid"]) is var u && u != Guid.Empty ? u : Guid.NewGuid();
                cart["Uid"] = uid.ToString();
                var c = s.Cart(uid);
                Price(s, c, cart.DeepClone().AsObject(), uid, Api.BaseUrl(req));
                return Api.Ok(Calculated(c));
            }
        });
        app.MapPost(R + "Carts/Approve", (string key, JsonObject cmd, LoyaltyState s, KeyState keys) =>
        {
            lock (s)
            {
                if (!known(key, s, keys)) return badKey;
                if (!s.Carts.TryGetValue(Uid(cmd["CartUid"]), out var c) || c.Cart == null) return notFound;
                c.Status = "Approved";
                return Api.Ok(new JsonObject { ["Alerts"] = c.Alerts.DeepClone() });
            }
        });
        app.MapGet(R + "Carts/{uid:guid}", (string key, Guid uid, LoyaltyState s, KeyState keys) =>
        {
            lock (s) return !known(key, s, keys) ? badKey : s.Carts.TryGetValue(uid, out var c) && c.Cart != null ? Api.Ok(Calculated(c)) : notFound;
        });
        app.MapGet(R + "Carts/BySourceExternalId", (string key, string sourceExternalId, LoyaltyState s, KeyState keys) =>
        {
            lock (s) return !known(key, s, keys) ? badKey
                : s.BySource.TryGetValue(sourceExternalId ?? "", out var uid) && s.Carts.TryGetValue(uid, out var c) ? Api.Ok(Calculated(c)) : notFound;
        });

        // Commit and submit store the cart sent (or the one held under CartUid) with the command's
        // payments; a cart without a Uid takes CartUid, else joins the one held under its SourceExternalId.
        IResult Store(string key, JsonObject cmd, string status, LoyaltyState s, KeyState keys)
        {
            lock (s)
            {
                if (!known(key, s, keys)) return badKey;
                s.Carts.TryGetValue(Uid(cmd["CartUid"]), out var held);
                var cart = (cmd["Cart"] ?? held?.Cart)?.DeepClone().AsObject();
                if (cart == null) return notFound;
                var uid = Uid(cart["Uid"]) is var u && u != Guid.Empty ? u : Uid(cmd["CartUid"]);
                if (uid == Guid.Empty && !s.BySource.TryGetValue((string)cart["SourceExternalId"] ?? "", out uid)) uid = Guid.NewGuid();
                cart["Uid"] = uid.ToString();
                if (cmd["Payments"] is JsonArray payments) cart["Payments"] = payments.DeepClone();
                var c = s.Cart(uid);
                (c.Cart, c.Status) = (cart, status);
                if (!string.IsNullOrEmpty((string)cart["SourceExternalId"])) s.BySource[(string)cart["SourceExternalId"]] = uid;
                return Api.Ok(new { CartUid = uid, Status = status, ReferenceNumber = (string)cmd["ReferenceNumber"], Payments = (cart["Payments"] as JsonArray)?.Count ?? 0 });
            }
        }
        app.MapPost(R + "Carts/Commit", (string key, JsonObject cmd, LoyaltyState s, KeyState keys) => Store(key, cmd, "Committed", s, keys));
        app.MapPost(R + "Carts/Submit", (string key, JsonObject cmd, LoyaltyState s, KeyState keys) => Store(key, cmd, "Submitted", s, keys));

        // Accrual: the customer earns AccrualPercent of the cart's net (lines after discounts, less
        // the order discount), once per cart.
        app.MapPost(R + "Carts/Accrue", (string key, JsonObject cmd, LoyaltyState s, KeyState keys) =>
        {
            lock (s)
            {
                if (!known(key, s, keys)) return badKey;
                if (!s.Carts.TryGetValue(Uid(cmd["CartUid"]), out var c) || c.Cart == null) return notFound;
                if (!s.Customers.TryGetValue(c.CustomerCode ?? (string)c.Cart["Customer"]?["Code"] ?? "", out var customer))
                    return Api.Error("NoCustomer", "The cart has no known customer to accrue to.");
                if (!c.Accrued) customer.LoyaltyBalance += Round(Net(c.Cart) * s.AccrualPercent / 100);
                c.Accrued = true;
                c.Cart["Customer"] = CustomerNode(customer);
                return Api.Ok(Calculated(c));
            }
        });
        app.MapPost(R + "Carts/Cancel", (string key, JsonObject cmd, LoyaltyState s, KeyState keys) =>
        {
            lock (s)
            {
                if (!known(key, s, keys)) return badKey;
                var uid = Uid(cmd["CartUid"]);
                if (!s.Carts.Remove(uid)) return notFound;
                foreach (var src in s.BySource.Where(p => p.Value == uid).Select(p => p.Key).ToList()) s.BySource.Remove(src);
                return Api.Ok(new { CartUid = uid, Status = "Canceled" });
            }
        });

        // Stand-in only: seed devices (profile codes), customers, coupons, excluded products and the
        // accrual percent (also from --LoyaltySeed=file.json at start); set a cart's customer,
        // coupons and excluded line ExternalIds as the snippet pages do; read a device or customer.
        app.MapPost("/stand-in/LoyaltyEngine/Seed", (LoyaltyState.Seed seed, LoyaltyState s) => { lock (s) s.Add(seed); return Api.Ok(); });
        app.MapPost("/stand-in/LoyaltyEngine/Carts/{uid:guid}", (Guid uid, LoyaltyState.CartSetting setting, LoyaltyState s) => { lock (s) s.Set(uid, setting); return Api.Ok(); });
        app.MapGet("/stand-in/LoyaltyEngine/Devices/{storeCode}/{deviceCode}", (string storeCode, string deviceCode, LoyaltyState s) =>
        {
            lock (s) return s.Devices.TryGetValue(LoyaltyState.Id(storeCode, deviceCode), out var d) ? Api.Ok(d) : notFound;
        });
        app.MapGet("/stand-in/LoyaltyEngine/Customers/{code}", (string code, LoyaltyState s) =>
        {
            lock (s) return s.Customers.TryGetValue(code, out var c) ? Api.Ok(c) : notFound;
        });
    }
}
