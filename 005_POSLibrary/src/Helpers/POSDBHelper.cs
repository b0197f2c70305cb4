/*
 * Gives the POS buttons typed reads and writes over the register database. Every public method
 * builds its SQL around T, which brackets the configured DATABASENAME and the table name. Values
 * go to Execute, Scalar or Query, and all three go through Run; Insert and Upsert build their
 * column lists from (Column, Value) pairs. A cart round starts with ResetCartFlags, then finds the
 * cart the register wrote with GetFirstCartUid or GetCartUidFrombLoyalCartsTable. It loads that
 * cart with GetCartFrombLoyalTable and writes calculated results back with the Save methods.
 * Configurations.Instance must hold DATABASENAME and DATABASE_CONNECTION_STR before the first
 * call.
 */
using lorlaVel.Connectors.LoyaltyEngine;
using POSLibrary.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace POSLibrary.Helpers
{
    /// <summary>
    /// The register database as the POS buttons use it: the connector's cart tables (lorlaVelCarts,
    /// lorlaVelCartLines, lorlaVelCartPayments, lorlaVelNewGiftCards, lorlaVelCartLineDiscounts),
    /// which the register fills on hold/recall and applies back to the ticket, and the register's own
    /// customers, ticket in progress, pay codes, users and discount codes. Every call opens its own
    /// connection with DATABASE_CONNECTION_STR; values always go as parameters.
    /// </summary>
    public class POSDBHelper
    {
        /// <summary>
        /// Child tables come before lorlaVelCarts, so ClearbLoyalTablesByCartUid removes payments,
        /// gift cards, discounts and lines before the header row.
        /// </summary>
        private static readonly string[] CartTables = { "lorlaVelCartPayments", "lorlaVelNewGiftCards", "lorlaVelCartLineDiscounts", "lorlaVelCartLines", "lorlaVelCarts" };

        /// <summary>The cart the register last wrote for this store and station; Guid.Empty if none.</summary>
        public Guid GetCartUidFrombLoyalCartsTable(string storeCode, string deviceCode)
        {
            // When several carts share the store and station, the newest CreatedDate wins. Scalar
            // returns null when there is no row, and `as Guid?` then gives null, which becomes
            // Guid.Empty.
            return Scalar($"SELECT TOP 1 CartUid FROM {T("lorlaVelCarts")} WHERE StoreCode=@StoreCode AND DeviceCode=@DeviceCode ORDER BY CreatedDate DESC",
                ("@StoreCode", storeCode), ("@DeviceCode", deviceCode)) as Guid? ?? Guid.Empty;
        }

        /// <summary>The carts' "updated" flags go off; the register sets them again on the cart it writes at hold/recall.</summary>
        public void ResetCartFlags()
        {
            // Only rows whose flag is on are touched. Headers and lines are cleared in two
            // separate statements, each on its own connection.
            Execute($"UPDATE {T("lorlaVelCarts")} SET IsUpdated=0 WHERE IsUpdated=1");
            Execute($"UPDATE {T("lorlaVelCartLines")} SET IsUpdated=0 WHERE IsUpdated=1");
        }

        /// <summary>The first cart the register wrote since ResetCartFlags; Guid.Empty if none.</summary>
        public Guid GetFirstCartUid()
        {
            // Ascending CreatedDate takes the oldest flagged cart: of carts written at 10:00 and
            // 10:05, the 10:00 one is returned.
            return Scalar($"SELECT TOP 1 CartUid FROM {T("lorlaVelCarts")} WHERE IsUpdated=1 ORDER BY CreatedDate") as Guid? ?? Guid.Empty;
        }

        public bool CheckForCart(Guid cartUid)
        {
            // COUNT(*) always yields one row, so the result is false rather than null when the
            // cart is absent.
            return Convert.ToInt32(Scalar($"SELECT COUNT(*) FROM {T("lorlaVelCarts")} WHERE CartUid=@CartUid", ("@CartUid", cartUid))) > 0;
        }

        /// <summary>The cart header with its customer, lines and live payments; null when there is no such cart.</summary>
        public Cart GetCartFrombLoyalTable(Guid cartUid)
        {
            // FirstOrDefault gives null when no header row matches. Customer stays null when
            // CustomerCode is blank, and Code and ExternalId both take CustomerCode. Discount and
            // ExternallyAppliedDiscount are read without a DBNull check, so this expects both
            // columns to be non-NULL.
            var cart = Query($"SELECT * FROM {T("lorlaVelCarts")} WHERE CartUid=@CartUid", r => new Cart
            {
                Uid = cartUid,
                SourceExternalId = Text(r, "SourceExternalId"),
                ReferenceNumber = Text(r, "TicketNumber"),
                CashierCode = Text(r, "CashierCode"),
                Customer = string.IsNullOrWhiteSpace(Text(r, "CustomerCode")) ? null : new Customer
                {
                    Code = Text(r, "CustomerCode"),
                    ExternalId = Text(r, "CustomerCode"),
                    FirstName = Text(r, "CustomerFirstName"),
                    LoyaltyCardNumber = Text(r, "LoyaltyCardNumber"),
                    CurrentLoyaltyCurrency = r["CurrentLoyaltyCurrency"] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(r["CurrentLoyaltyCurrency"])
                },
                Discount = Convert.ToDecimal(r["Discount"]),
                DiscountReasonCode = Text(r, "DiscountReasonCode"),
                ExternallyAppliedDiscount = Convert.ToBoolean(r["ExternallyAppliedDiscount"])
            }, ("@CartUid", cartUid)).FirstOrDefault();
            if (cart == null)
                return null;

            // The cast sorts ExternalId numerically, so "10" follows "9" rather than "1". Text
            // that does not parse as a PriceSource falls back to RetailPrice. The stored tax total
            // comes back as one TaxDetail, so taxes of 1.20 and 0.30 saved earlier return as a
            // single detail of 1.50, and a zero total returns an empty list.
            cart.Lines = Query($"SELECT * FROM {T("lorlaVelCartLines")} WHERE CartUid=@CartUid ORDER BY CAST(ExternalId AS int)", r => new CartLine
            {
                ExternalId = Text(r, "ExternalId"),
                ProductCode = Text(r, "ProductCode"),
                ProductName = Text(r, "ProductName"),
                DepartmentCode = Text(r, "DepartmentCode"),
                CategoryCode = Text(r, "CategoryCode"),
                Price = Convert.ToDecimal(r["Price"]),
                SalePrice = Convert.ToDecimal(r["SalePrice"]),
                Quantity = Convert.ToDecimal(r["Quantity"]),
                Discount = Convert.ToDecimal(r["Discount"]),
                OrderDiscount = Convert.ToDecimal(r["OrderDiscount"]),
                DiscountReasonCode = Text(r, "DiscountReasonCode"),
                SalePriceReasonCode = Text(r, "SalePriceReasonCode"),
                ExternallyAppliedDiscount = Convert.ToBoolean(r["ExternallyAppliedDiscount"]),
                PriceSource = Enum.TryParse(Text(r, "PriceSource"), out PriceSource source) ? source : PriceSource.RetailPrice,
                TaxDetails = Convert.ToDecimal(r["TaxAmount"]) == 0 ? new List<TaxDetail>() : new List<TaxDetail> { new TaxDetail { Amount = Convert.ToDecimal(r["TaxAmount"]) } }
            }, ("@CartUid", cartUid));
            // Only rows that are neither deleted nor voided count, in the order they were
            // tendered, and only TenderCode and Amount are filled.
            cart.Payments = Query($"SELECT TenderCode, Amount FROM {T("lorlaVelCartPayments")} WHERE CartUid=@CartUid AND IsDeleted=0 AND IsVoided=0 ORDER BY PaymentSequenceNumber",
                r => new CartPayment { TenderCode = Text(r, "TenderCode"), Amount = Convert.ToDecimal(r["Amount"]) }, ("@CartUid", cartUid));
            return cart;
        }

        /// <summary>Writes the calculated header back: customer, order discount and reason, store and station.</summary>
        public void SaveCartTobLoyalTable(CalculatedCart c, string storeId, string stationId, string customerCategoryCode)
        {
            var cart = c.Cart;
            // Keyed on CartUid, so an existing header is updated and a new one is inserted.
            // Without a customer, the customer columns are written as NULL through Run.
            // UpdatedDate is the local clock.
            Upsert("lorlaVelCarts", new[] { "CartUid" },
                ("CartUid", cart.Uid), ("StoreCode", storeId), ("DeviceCode", stationId), ("CustomerCode", cart.Customer?.Code), ("CustomerFirstName", cart.Customer?.FirstName),
                ("LoyaltyCardNumber", cart.Customer?.LoyaltyCardNumber), ("CurrentLoyaltyCurrency", cart.Customer?.CurrentLoyaltyCurrency),
                ("CustomerCategoryCode", customerCategoryCode), ("Discount", cart.Discount), ("DiscountReasonCode", cart.DiscountReasonCode),
                ("ExternallyAppliedDiscount", cart.ExternallyAppliedDiscount), ("UpdatedDate", DateTime.Now));
        }

        public void SaveCartLineTobLoyalTable(CartLine line, Guid cartUid)
        {
            // Keyed on CartUid plus ExternalId. TaxAmount is the sum of the line's taxes, where
            // null details count as 0 and a null list gives 0.
            Upsert("lorlaVelCartLines", new[] { "CartUid", "ExternalId" },
                ("CartUid", cartUid), ("ExternalId", line.ExternalId), ("ProductCode", line.ProductCode), ("ProductName", line.ProductName),
                ("DepartmentCode", line.DepartmentCode), ("CategoryCode", line.CategoryCode), ("Price", line.Price), ("SalePrice", line.SalePrice),
                ("Quantity", line.Quantity), ("Discount", line.Discount), ("OrderDiscount", line.OrderDiscount),
                ("DiscountReasonCode", line.DiscountReasonCode), ("SalePriceReasonCode", line.SalePriceReasonCode),
                ("ExternallyAppliedDiscount", line.ExternallyAppliedDiscount), ("PriceSource", line.PriceSource.ToString()),
                ("TaxAmount", line.TaxDetails?.Sum(t => t?.Amount ?? 0) ?? 0m));
        }

        /// <summary>The register's last discount sequence number on the cart's ticket.</summary>
        public int GetCurrentDiscountSequenceNumber(Guid cartUid)
        {
            // The `?? 0` covers both a missing cart and a NULL column.
            return Convert.ToInt32(Scalar($"SELECT DiscountSequenceNumber FROM {T("lorlaVelCarts")} WHERE CartUid=@CartUid", ("@CartUid", cartUid)) ?? 0);
        }

        public void SaveCartLineDiscountTobLoyalTable(Guid cartUid, string productCode, bool isOrderDiscount, decimal discount, decimal discountPercent,
            string discountReasonCode, string cpDiscountId, string cpDiscountCode, string lineExternalId, int discountSequenceNumber)
        {
            // A plain insert, so calling it twice for the same discount stores two rows. The
            // caller supplies the sequence number, for example one derived from
            // GetCurrentDiscountSequenceNumber.
            Insert("lorlaVelCartLineDiscounts", ("CartUid", cartUid), ("ProductCode", productCode), ("IsOrderDiscount", isOrderDiscount),
                ("Discount", discount), ("DiscountPercent", discountPercent), ("DiscountReasonCode", discountReasonCode), ("CpDiscountId", cpDiscountId),
                ("CpDiscountCode", cpDiscountCode), ("LineExternalId", lineExternalId), ("DiscountSequenceNumber", discountSequenceNumber));
        }

        public string GetDiscountId(string discCode)
        {
            // Returns null when the discount code is not in PS_DISC_COD.
            return Scalar($"SELECT DISC_ID FROM {T("PS_DISC_COD")} WHERE DISC_COD=@DISC_COD", ("@DISC_COD", discCode))?.ToString();
        }

        public void DeleteRowsFrombLoyalTable(Guid cartUid, string tableName)
        {
            // The table name passes through T, so it is bracketed as an identifier; the cart is
            // matched by parameter.
            Execute($"DELETE FROM {T(tableName)} WHERE CartUid=@CartUid", ("@CartUid", cartUid));
        }

        public void ClearbLoyalTablesByCartUid(Guid cartUid)
        {
            // Deletes run in CartTables order, one connection per table, with no transaction
            // around them.
            foreach (var table in CartTables)
                DeleteRowsFrombLoyalTable(cartUid, table);
        }

        /// <summary>Authorized holds the register has since deleted from the ticket, still to be released.</summary>
        public IEnumerable<string> GetDeletedAuthorizedGiftAndLoyaltyTransactionCodes(Guid cartUid)
        {
            // The condition is appended as SQL text; here it is a fixed literal that narrows the
            // list to rows the register flagged deleted.
            return TransactionCodes(cartUid, "AND IsDeleted=1");
        }

        /// <summary>Every hold on the cart that is neither captured (submitted) nor released (voided).</summary>
        public IEnumerable<string> GetAuthorizedGiftAndLoyaltyTransactionCodes(Guid cartUid)
        {
            // An empty condition lists every unsubmitted, unvoided payment that has a non-blank
            // code.
            return TransactionCodes(cartUid, "");
        }

        public void DeleteCartPaymentFrombLoyalTable(Guid cartUid, string transactionCode)
        {
            // Removes the row outright, unlike the IsDeleted flag the register sets.
            Execute($"DELETE FROM {T("lorlaVelCartPayments")} WHERE CartUid=@CartUid AND TransactionCode=@TransactionCode",
                ("@CartUid", cartUid), ("@TransactionCode", transactionCode));
        }

        /// <summary>The next payment of the cart, numbered after the last; gift card when it carries the gift card tender code.</summary>
        public void SaveCartPaymentTobLoyalTable(Guid cartUid, string customerCode, string tenderCode, decimal amount, string transactionCode, string cardNumber)
        {
            var table = T("lorlaVelCartPayments");
            // MAX without GROUP BY returns one row even when the cart has no payments, so the
            // first payment gets 1 and a cart holding 1 and 2 gets 3. IsGiftCard compares the
            // tender code with the configured gift card code, ignoring case.
            Execute($"INSERT INTO {table} (CartUid, CustomerCode, CardNumber, TenderCode, TransactionCode, Amount, PaymentSequenceNumber, IsGiftCard) " +
                $"SELECT @CartUid, @CustomerCode, @CardNumber, @TenderCode, @TransactionCode, @Amount, ISNULL(MAX(PaymentSequenceNumber), 0) + 1, @IsGiftCard FROM {table} WHERE CartUid=@CartUid",
                ("@CartUid", cartUid), ("@CustomerCode", customerCode), ("@CardNumber", cardNumber), ("@TenderCode", tenderCode),
                ("@TransactionCode", transactionCode), ("@Amount", amount),
                ("@IsGiftCard", string.Equals(tenderCode, Configurations.Instance.GIFTCARD_TENDER_CODE, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Gift cards already recorded for a ticket line; all found once there is one per unit sold or returned.</summary>
        public (bool allFound, int howMany) CheckForGiftCards(Guid cartUid, decimal price, string lineExternalId, decimal quantity)
        {
            // lineExternalId must be numeric text, because Convert.ToInt32 throws on anything
            // else.
            int howMany = Convert.ToInt32(Scalar($"SELECT COUNT(*) FROM {T("lorlaVelNewGiftCards")} WHERE CartUid=@CartUid AND LineExternalId=@LineExternalId",
                ("@CartUid", cartUid), ("@LineExternalId", Convert.ToInt32(lineExternalId))));
            // Math.Abs treats returns like sales: for quantity -2, two cards give allFound true;
            // for quantity 3, two cards give false.
            return (howMany >= Math.Abs(quantity), howMany);
        }

        public void SaveNewGiftCardTobLoyalTable(Guid cartUid, string lineExternalId, string customerCode, string tenderCode, decimal amount, string transactionCode, string cardNumber)
        {
            // The line id is stored as an int, as CheckForGiftCards matches it.
            Insert("lorlaVelNewGiftCards", ("CartUid", cartUid), ("LineExternalId", Convert.ToInt32(lineExternalId)), ("CustomerCode", customerCode),
                ("CardNumber", cardNumber), ("TenderCode", tenderCode), ("Amount", amount), ("TransactionCode", transactionCode));
        }

        /// <summary>All tenders already on the cart's ticket (the register's total tendered).</summary>
        public decimal GetExistingCartPaymentAmount(Guid cartUid)
        {
            // Reads TOT_TND from the ticket totals row linked to the cart.
            return TicketTotal("TOT_TND", cartUid);
        }

        public decimal GetTicketTotal(string cartUid)
        {
            // The cart id arrives as text, and new Guid throws FormatException when it is not a
            // GUID.
            return TicketTotal("TOT", new Guid(cartUid));
        }

        public bool CheckForbLoyalTenderCode(string tenderCode)
        {
            return Convert.ToInt32(Scalar($"SELECT COUNT(*) FROM {T("PS_PAY_COD")} WHERE PAY_COD=@PAY_COD", ("@PAY_COD", tenderCode))) > 0;
        }

        public bool CheckIfManager(string cashierCode)
        {
            // Only "Y", in any case, counts as manager; a missing user or a non-string value gives
            // false.
            return string.Equals(Scalar($"SELECT IS_MGR FROM {T("SY_USR")} WHERE USR_ID=@USR_ID", ("@USR_ID", cashierCode)) as string, "Y", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The newest row version of the cart's lines; it grows when the register rewrites them. Null without lines.</summary>
        public byte[] GetCartLineTableRowVersion(Guid cartUid)
        {
            // MAX over the rowversion column yields the largest stamp as bytes. Two readings taken
            // apart show whether any line was rewritten in between.
            return Scalar($"SELECT MAX(ROW_TS) FROM {T("lorlaVelCartLines")} WHERE CartUid=@CartUid", ("@CartUid", cartUid)) as byte[];
        }

        public string GetCustomerByCode(string code)
        {
            // Returns the code itself when the customer exists and null otherwise, so it works as
            // an existence check.
            return Scalar($"SELECT CUST_NO FROM {T("AR_CUST")} WHERE CUST_NO=@CUST_NO", ("@CUST_NO", code)) as string;
        }

        public bool AddCustomer(Customer c, HoldTicket t)
        {
            // NAM and FST_NAM both take FirstName. The result is true only when exactly one row
            // was inserted.
            return Insert("AR_CUST", ("CUST_NO", c.Code), ("NAM", c.FirstName), ("FST_NAM", c.FirstName), ("CATEG_COD", t.CustomerCategoryCode),
                ("LOY_CARD_NO", c.LoyaltyCardNumber), ("STR_ID", t.STORE_ID)) == 1;
        }

        public bool UpdateCustomer(Customer c, HoldTicket t)
        {
            // ISNULL keeps the stored value when a parameter is null, because Run sends it as
            // DBNull. A null FirstName therefore leaves FST_NAM as it is, while an empty string
            // overwrites it.
            return Execute($"UPDATE {T("AR_CUST")} SET FST_NAM=ISNULL(@FST_NAM, FST_NAM), LOY_CARD_NO=ISNULL(@LOY_CARD_NO, LOY_CARD_NO), " +
                "CATEG_COD=ISNULL(@CATEG_COD, CATEG_COD) WHERE CUST_NO=@CUST_NO", ("@FST_NAM", c.FirstName), ("@LOY_CARD_NO", c.LoyaltyCardNumber),
                ("@CATEG_COD", t.CustomerCategoryCode), ("@CUST_NO", c.Code)) > 0;
        }

        public void SetCustomertoTicket(string ticketNo, string customerCode)
        {
            // Rows affected are not checked, so an unknown ticket number changes nothing and
            // raises no error.
            Execute($"UPDATE {T("PS_DOC_HDR")} SET CUST_NO=@CUST_NO WHERE TKT_NO=@TKT_NO", ("@CUST_NO", customerCode), ("@TKT_NO", ticketNo));
        }

        private decimal TicketTotal(string column, Guid cartUid)
        {
            // The column goes into the SQL as text; callers pass only the fixed "TOT" and
            // "TOT_TND". The ticket is reached through the cart's DocId, and the result is 0 when
            // there is no row or the value is NULL.
            return Convert.ToDecimal(Scalar($"SELECT t.{column} FROM {T("PS_DOC_HDR_TOT")} t JOIN {T("lorlaVelCarts")} c ON c.DocId=t.DOC_ID WHERE c.CartUid=@CartUid",
                ("@CartUid", cartUid)) ?? 0m);
        }

        private IEnumerable<string> TransactionCodes(Guid cartUid, string condition)
        {
            // Rows already submitted or voided, or lacking a transaction code, are excluded before
            // the caller's condition is applied.
            return Query($"SELECT TransactionCode FROM {T("lorlaVelCartPayments")} WHERE CartUid=@CartUid AND IsSubmitted=0 AND IsVoided=0 " +
                $"AND TransactionCode IS NOT NULL AND TransactionCode<>'' {condition} ORDER BY PaymentSequenceNumber", r => Text(r, "TransactionCode"), ("@CartUid", cartUid));
        }

        // A table of the register's database, named as DiscountSets does.
        private static string T(string table)
        {
            // Each name is bracketed with any ] doubled: DATABASENAME "POS" and table
            // "lorlaVelCarts" give [POS].[dbo].[lorlaVelCarts], and "a]b" becomes [a]]b]. A null
            // name becomes empty brackets.
            return "[" + (Configurations.Instance.DATABASENAME ?? string.Empty).Replace("]", "]]") + "].[dbo].[" + (table ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string Text(SqlDataReader r, string column)
        {
            // DBNull maps to null. The invariant culture keeps decimals and dates independent of
            // the machine locale.
            return r[column] == DBNull.Value ? null : Convert.ToString(r[column], CultureInfo.InvariantCulture);
        }

        private static void Upsert(string table, string[] keys, params (string Column, object Value)[] values)
        {
            // Each column's parameter is named after it, so the same array serves the SET list and
            // the WHERE keys.
            var parameters = values.Select(v => ("@" + v.Column, v.Value)).ToArray();
            // Key columns are left out of SET, so for lines it reads "ProductCode=@ProductCode, …"
            // with CartUid and ExternalId only in WHERE.
            var set = string.Join(", ", values.Where(v => !keys.Contains(v.Column)).Select(v => v.Column + "=@" + v.Column));
            // When the update touches no row, all values, keys included, are inserted. The update
            // and the insert run as two statements on separate connections, with no transaction.
            if (Execute($"UPDATE {T(table)} SET {set} WHERE " + string.Join(" AND ", keys.Select(k => k + "=@" + k)), parameters) == 0)
                Insert(table, values);
        }

        private static int Insert(string table, params (string Column, object Value)[] values)
        {
            // Column list and value list come from the same pairs, so their order always matches.
            return Execute($"INSERT INTO {T(table)} ({string.Join(", ", values.Select(v => v.Column))}) VALUES ({string.Join(", ", values.Select(v => "@" + v.Column))})",
                values.Select(v => ("@" + v.Column, v.Value)).ToArray());
        }

        private static int Execute(string sql, params (string Name, object Value)[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        }

        private static object Scalar(string sql, params (string Name, object Value)[] parameters)
        {
            // DBNull becomes null, so callers handle a missing row and a NULL column with the same
            // `??` or `as` check.
            return Run(sql, parameters, cmd => cmd.ExecuteScalar() is var value && value != DBNull.Value ? value : null);
        }

        private static List<TRow> Query<TRow>(string sql, Func<SqlDataReader, TRow> read, params (string Name, object Value)[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                var rows = new List<TRow>();
                // Every row is read while the connection is open. Callers receive a filled list
                // that stays usable after Run disposes the connection.
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(read(reader));
                return rows;
            });
        }

        private static TResult Run<TResult>(string sql, (string Name, object Value)[] parameters, Func<SqlCommand, TResult> run)
        {
            // Each call opens and disposes its own connection with the current connection string.
            using (var con = new SqlConnection(Configurations.Instance.DATABASE_CONNECTION_STR))
            using (var cmd = new SqlCommand(sql, con))
            {
                foreach (var (name, value) in parameters)
                    cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
                // The connection opens only after parameters are bound; both command and
                // connection are disposed when run returns or throws.
                con.Open();
                return run(cmd);
            }
        }
    }
}
