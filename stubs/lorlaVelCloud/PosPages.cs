// Stands in for the lorlaVel POS snippet pages (POSSnippetsUrl) and alert pages: plain HTML, no script.
// A page's form posts back here and changes what LoyaltyState holds for the cart named by CartUID
// (customer found, signed up or edited, coupon applied, lines excluded, order created), which the next
// Calculate takes. A finished page redirects to {root}/Close, the path the snippet host closes on.
using System.Net;
using System.Text.Json.Nodes;

public static class PosPages
{
    public record Ctx(string Root, string Query, string LoginDomain, Guid Uid, LoyaltyState S, LoyaltyState.CartState Cart, LoyaltyState.Customer Customer, IServiceProvider Services);
    // Error: shown above the page again; Result: shown in place of the page; neither: done, close.
    public record Outcome(string Error = null, string Result = null);

    static string E(object o) => WebUtility.HtmlEncode(o?.ToString() ?? "");
    static string Form(string button, params (string Name, string Label, string Value)[] fields) => "<form method=\"post\">"
        + string.Concat(fields.Select(f => $"<p><label>{E(f.Label)} <input type=\"text\" name=\"{f.Name}\" value=\"{E(f.Value)}\"></label></p>"))
        + $"<p><input type=\"submit\" value=\"{E(button)}\"></p></form>";
    static string Info(LoyaltyState.Customer c) => c == null ? "<p>No customer on this cart.</p>"
        : $"<p>Customer {E(c.Code)}: {E(c.FirstName)}</p><p>Card: {E(c.LoyaltyCardNumber)}</p><p>Loyalty balance: {c.LoyaltyBalance:0.00}</p><p>Discount: {c.DiscountPercent:0.##}%</p>";
    static IResult Html(string title, string body, string closeUrl, int status = 200) => Results.Content(
        $"<!DOCTYPE html><html><head><title>{E(title)}</title></head><body><h1>{E(title)}</h1>{body}"
        + (closeUrl == null ? "" : $"<form method=\"get\" action=\"{closeUrl}\"><input type=\"submit\" value=\"Done\"></form>")
        + "</body></html>", "text/html", null, status);

    // A customer by code or loyalty card number.
    static LoyaltyState.Customer Find(LoyaltyState s, string text) => string.IsNullOrWhiteSpace(text) ? null
        : s.Customers.TryGetValue(text.Trim(), out var c) ? c
        : s.Customers.Values.FirstOrDefault(x => string.Equals(x.LoyaltyCardNumber, text.Trim(), StringComparison.OrdinalIgnoreCase));

    static Outcome Attach(Ctx x, LoyaltyState.Customer c)
    {
        if (c == null) return new("No customer matches that code or card.");
        x.S.Set(x.Uid, new(c.Code, null, null));
        return new();
    }

    static readonly (string Path, string Title, Func<Ctx, string> View, Func<Ctx, IFormCollection, Outcome> Act)[] Pages =
    {
        ("", "lorlaVel", x => "<ul>" + string.Concat(new[] { "FindCustomer", "QuickSignup", "QuickEdit", "ViewCustomer", "ApplyCoupon", "CreateOrder",
            "GiftCardBalance", "CheckInventory", "ExcludeDiscount" }.Select(p => $"<li><a href=\"{x.Root}/{p}{E(x.Query)}\">{p}</a></li>")) + "</ul>", null),
        ("FindCustomer", "Find Customer", x => Info(x.Customer) + Form("Find", ("CustomerCode", "Customer code or card", "")),
            (x, f) => Attach(x, Find(x.S, f["CustomerCode"]))),
        ("QuickSignup", "Quick Signup", x => Form("Sign up", ("FirstName", "First name", ""), ("CustomerCode", "Customer code (blank: new)", ""), ("LoyaltyCardNumber", "Card number", "")),
            (x, f) =>
            {
                if (string.IsNullOrWhiteSpace(f["FirstName"])) return new("A first name is needed.");
                var code = string.IsNullOrWhiteSpace(f["CustomerCode"]) ? Enumerable.Range(x.S.Customers.Count + 1, 1000).Select(n => $"C{n:0000}").First(c => !x.S.Customers.ContainsKey(c)) : f["CustomerCode"].ToString().Trim();
                if (x.S.Customers.ContainsKey(code)) return new($"Customer {code} exists already.");
                var c = x.S.Customers[code] = new() { Code = code, FirstName = f["FirstName"].ToString().Trim(), LoyaltyCardNumber = string.IsNullOrWhiteSpace(f["LoyaltyCardNumber"]) ? null : f["LoyaltyCardNumber"].ToString().Trim() };
                return Attach(x, c);
            }),
        ("QuickEdit", "Quick Edit", x => x.Customer == null ? Info(null) : Form("Save", ("FirstName", "First name", x.Customer.FirstName), ("LoyaltyCardNumber", "Card number", x.Customer.LoyaltyCardNumber)),
            (x, f) =>
            {
                if (x.Customer == null) return new("No customer on this cart.");
                if (string.IsNullOrWhiteSpace(f["FirstName"])) return new("A first name is needed.");
                (x.Customer.FirstName, x.Customer.LoyaltyCardNumber) = (f["FirstName"].ToString().Trim(), string.IsNullOrWhiteSpace(f["LoyaltyCardNumber"]) ? null : f["LoyaltyCardNumber"].ToString().Trim());
                return new();
            }),
        ("ViewCustomer", "View Customer", x => Info(x.Customer), null),
        ("ApplyCoupon", "Apply Coupon", x => $"<p>Coupons on this cart: {E(string.Join(", ", x.Cart.Coupons))}</p>" + Form("Apply", ("CouponCode", "Coupon code", "")),
            (x, f) =>
            {
                var code = f["CouponCode"].ToString().Trim();
                if (!x.S.Coupons.ContainsKey(code)) return new($"Coupon {code} is not known.");
                x.S.Set(x.Uid, new(null, new() { x.S.Coupons.Keys.First(k => string.Equals(k, code, StringComparison.OrdinalIgnoreCase)) }, null));
                return new();
            }),
        ("CreateOrder", "Create Order", x => Form("Create order", ("CustomerCode", "Order for customer (code or card)", x.Customer?.Code)),
            (x, f) =>
            {
                var o = Attach(x, Find(x.S, f["CustomerCode"]));
                if (o.Error == null) x.Cart.Status = "OrderCreated";
                return o;
            }),
        ("GiftCardBalance", "Gift Card Balance", x => Form("Check", ("CardNumber", "Card number", "")),
            (x, f) =>
            {
                if (x.Services.GetService<PaymentLedger>() is not { } ledger) return new("Card balances are not available.");
                lock (ledger)
                    return ledger.Cards.TryGetValue(f["CardNumber"].ToString().Trim(), out var a)
                        ? new(Result: $"<p>Card {E(f["CardNumber"])}: available balance {ledger.Available(a):0.00}</p>") : new($"Card {f["CardNumber"]} is not known.");
            }),
        ("CheckInventory", "Check Inventory", x => Form("Check", ("ProductCode", "Product code", "")),
            (x, f) =>
            {
                var d = x.Services.GetRequiredService<GridState>().For(x.LoginDomain ?? "");
                lock (d)
                {
                    var rows = d.Of("SOHAllocated").Values.Where(v => string.Equals(GridState.Str(v, "ProductCode"), f["ProductCode"].ToString().Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                    return rows.Count == 0 ? new($"No stock is held for {f["ProductCode"]}.")
                        : new(Result: string.Concat(rows.Select(v => $"<p>{E(GridState.Str(v, "InventoryLocationCode"))}: {E(v["ResetQuantity"])}</p>")));
                }
            }),
        ("ExcludeDiscount", "Exclude Discount", x => "<form method=\"post\">"
            + string.Concat(((x.Cart.Cart?["Lines"] as JsonArray) ?? new()).OfType<JsonObject>().Select(l => (string)l["ExternalId"]).Where(id => id != null).Select(id =>
                $"<p><label><input type=\"checkbox\" name=\"ExcludedLines\" value=\"{E(id)}\"{(x.Cart.ExcludedLines.Contains(id) ? " checked" : "")}> Line {E(id)}</label></p>"))
            + "<p><label>Other lines (comma-separated) <input type=\"text\" name=\"ExcludedLines\" value=\"\"></label></p><p><input type=\"submit\" value=\"Exclude\"></p></form>",
            (x, f) =>
            {
                x.S.Set(x.Uid, new(null, null, f["ExcludedLines"].SelectMany(v => (v ?? "").Split(',')).Select(v => v.Trim()).Where(v => v != "").ToList()));
                return new();
            }),
    };

    public static void MapPosPages(WebApplication app)
    {
        // POSSnippetsUrl is {base}/POS and the pages append /POS/..., so the pages answer under both roots.
        foreach (var root in new[] { "/POS", "/POS/POS" })
        {
            var close = root + "/Close";
            app.MapGet(close, () => Html("Done", "<p>You may close this window.</p>", null));
            app.MapGet(root + "/Alerts/{code}", (string code, string CartUID, LoyaltyState s) =>
            {
                lock (s)
                {
                    var alert = Guid.TryParse(CartUID, out var uid) && s.Carts.TryGetValue(uid, out var c)
                        ? c.Alerts.OfType<JsonObject>().FirstOrDefault(a => (string)a["SnippetCode"] == code) : null;
                    return alert == null ? Html(code, "<p>This cart holds no such alert.</p>", close, 404)
                        : Html(code, string.Concat((alert["Message"] as JsonArray ?? new()).Select(m => $"<p>{E((string)m)}</p>")), close);
                }
            });
            foreach (var page in Pages)
            {
                var path = root + (page.Path == "" ? "" : "/" + page.Path);
                async Task<IResult> Serve(HttpRequest req, LoyaltyState s)
                {
                    var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
                    lock (s)
                    {
                        if (!s.Sessions.ContainsKey(req.Query["SessionKey"].ToString())) return Html(page.Title, "<p>Invalid or expired session key.</p>", close, 401);
                        if (!Guid.TryParse(req.Query["CartUID"], out var uid)) return Html(page.Title, "<p>No cart (CartUID) given.</p>", close, 400);
                        var cart = s.Cart(uid);
                        var x = new Ctx(root, req.QueryString.Value, req.Query["LoginDomain"], uid, s, cart,
                            s.Customers.GetValueOrDefault(cart.CustomerCode ?? (string)cart.Cart?["Customer"]?["Code"] ?? ""), req.HttpContext.RequestServices);
                        var o = form != null && page.Act != null ? page.Act(x, form) : null;
                        if (o != null && o.Error == null && o.Result == null) return Results.Redirect($"{close}?CartUID={uid}");
                        return Html(page.Title, o?.Result ?? (o?.Error == null ? "" : $"<p><b>{E(o.Error)}</b></p>") + page.View(x), close);
                    }
                }
                app.MapGet(path, Serve);
                app.MapPost(path, Serve);
            }
        }
    }
}
