/*
 * Runs the register actions through PosFixture and answers the windows they open with xdotool. Run
 * records the top-level windows already there; a background task then polls for new ones and sends
 * keys chosen by each window's title until the action exits. Enter and Card are the usual answer
 * functions, and a test may wrap them to treat one title differently. After the run, tests read
 * the held cart's discount and payment rows, the keys sent to the register and balances from the
 * payment engine. A setting changed for one test is set back before that test's asserts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using lorlaVel.Connectors;
using POSLibrary.Helpers;
using ralraRix.GiftAndLoyalty;
using ralraRix.Helper;
using Xunit;

namespace Tests
{
    /// <summary>002's discount, tender, void and configuration actions and its gates, run as the register runs them.</summary>
    public class PosTenderTests : IClassFixture<PosFixture>
    {
        private readonly PosFixture _f;
        public PosTenderTests(PosFixture f) { _f = f; }

        /// <summary>
        /// Returns xdotool's trimmed output on exit code 0 and null otherwise; callers read null as
        /// a window gone or a command failed.
        /// </summary>
        private static string Xdo(string args)
        {
            var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            var text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode == 0 ? text.Trim() : null;
        }

        /// <summary>
        /// Runs an action while answering each new top-level window of it: `answer` gives the xdotool commands for its title,
        /// separated by ';', WID standing for the window (null: leave it). Returns the exit code and the titles answered.
        /// </summary>
        private (int Exit, List<string> Seen) Run(string action, Func<string, string> answer, params string[] env)
        {
            // Finds visible top-level windows whose name matches ^, which every name does; the ids
            // come back one per line.
            const string search = "search --onlyvisible --maxdepth 1 --name \"^\"";
            var seen = new List<string>();
            // Windows open before the action belong to the register, and they never get keys.
            var handled = new HashSet<string>((Xdo(search) ?? "").Split('\n')); // the register's windows
            var done = false;
            var driver = Task.Run(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    // HashSet.Add is false for an id already handled, so each new window is taken
                    // up once.
                    foreach (var id in (Xdo(search) ?? "").Split('\n').Where(id => id != "" && handled.Add(id)))
                    {
                        // A title with no answer is released, so later polls look at that window
                        // again, by then perhaps renamed.
                        if (answer(Xdo("getwindowname " + id)) == null) { handled.Remove(id); continue; }
                        Thread.Sleep(700);
                        // Named and focused again after the pause: a window shown only for a moment is gone (its keys would reach the register).
                        var title = Xdo("getwindowname " + id);
                        var keys = title == null ? null : answer(title);
                        // windowfocus --sync waits for the focus; if it fails, the window is
                        // released to be tried again.
                        if (keys == null || Xdo($"windowfocus --sync {id}") == null) { handled.Remove(id); continue; }
                        // seen is filled on the driver's thread and read by the test once Run
                        // returns.
                        lock (seen) seen.Add(title);
                        // WID becomes the window id. Each step is its own xdotool call, 300 ms
                        // apart.
                        foreach (var step in keys.Replace("WID", id).Split(';')) { Xdo(step); Thread.Sleep(300); }
                    }
                    Thread.Sleep(300);
                }
            });
            var exit = _f.Run(action, 40000, env);
            // Stopping the loop and waiting on the driver means no keys arrive after Run returns,
            // and seen is complete.
            Volatile.Write(ref done, true);
            driver.Wait();
            return (exit, seen);
        }

        /// <summary>Leaves the overlay and the calculate/approve progress windows alone, presses Enter on every other window.</summary>
        private static string Enter(string title) => title == "lorlaVel" || title == "lorlaVel Discounts" || title == "lorlaVel Approval" || title == "lorlaVel Discount Summary" ? null : "key Return";
        /// <summary>Types the card number into GiftForm's card box and presses Enter (Approve); Enter on the rest.</summary>
        private static Func<string, string> Card(string number) =>
            t => t == "lorlaVel - Gift and Loyalty" ? $"windowraise WID;mousemove --window WID 250 140 click 1;type {number};key Return" : Enter(t);
        /// <summary>
        /// Gives the line id and amount of each discount row in sequence order; an order discount's
        /// entry starts with the colon.
        /// </summary>
        private List<string> Discounts() => _f.Rows("SELECT LineExternalId, Discount FROM lorlaVelCartLineDiscounts WHERE CartUid=@p0 ORDER BY DiscountSequenceNumber", _f.CartUid)
            .Select(r => $"{r[0]}:{Convert.ToDecimal(r[1]):0.00}").ToList();
        /// <summary>
        /// Single throws unless the cart has exactly one payment row.
        /// </summary>
        private (string, decimal, string) Payment()
        {
            var r = _f.Rows("SELECT TenderCode, Amount, CardNumber FROM lorlaVelCartPayments WHERE CartUid=@p0", _f.CartUid).Single();
            return ((string)r[0], Convert.ToDecimal(r[1]), (string)r[2]);
        }
        private PaymentEngineService Payments() => new PaymentProcessor(new ServiceUrls { PaymentApiUrl = _f.Cloud.BaseUrl }, "test").GetPaymentService();
        /// <summary>
        /// Reads the available balance of a card for a customer and tender straight from the
        /// payment engine.
        /// </summary>
        private decimal Balance(string card, string customer, string tender) => Payments().GiftCardBalanceAsync(customer, card, tender, false, CancellationToken.None).Result.AvailableBalance;

        [Fact]
        public void ApplyDiscountWritesTheCustomersDiscounts()
        {
            _f.HoldCart("C100");
            Assert.Equal(new[] { "F9", "F9" }, _f.NewKeys(() => Assert.Equal(0, Run("applydiscount", Enter).Exit))); // hold/recall, then after the rows
            Assert.Equal(new[] { "1:2.00", "2:2.00" }, Discounts()); // 10 % of 20 x1 and of 10 x2, BLITDIS rows
        }

        [Fact]
        public void PreviewDiscountShowsTheSummaryAndAppliesTheCoupon()
        {
            _f.HoldCart("C100");
            // The engine's cart holds coupon SAVE5, so the summary has an order discount to show;
            // pressing Return on the summary applies it.
            _f.Post("/stand-in/LoyaltyEngine/Carts/" + _f.CartUid, "{\"Coupons\":[\"SAVE5\"]}");
            _f.Setting("IS_DISCOUNT_SUMMARY", "true");
            List<string> seen = null;
            // seen is set inside the NewKeys callback, so both the window titles and the keys are
            // kept.
            var sent = _f.NewKeys(() => seen = Run("previewdiscount", t => t == "lorlaVel Discount Summary" ? "key Return" : Enter(t)).Seen); // Apply
            // Set back before the asserts, so a failing assert doesn't leave the summary on for
            // later tests.
            _f.Setting("IS_DISCOUNT_SUMMARY", "false");
            Assert.Contains("lorlaVel Discount Summary", seen);
            Assert.Equal(new[] { "F9", "F9" }, sent);
            // The coupon is written as an order discount row after the two line rows.
            Assert.Equal(new[] { "1:2.00", "2:2.00", ":5.00" }, Discounts());
            Assert.Equal(0.125m, Convert.ToDecimal(_f.Sql("SELECT DiscountPercent FROM lorlaVelCartLineDiscounts WHERE CartUid=@p0 AND IsOrderDiscount = 1", _f.CartUid))); // 5.00 of 40.00
        }

        [Fact]
        public void PretenderWritesApprovesAndShowsTheRewards()
        {
            _f.HoldCart("C100");
            var (exit, seen) = Run("pretender", Enter);
            // The Pre-Tender window is the last one answered.
            Assert.Equal((0, "lorlaVel Pre-Tender"), (exit, seen.Last()));
            Assert.Equal(new[] { "1:2.00", "2:2.00" }, Discounts());
        }

        [Fact]
        public void LoyaltyPaysTheTicketFromTheBalance()
        {
            // One line, SKU1 at 20 x1, so the loyalty payment is 20.
            _f.HoldCart("C100", ("SKU1", 20m, 1m));
            // A loyalty card L100 for C100 under tender LOY, holding 25; 5 remains after paying
            // 20.
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=L100&customerCode=C100&tenderCode=LOY&balance=25", "");
            // Hold/recall; the discount's rows, then the register's recalculation; after the payment row; paid in full, the complete button.
            Assert.Equal(new[] { "F9", "F9", "F9", "F9", "F12" }, _f.NewKeys(() => Run("loyalty", Enter)));
            Assert.Equal(("LOY", 20m, "L100"), Payment());
            Assert.Equal(5m, Balance("L100", "C100", "LOY"));
        }

        [Fact]
        public void GiftCardPaysTheTicket()
        {
            _f.HoldCart();
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=G1&balance=50", "");
            // G1 pays the held cart's whole 40, leaving 10 of its 50; the F12 after the payment
            // row completes the ticket.
            Assert.Equal(new[] { "F9", "F9", "F12" }, _f.NewKeys(() => Run("giftcard", Card("G1"))));
            Assert.Equal(("GIFT", 40m, "G1"), Payment());
            Assert.Equal(10m, Balance("G1", null, "GIFT"));
        }

        [Fact]
        public void AnUnknownGiftCardIsNotProvisioned()
        {
            _f.HoldCart();
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=G2&balance=50", "");
            // Check Balance of G9: "Unable to get balance on card G9. Gift card is not provisioned." leaves the amount owed as it
            // was (a balance of 0 would lower it to 0), so G2 then pays all of it.
            const string giftForm = "search --onlyvisible --name \"^lorlaVel - Gift and Loyalty$\" windowfocus --sync mousemove --window %1 250 140 click 1";
            // On the gift form: type G9 and press alt+b (Check Balance). On the processing window:
            // close the message, return to the form, erase G9 with End and two Backspaces, type G2
            // and approve.
            Run("giftcard", t => t == "lorlaVel - Gift and Loyalty" ? "windowraise WID;mousemove --window WID 250 140 click 1;type G9;key alt+b"
                : t == "lorlaVel - Gift and Loyalty Processing" ? $"key Return;{giftForm};key End BackSpace BackSpace;type G2;key Return" : Enter(t));
            Assert.Equal(("GIFT", 40m, "G2"), Payment());
        }

        [Fact]
        public void ActivateGiftCardRecordsTheCardSold()
        {
            // A line GC50 at 50 x1 is the card being sold; N1 exists with 0.
            _f.HoldCart(null, ("GC50", 50m, 1m));
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=N1&balance=0", ""); // provisioned, not yet sold
            Run("activategiftcard", Card("N1"));
            var card = _f.Rows("SELECT CardNumber, Amount, LineExternalId FROM lorlaVelNewGiftCards WHERE CartUid=@p0", _f.CartUid).Single();
            Assert.Equal(("N1", 50m, 1L), ((string)card[0], Convert.ToDecimal(card[1]), Convert.ToInt64(card[2])));
        }

        [Fact]
        public void VoidReleasesTheHoldsAndClearsTheCart()
        {
            _f.HoldCart();
            _f.Post("/stand-in/PaymentEngine/Cards?cardNumber=V1&balance=50", "");
            // Takes a hold of 30 on V1 outside the action and records it as the cart's gift
            // payment, so the void finds it; the balance is 50 - 30 = 20 until it is released.
            var hold = Payments().AuthorizeCardAsync(new TenderTransaction(TenderTransactionType.Gift, TenderActions.Charge, "GIFT", "V1", false, 30, null),
                CancellationToken.None).Result.TransactionCode;
            _f.Sql("INSERT INTO lorlaVelCartPayments (CartUid, CardNumber, TenderCode, TransactionCode, Amount, IsGiftCard) VALUES (@p0, 'V1', 'GIFT', @p1, 30, 1)", _f.CartUid, hold);
            Assert.Equal(20m, Balance("V1", null, "GIFT"));
            Assert.Equal(0, Run("voidcurrentticket", Enter).Exit);
            // The void gives the 30 back and deletes the cart and its payment rows.
            Assert.Equal(50m, Balance("V1", null, "GIFT"));
            Assert.Equal(0L, Convert.ToInt64(_f.Sql("SELECT COUNT(*) FROM lorlaVelCarts WHERE CartUid=@p0", _f.CartUid)));
            Assert.Equal(0L, Convert.ToInt64(_f.Sql("SELECT COUNT(*) FROM lorlaVelCartPayments WHERE CartUid=@p0", _f.CartUid)));
        }

        [Fact]
        public void ConfigurationSavesTheSettingsEncrypted()
        {
            // The settings file is restored right after the saved copy is loaded, before any
            // assert.
            var before = File.ReadAllText(_f.SettingsFile);
            // Only the main configuration window is answered, with alt+s; every other window is
            // left alone.
            Run("configuration", t => t == "lorlaVel Counterpoint Connector" ? "key alt+s" : null); // Save
            var saved = System.Xml.Linq.XDocument.Load(_f.SettingsFile).Root;
            File.WriteAllText(_f.SettingsFile, before);
            Assert.NotNull(saved.Element("IS_HIDE_PRETENDER_SCREEN")); // every setting is written, not only the ones given
            // ACCESS_KEY is stored as cipher text and decrypts back to the fixture's key.
            Assert.NotEqual(_f.AccessKey, saved.Element("ACCESS_KEY").Value);
            Assert.Equal(_f.AccessKey, CryptoGraphyHelper.DecryptCipherTextToPlainText(saved.Element("ACCESS_KEY").Value));
        }

        [Fact]
        public void UnknownActionShowsTheSetupWarning()
        {
            _f.HoldCart();
            var seen = Run("nosuchaction", Enter).Seen; // "not supporting this action" (no caption), then frmSetupWarning
            Assert.Equal(new[] { "", "lorlaVel Counterpoint Connector" }, seen.Skip(seen.Count - 2));
        }

        [Fact]
        public void EnableInTheDisabledGateGoesOnWithTheRegistersCart()
        {
            _f.HoldCart("C100");
            // With the connector disabled, the gate's window is answered with alt+e, and the run
            // goes on with the held cart.
            _f.Setting("EnablebLoyal", "false");
            var sent = _f.NewKeys(() => Run("applydiscount", t => t == "lorlaVel Counterpoint Connector" ? "key alt+e" : Enter(t))); // frmDisableEnablebLoyal: Enable
            _f.Setting("EnablebLoyal", "true");
            // Gives the same two keys and the same rows as a plain applydiscount.
            Assert.Equal(new[] { "F9", "F9" }, sent);
            Assert.Equal(new[] { "1:2.00", "2:2.00" }, Discounts());
        }

        /// <summary>
        /// Each row gives the setting, the value that trips the gate, the value set back, the
        /// warning windows expected and the keys sent.
        /// </summary>
        [Theory]
        [InlineData("EnablebLoyal", "false", "true", 1, 0)] // frmDisableEnablebLoyal
        [InlineData("IS_NCR_SETTINGS_TESTPASS", "false", "true", 1, 0)] // frmConfigurationSettingsWarning
        [InlineData("DEVICE_CODE", "D9", "", 2, 1)] // no session for D9: frmServerOfflineWarning, then "Unable to get Device Session Key."
        public void GatesStopTheRunWithTheirWarning(string setting, string value, string restore, int windows, int keys)
        {
            _f.HoldCart();
            _f.Setting(setting, value);
            List<string> seen = null;
            // Escape closes every warning window; other windows get Enter.
            var sent = _f.NewKeys(() => seen = Run("applydiscount", t => t == "lorlaVel Counterpoint Connector" ? "key Escape" : Enter(t)).Seen);
            _f.Setting(setting, restore);
            Assert.Equal(windows, seen.Count(t => t == "lorlaVel Counterpoint Connector"));
            Assert.Equal(keys, sent.Length);
            // A stopped run writes no discount rows.
            Assert.Empty(Discounts());
        }
    }
}
