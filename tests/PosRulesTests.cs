/*
 * Checks the rules under the register actions by calling the library classes directly:
 * CartProcessor writing discount rows, FinancialCard reading a card number from swipe tracks,
 * TenderTransaction masking it, and GiftAndLoyaltyProcessor taking a gift card tender. The loyalty
 * engine and the payment engine both point at the cloud fixture's base URL. The register database
 * fixture supplies the held carts. Tender holds a fresh cart, provisions a device session for its
 * access key and calls Process("giftcard"). Meanwhile a WinForms timer answers each GiftForm with
 * the next step and records the amount that form offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using ralraRix;
using ralraRix.GiftAndLoyalty;
using ralraRix.Helper;
using Xunit;

namespace Tests
{
    /// <summary>002's rules under the actions: discount rows, tender amounts, card numbers, the payment engine's answers.</summary>
    public class PosRulesTests : IClassFixture<RegisterDbFixture>, IClassFixture<CloudFixture>
    {
        private readonly RegisterDbFixture _db;
        private readonly string _url;
        /// <summary>
        /// Both service URLs point at the one cloud, so the seeding, the tendering and the balance
        /// checks all reach the same cards.
        /// </summary>
        private readonly ServiceUrls _urls;

        public PosRulesTests(RegisterDbFixture db, CloudFixture cloud)
        {
            _db = db;
            _url = cloud.Cloud.BaseUrl;
            _urls = new ServiceUrls { LoyaltyEngineApiUrl = _url, PaymentApiUrl = _url };
            Configurations.Instance.KEY_STROKE = "{F9}"; // no register window here: the hold/recall key is simply not delivered
        }

        /// <summary>
        /// Builds a new payment service on each call, under a constant device key; tests use it
        /// inside Tender and also to read a balance afterwards.
        /// </summary>
        private PaymentEngineService Payments() => new PaymentProcessor(_urls, "device-key").GetPaymentService();
        /// <summary>
        /// Seeds a card with a balance on the cloud; EnsureSuccessStatusCode throws if seeding
        /// fails, so a test never goes on to tender against a card that isn't there.
        /// </summary>
        private void Card(string number, decimal balance) =>
            new HttpClient().PostAsync($"{_url}/stand-in/PaymentEngine/Cards?cardNumber={number}&balance={balance}", null).Result.EnsureSuccessStatusCode();

        /// <summary>
        /// Each row becomes line:amount:percent:sequence, in sequence order, with the amount to two
        /// places and the percent to at most three. An order discount has no line id, so its entry
        /// starts with the colon.
        /// </summary>
        private List<string> DiscountRows(Guid uid) =>
            _db.Sql.Rows("SELECT LineExternalId, Discount, DiscountPercent, DiscountSequenceNumber FROM lorlaVelCartLineDiscounts WHERE CartUid=@p0 ORDER BY DiscountSequenceNumber", uid)
                .Select(r => $"{r[0]}:{Convert.ToDecimal(r[1]):0.00}:{Convert.ToDecimal(r[2]):0.###}:{r[3]}").ToList();

        [Fact]
        public void DiscountRowsAreRoundedNumberedAndFiltered()
        {
            var uid = _db.HeldCart(); // discount sequence 4: rows are numbered from 7
            // Only the ticket's store and station are given; the cart tables are written with no
            // loyalty engine service.
            var processor = new CartProcessor(null, new HoldTicket { STORE_ID = "S1", STATION_ID = "D1" }, null, null);
            // Line totals are 10 + 10 + 10 = 30. The middle line has no discount and gets no row.
            // The third line has no ExternalId, yet its row is numbered 3, its place in the list.
            var cart = new Cart { Uid = uid, Discount = 0.67m, Lines = new List<CartLine> {
                new CartLine { ExternalId = "1", Price = 10, Quantity = 1, Discount = 0.335m },
                new CartLine { Price = 5, Quantity = 2 },
                new CartLine { Price = 10, Quantity = 1, Discount = 0.335m } } };
            // The third row keeps the percent of 0.335 on 10 (0.0335, shown as 0.034) though its
            // amount drops to 0.33. The order discount 0.67 on 30 is 0.0223, shown as 0.022.
            processor.UpdatebLoyalCartTables(new CalculatedCart { Cart = cart });
            // 0.34 + 0.34 is rounded per line; the last line gives back the cent the total 0.67 lacks; the order discount's percent is of the line totals (30).
            Assert.Equal(new[] { "1:0.34:0.034:7", "3:0.33:0.034:8", ":0.67:0.022:9" }, DiscountRows(uid));

            cart.Lines = new List<CartLine> {
                new CartLine { ExternalId = "3", Price = 10, Quantity = 1, Discount = 1, ExternallyAppliedDiscount = true },
                new CartLine { ExternalId = "1", Price = 10, Quantity = -1, Discount = 1, ExternallyAppliedDiscount = true, DiscountReasonCode = "blitdis" },
                new CartLine { ExternalId = "2", Price = 10, Quantity = -1, Discount = 1, ExternallyAppliedDiscount = true, DiscountReasonCode = "blordis" } };
            cart.ExternallyAppliedDiscount = true;
            // Line totals are 10 - 10 - 10 = -10, so the order discount of -2 is written with
            // percent -2 / -10 = 0.2, and the rows are numbered from 7 again.
            cart.Discount = -2;
            processor.UpdatebLoyalCartTables(new CalculatedCart { Cart = cart });
            // Applied elsewhere: only return lines of BLITDIS or BLORDIS (any case) and a negative order discount are written, they replace the
            // earlier rows, and the last line takes nothing of the line not written.
            Assert.Equal(new[] { "1:-1.00:0.1:7", "2:-1.00:0.1:8", ":-2.00:0.2:9" }, DiscountRows(uid));

            // A cart uid with no held cart behind it: the update writes no rows and throws
            // nothing.
            var unknown = Guid.NewGuid();
            processor.UpdatebLoyalCartTables(new CalculatedCart { Cart = new Cart { Uid = unknown, Discount = 1, Lines = new List<CartLine>() } });
            Assert.Empty(DiscountRows(unknown));
        }

        [Fact]
        public void CardNumbersAreReadFromTracksAndMasked()
        {
            // From track one the number is read between B and ^; from track two, between ; and =.
            // A bare string is taken whole.
            Assert.Equal("6001234567890123", new FinancialCard("%B6001234567890123^DOE/JANE^2512101?").CardNumber);
            Assert.Equal("6001234567890123", new FinancialCard(";6001234567890123=2512101?").CardNumber);
            Assert.Equal("7001", new FinancialCard("7001").CardNumber);
            // With the fourth argument true, every digit but the last four becomes *. A four-digit
            // number with it false comes back as it is.
            Assert.Equal("************0123", new TenderTransaction(TenderTransactionType.Gift, TenderActions.Charge, "GC", "6001234567890123", true, 5, null).GetCardNumberMask());
            Assert.Equal("0123", new TenderTransaction(TenderTransactionType.Gift, TenderActions.Charge, "GC", "0123", false, 5, null).GetCardNumberMask());
        }

        /// <summary>Runs the giftcard tender on a held ticket (total 100, 30 tendered), each GiftForm handled by the next step.</summary>
        private (GiftAndLoyaltyProcessor, List<decimal>, Guid) Tender(params Action<GiftForm>[] steps)
        {
            // Process blocks this thread, so the timer's ticks arrive only through the message
            // loop its forms run. The WinForms context keeps awaited work on this same thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var uid = _db.HeldCart();
            // Creates a device session with a new connector key for S1/D1; its AccessKey
            // authorizes the loyalty engine calls.
            var key = new ProvisioningService(new HttpClient(), _url).CreateProvisionDeviceSessionAsync(new ProvisionDeviceSessionCommand
                { ConnectorKey = Guid.NewGuid().ToString(), StoreCode = "S1", DeviceCode = "D1" }).Result.AccessKey;
            // A single line of 100; with the held cart's 30 already tendered, 70 is owed.
            var ticket = new HoldTicket { STORE_ID = "S1", STATION_ID = "D1", lorlaVelCart = new Cart { Uid = uid, Lines = new List<CartLine> {
                new CartLine { ExternalId = "1", ProductCode = "A1", Price = 100, Quantity = 1 } } } };
            var processor = new GiftAndLoyaltyProcessor(new CartProcessor(new LoyaltyEngineServices(_urls, key), ticket, null, null), Payments(), new POSDBHelper());
            var offered = new List<decimal>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Takes the first visible GiftForm not yet tagged. Tag marks a form already
                    // answered, so a form that stays open over several ticks gets only one step.
                    var form = Application.OpenForms.OfType<GiftForm>().FirstOrDefault(f => f.Visible && f.Tag == null);
                    // Once every step has run, any further forms are left unanswered.
                    if (form == null || offered.Count >= steps.Length) return;
                    form.Tag = offered.Count;
                    // The amount is read before the step runs, so it is what the form offered: the
                    // amount still owed.
                    offered.Add(form.CardAmount);
                    steps[offered.Count - 1](form);
                };
                timer.Start();
                processor.Process("giftcard");
            }
            return (processor, offered, uid);
        }

        private static Action<GiftForm> Pay(string card, decimal? amount = null, bool more = false) => form =>
        {
            form.Controls["txtCardNumber"].Text = card;
            // The amount is set in both CardAmount and the visible box, as two decimals; with no
            // amount given, both keep what the form offered.
            if (amount.HasValue) { form.CardAmount = amount.Value; form.Controls["txtAmount"].Text = amount.Value.ToString("f2"); }
            ((CheckBox)form.Controls["cbMultipleCards"]).Checked = more;
            ((Button)form.Controls["btnApprove"]).PerformClick();
        };

        [Fact]
        public void GiftCardsPayWhatIsOwedAndCompleteOnlyWhenAllIsPaid()
        {
            Card("8101", 100);
            // Two forms run. The first offers 70; the step pays 50 and asks for more cards. The
            // second offers 20 and is paid whole, so the ticket completes with two authorizations.
            var (processor, offered, uid) = Tender(Pay("8101", 50, more: true), Pay("8101"));
            Assert.Equal(new[] { 70m, 20m }, offered); // 100 total less 30 tendered, then what the first card left
            Assert.True(processor.isCompletedTicket);
            Assert.Equal(2, new POSDBHelper().GetAuthorizedGiftAndLoyaltyTransactionCodes(uid).Count());

            (processor, offered, _) = Tender(Pay("8101", 25));
            // On a second held cart, 25 of the 70 is paid with no more cards, so the ticket stays
            // open.
            Assert.Equal(new[] { 70m }, offered);
            Assert.False(processor.isCompletedTicket);
            // 100 less 50, 20 and 25 leaves 5 on the card.
            Assert.Equal(5m, Payments().GiftCardBalanceAsync(null, "8101", "GC", false, CancellationToken.None).Result.AvailableBalance);
        }
    }
}
