// Stands in for the lorlaVel payment engine: the SOAP 1.1 service at /WS35/Paymentengine.svc that the
// WCF contract in 002_ralraRix/src/PaymentEngine/Reference.cs calls, over a ledger of gift and loyalty cards.
using System.Globalization;
using System.Xml.Linq;

public class PaymentLedger
{
    public class Account { public decimal Balance; }
    public record Hold(Account Account, decimal Amount);
    public readonly Dictionary<string, Account> Cards = new();      // by card number
    public readonly Dictionary<string, Account> Customers = new();  // by "customer|tender" (loyalty)
    public readonly Dictionary<string, Hold> Holds = new();         // by transaction code
    public readonly Dictionary<string, XElement> Redeems = new();   // replies by CommandUid
    public decimal Available(Account a) => a == null ? 0 : a.Balance - Holds.Values.Where(h => h.Account == a).Sum(h => h.Amount);
}

public static class PaymentEngineRoutes
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", Svc = "http://service.lorlavel.com/3.5",
        Sch = "http://schema.lorlavel.com/3.5";

    public static void MapPaymentEngine(WebApplication app)
    {
        var ledger = app.Services.GetRequiredService<PaymentLedger>();
        app.MapPost("/WS35/Paymentengine.svc", async (HttpRequest req) =>
        {
            var op = (await XDocument.LoadAsync(req.Body, LoadOptions.None, default)).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            if (op == null || op.Name.Namespace != Svc) return Fault("SystemFault", "Not a payment engine request.");
            if (req.Headers["SOAPAction"].ToString().Trim('"') != $"{Svc.NamespaceName}/PaymentEngine/{op.Name.LocalName}")
                return Fault("SystemFault", "SOAPAction does not match the operation.");
            if (string.IsNullOrWhiteSpace((string)op.Element(Svc + "deviceAccessKey"))) return Fault("SecurityFault", "No device access key.");
            var r = op.Element(Svc + "request");
            string S(string n) => string.IsNullOrEmpty((string)r?.Element(Sch + n)) ? null : (string)r.Element(Sch + n);
            decimal Amount() => decimal.Parse(S("Amount") ?? "0", CultureInfo.InvariantCulture);
            var customer = S("CustomerCode") ?? S("CustomerUid");
            lock (ledger)
            {
                // A card is found by its number, a loyalty account by customer and tender code.
                PaymentLedger.Account Find(bool create)
                {
                    if (S("CardNumber") is { } n && ledger.Cards.TryGetValue(n, out var c)) return c;
                    if (customer != null && ledger.Customers.TryGetValue(customer + "|" + S("TenderCode"), out c)) return c;
                    if (!create) return null;
                    return S("CardNumber") is { } k ? ledger.Cards[k] = new() : customer != null ? ledger.Customers[customer + "|" + S("TenderCode")] = new() : null;
                }
                XElement reply;
                switch (op.Name.LocalName)
                {
                    case "GetCardBalance":
                    {
                        // A card number the ledger doesn't hold is a gift card not provisioned.
                        var a = Find(false);
                        reply = a == null && S("CardNumber") != null ? Card("Invalid", 0, "Gift card is not provisioned.") : Card("Approved", ledger.Available(a));
                        break;
                    }
                    case "CardAuthorize":
                    {
                        var a = Find(false);
                        if (Amount() <= 0) reply = Card("Invalid", ledger.Available(a), "Amount must be positive.");
                        else if (a == null || Amount() > ledger.Available(a)) reply = Card("Declined", ledger.Available(a), "Insufficient balance.");
                        else
                        {
                            var code = Guid.NewGuid().ToString("N");
                            ledger.Holds[code] = new(a, Amount());
                            reply = Card("Approved", ledger.Available(a), null, code);
                        }
                        break;
                    }
                    case "CardRelease":
                        reply = S("TransactionCode") is { } rc && ledger.Holds.Remove(rc, out var released)
                            ? Card("Approved", ledger.Available(released.Account), null, rc) : Card("Invalid", 0, "Unknown transaction.");
                        break;
                    case "CardCapture":
                        if (S("TransactionCode") is not { } cc || !ledger.Holds.TryGetValue(cc, out var hold)) reply = Card("Invalid", 0, "Unknown transaction.");
                        else if (Amount() <= 0 || Amount() > hold.Amount) reply = Card("Declined", ledger.Available(hold.Account), "Capture must be positive and within the authorized amount.");
                        else
                        {
                            ledger.Holds.Remove(cc);
                            hold.Account.Balance -= Amount();
                            reply = Card("Approved", ledger.Available(hold.Account), null, cc);
                        }
                        break;
                    case "CardCredit":
                    {
                        var a = Amount() > 0 ? Find(true) : null;
                        if (a == null) reply = Card("Invalid", 0, "A positive amount and a card or customer are required.");
                        else { a.Balance += Amount(); reply = Card("Approved", ledger.Available(a), null, Guid.NewGuid().ToString("N")); }
                        break;
                    }
                    case "CardRedeem":
                    {
                        // A repeated CommandUid gets the first reply and is not debited twice.
                        if (S("CommandUid") is { } cmd && ledger.Redeems.TryGetValue(cmd, out var first)) { reply = first; break; }
                        var a = Find(false);
                        if (Amount() <= 0) reply = Card("Invalid", ledger.Available(a), "Amount must be positive.");
                        else if (a == null || Amount() > ledger.Available(a)) reply = Card("Declined", ledger.Available(a), "Insufficient balance.");
                        else { a.Balance -= Amount(); reply = Card("Approved", ledger.Available(a), null, Guid.NewGuid().ToString("N")); }
                        if (S("CommandUid") is { } c2) ledger.Redeems[c2] = reply;
                        break;
                    }
                    case "GiftCardActivate":
                        if (S("CardNumber") is not { } gc || Amount() < 0) reply = Card("Invalid", 0, "A card number and an amount of 0 or more are required.");
                        // A card held with no balance is provisioned, not yet sold.
                        else if (ledger.Cards.TryGetValue(gc, out var held) && held.Balance != 0) reply = Card("Declined", ledger.Available(held), "Gift card is already active.");
                        else
                        {
                            ledger.Cards[gc] = new() { Balance = Amount() };
                            reply = Card("Approved", Amount(), null, Guid.NewGuid().ToString("N"));
                        }
                        break;
                    default:
                        return Fault("SystemFault", "Operation not supported: " + op.Name.LocalName);
                }
                return Xml(new XElement(Svc + (op.Name.LocalName + "Response"), new XElement(reply) { Name = Svc + (op.Name.LocalName + "Result") }));
            }
        });
        // Stand-in only: sets a card's balance (by card number), a customer's loyalty balance (by
        // customer and tender code), or both on one account.
        app.MapPost("/stand-in/PaymentEngine/Cards", (string cardNumber, string customerCode, string tenderCode, decimal balance) =>
        {
            lock (ledger)
            {
                var a = new PaymentLedger.Account { Balance = balance };
                if (cardNumber != null) ledger.Cards[cardNumber] = a;
                if (customerCode != null) ledger.Customers[customerCode + "|" + tenderCode] = a;
                return Api.Ok(new { cardNumber, customerCode, tenderCode, balance });
            }
        });
    }

    // CardResponse members in the serializer's (alphabetical) order.
    static XElement Card(string status, decimal available, string message = null, string code = null) =>
        new("Result", new XAttribute(XNamespace.Xmlns + "a", Sch.NamespaceName),
            new XElement(Sch + "AvailableBalance", available.ToString(CultureInfo.InvariantCulture)),
            message == null ? null : new XElement(Sch + "Message", message),
            new XElement(Sch + "Status", status),
            code == null ? null : new XElement(Sch + "TransactionCode", code));

    static IResult Xml(XElement body, int status = 200) =>
        Results.Content(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName),
            new XElement(Soap + "Body", body))).ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", null, status);

    static IResult Fault(string detail, string message) =>
        Xml(new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", message),
            new XElement("detail", new XElement(Sch + detail))), 500);
}
