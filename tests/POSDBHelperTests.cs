/*
 * Tests POSDBHelper against a server from StandIn that RegisterDbFixture prepares once for the
 * whole class. The fixture points the settings file at the server and seeds the GC pay code, a
 * manager and a cashier, ticket 7 with a total of 100 and 30 tendered, and the BLITDIS discount
 * code. Each test adds its own held cart through HeldCart and then calls helper methods that read
 * and write the lorlaVel cart tables, checking the rows with direct SQL through Run. The fixture
 * is shared, so carts from earlier tests stay in the tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Helpers;
using POSLibrary.Models;
using Xunit;

namespace Tests
{
    /// <summary>The SQL Server stand-in with the settings pointing at it and the register's set-up rows.</summary>
    public sealed class RegisterDbFixture : IDisposable
    {
        /// <summary>
        /// The server is started in the field initializer, before the constructor saves its
        /// connection string to the settings.
        /// </summary>
        public readonly StandIn Sql = StandIn.StartSqlServer();

        public RegisterDbFixture()
        {
            new ConfigurationRepository().Save(new Configurations { DATABASE_CONNECTION_STR = Sql.ConnectionString, DATABASENAME = "CPSQL", GIFTCARD_TENDER_CODE = "GC" });
            Configurations.Instance = null; // the next read reloads the settings file
            Run("INSERT INTO PS_PAY_COD (PAY_COD) VALUES ('GC'); INSERT INTO SY_USR (USR_ID, IS_MGR) VALUES ('MGR', 'Y'), ('CASHIER', 'N');" +
                "INSERT INTO PS_DOC_HDR (DOC_ID, TKT_NO) VALUES (7, 'T7'); INSERT INTO PS_DOC_HDR_TOT (DOC_ID, TOT, TOT_TND) VALUES (7, 100, 30);" +
                "INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD) VALUES (100000000000001, 'BLITDIS')");
        }

        /// <summary>A statement run as the register does; @p0, @p1… are the values.</summary>
        public object Run(string sql, params object[] values) => Sql.Sql(sql, values);

        /// <summary>A cart as the register writes it at hold/recall (updated flag on) for ticket 7.</summary>
        public Guid HeldCart()
        {
            var uid = Guid.NewGuid();
            // IsUpdated starts at 1 and DiscountSequenceNumber at 4, which
            // GetCurrentDiscountSequenceNumber later returns.
            Run("INSERT INTO lorlaVelCarts (CartUid, StoreCode, DeviceCode, DocId, TicketNumber, CashierCode, DiscountSequenceNumber, IsUpdated) VALUES (@p0, 'S1', 'D1', 7, 'T7', 'MGR', 4, 1)", uid);
            return uid;
        }

        public void Dispose() => Sql.Dispose();
    }

    public class POSDBHelperTests : IClassFixture<RegisterDbFixture>
    {
        private readonly RegisterDbFixture _db;
        private readonly POSDBHelper _helper = new POSDBHelper();

        public POSDBHelperTests(RegisterDbFixture db) { _db = db; }

        [Fact]
        public void HeldCartIsFoundAndItsCalculationSavedAndReadBack()
        {
            // After ResetCartFlags no cart counts as updated, so GetFirstCartUid gives Guid.Empty
            // until HeldCart adds a flagged cart.
            _helper.ResetCartFlags();
            Assert.Equal(Guid.Empty, _helper.GetFirstCartUid());
            var uid = _db.HeldCart();
            Assert.Equal(uid, _helper.GetFirstCartUid());
            Assert.Equal(uid, _helper.GetCartUidFrombLoyalCartsTable("S1", "D1"));
            // The cart's cashier is MGR, whom the fixture seeded as a manager.
            Assert.True(_helper.CheckIfManager(_helper.GetCartFrombLoyalTable(uid).CashierCode));

            var line = new CartLine { ExternalId = "2", ProductCode = "A1", Price = 20, Quantity = 2, Discount = 1.5m, TaxDetails = new List<TaxDetail> { new TaxDetail { Amount = 3.2m } } };
            _helper.SaveCartTobLoyalTable(new CalculatedCart { Cart = new Cart { Uid = uid, Discount = 5, DiscountReasonCode = "BLORDIS",
                Customer = new Customer { Code = "C1", FirstName = "Ann", CurrentLoyaltyCurrency = 12.5m } } }, "S1", "D1", "LOYAL");
            // Line "10" is saved before line "2", yet it is read back second, so lines come back
            // neither in insertion order nor in plain string order.
            _helper.SaveCartLineTobLoyalTable(new CartLine { ExternalId = "10", ProductCode = "B2", Price = 4, Quantity = 1 }, uid);
            _helper.SaveCartLineTobLoyalTable(line, uid);
            // Saving the same line again with a new discount updates it in place, and the table's
            // row version grows, which the byte-wise compare checks.
            var before = _helper.GetCartLineTableRowVersion(uid);
            line.Discount = 2;
            _helper.SaveCartLineTobLoyalTable(line, uid);
            Assert.True(System.Collections.StructuralComparisons.StructuralComparer.Compare(_helper.GetCartLineTableRowVersion(uid), before) > 0);

            var cart = _helper.GetCartFrombLoyalTable(uid);
            Assert.Equal(("C1", "Ann", 12.5m, 5m, "BLORDIS"), (cart.Customer.Code, cart.Customer.FirstName, cart.Customer.CurrentLoyaltyCurrency.Value, cart.Discount, cart.DiscountReasonCode));
            Assert.Equal(new[] { "2", "10" }, cart.Lines.Select(l => l.ExternalId));
            Assert.Equal((2m, 2m, 3.2m), (cart.Lines[0].Quantity, cart.Lines[0].Discount, cart.Lines[0].TaxDetails.Single().Amount));

            Assert.Equal(4, _helper.GetCurrentDiscountSequenceNumber(uid));
            // GetDiscountId looks up the DISC_ID for BLITDIS, and that id is stored as
            // CpDiscountId on the line discount row.
            _helper.SaveCartLineDiscountTobLoyalTable(uid, "A1", false, 4, 0.1m, "BLITDIS", _helper.GetDiscountId("BLITDIS"), "BLITDIS", "2", 7);
            Assert.Equal("100000000000001", _db.Run("SELECT CpDiscountId FROM lorlaVelCartLineDiscounts WHERE CartUid=@p0", uid)?.ToString());
            // Deleting by table name removes only this cart's rows from the named table.
            _helper.DeleteRowsFrombLoyalTable(uid, "lorlaVelCartLineDiscounts");
            Assert.Equal(0, Convert.ToInt32(_db.Run("SELECT COUNT(*) FROM lorlaVelCartLineDiscounts WHERE CartUid=@p0", uid)));
        }

        [Fact]
        public void PaymentsAreListedReleasedAndCleared()
        {
            var uid = _db.HeldCart();
            // A gift card payment and a loyalty payment are saved, and both codes are listed in
            // the order they were saved.
            _helper.SaveCartPaymentTobLoyalTable(uid, "C1", "GC", 20, "TX1", "6001");
            _helper.SaveCartPaymentTobLoyalTable(uid, "C1", "LOY", 10, "TX2", "Ann's Loyalty");
            Assert.Equal(new[] { "TX1", "TX2" }, _helper.GetAuthorizedGiftAndLoyaltyTransactionCodes(uid));
            // Payments are numbered in the order saved, so the second gets 2. TX1 is flagged as a
            // gift card because its pay code GC matches GIFTCARD_TENDER_CODE in the settings.
            Assert.Equal((2L, true), (Convert.ToInt64(_db.Run("SELECT PaymentSequenceNumber FROM lorlaVelCartPayments WHERE TransactionCode='TX2'")),
                Convert.ToBoolean(_db.Run("SELECT IsGiftCard FROM lorlaVelCartPayments WHERE TransactionCode='TX1'"))));
            Assert.Empty(_helper.GetDeletedAuthorizedGiftAndLoyaltyTransactionCodes(uid));

            _db.Run("UPDATE lorlaVelCartPayments SET IsDeleted=1 WHERE TransactionCode='TX1'"); // the cashier removed the tender
            // Only payments marked IsDeleted appear here. Deleting TX1 then also drops it from the
            // authorized list.
            Assert.Equal(new[] { "TX1" }, _helper.GetDeletedAuthorizedGiftAndLoyaltyTransactionCodes(uid));
            _helper.DeleteCartPaymentFrombLoyalTable(uid, "TX1");
            Assert.Equal(new[] { "TX2" }, _helper.GetAuthorizedGiftAndLoyaltyTransactionCodes(uid));
            Assert.Equal(10m, _helper.GetCartFrombLoyalTable(uid).Payments.Single().Amount);
            // Both amounts come from ticket 7's PS_DOC_HDR_TOT row: TOT_TND 30 and TOT 100.
            Assert.Equal((30m, 100m), (_helper.GetExistingCartPaymentAmount(uid), _helper.GetTicketTotal(uid.ToString())));

            // Clearing by cart uid removes the cart along with its payments.
            _helper.ClearbLoyalTablesByCartUid(uid);
            Assert.False(_helper.CheckForCart(uid));
            Assert.Empty(_helper.GetAuthorizedGiftAndLoyaltyTransactionCodes(uid));
        }

        [Fact]
        public void GiftCardsAreCountedPerLine()
        {
            var uid = _db.HeldCart();
            // The pair is whether enough cards exist and how many are saved for that line and
            // amount; with none saved it is (false, 0).
            Assert.Equal((false, 0), _helper.CheckForGiftCards(uid, 25, "3", 2));
            _helper.SaveNewGiftCardTobLoyalTable(uid, "3", "C1", "GC", 25, "TX9", "6001");
            _helper.SaveNewGiftCardTobLoyalTable(uid, "3", "C1", "GC", 25, "TX10", "6002");
            Assert.Equal((true, 2), _helper.CheckForGiftCards(uid, 25, "3", 2));
            Assert.Equal((false, 2), _helper.CheckForGiftCards(uid, 25, "3", -3));
            Assert.Equal((false, 0), _helper.CheckForGiftCards(uid, 25, "4", 1));
        }

        [Fact]
        public void CustomerIsAddedUpdatedAndPutOnTheTicket()
        {
            // HoldTicket supplies the store and customer category used when a customer row is
            // written.
            var ticket = new HoldTicket { STORE_ID = "S1", CustomerCategoryCode = "LOYAL" };
            Assert.Null(_helper.GetCustomerByCode("C77"));
            // Update returns false for a customer not yet in AR_CUST, while Add returns true and
            // GetCustomerByCode then returns the code.
            Assert.False(_helper.UpdateCustomer(new Customer { Code = "C77" }, ticket));
            Assert.True(_helper.AddCustomer(new Customer { Code = "C77", FirstName = "Bo" }, ticket));
            Assert.Equal("C77", _helper.GetCustomerByCode("C77"));
            // The update writes the first name and the loyalty card number into AR_CUST.
            Assert.True(_helper.UpdateCustomer(new Customer { Code = "C77", FirstName = "Bob", LoyaltyCardNumber = "L9" }, ticket));
            Assert.Equal(("Bob", "L9"), (_db.Run("SELECT FST_NAM FROM AR_CUST WHERE CUST_NO='C77'"), _db.Run("SELECT LOY_CARD_NO FROM AR_CUST WHERE CUST_NO='C77'")));
            // Sets CUST_NO on the PS_DOC_HDR row found by ticket number.
            _helper.SetCustomertoTicket("T7", "C77");
            Assert.Equal("C77", _db.Run("SELECT CUST_NO FROM PS_DOC_HDR WHERE TKT_NO='T7'"));
        }

        [Fact]
        public void PaycodesAndManagersAreChecked()
        {
            // The tender check matches pay codes seeded in PS_PAY_COD, and a null user is not a
            // manager and raises no exception.
            Assert.True(_helper.CheckForbLoyalTenderCode("GC"));
            Assert.False(_helper.CheckForbLoyalTenderCode("XX"));
            Assert.False(_helper.CheckIfManager("CASHIER"));
            Assert.False(_helper.CheckIfManager(null));
        }
    }
}
