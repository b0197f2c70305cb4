/*
 * Reads and writes item inventory and adjustment-history rows in a SQL Server database through
 * ADO.NET, on behalf of fulfillment transaction lines. Each method opens its own connection from
 * the configuration helper's connection string, runs one parameterized statement and disposes
 * everything before returning, so no connection or transaction is shared between calls. Lookups
 * map the last matching row to a model object, or return null when nothing matches. Quantity
 * updates write an absolute on-hand value that the caller has already computed. The history insert
 * copies average cost and maintenance user from the matching IM_INV row, and gets its event number
 * from GetMaxID when the caller passes zero.
 */
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Sales;
using DataSyncService.Model;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class FulfillmentTransactionHelper
    {
        /// <summary>
        /// Supplies DATABASE_CONNECTION_STR and DATABASENAME; both are read again on every call, so
        /// each method uses whatever values the helper holds at that moment.
        /// </summary>
        private ConfigurationHelper _configHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="FulfillmentTransactionHelper"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        public FulfillmentTransactionHelper(ConfigurationHelper helper)
        {
            // The argument is stored without a null check, so a null helper only shows up as a
            // NullReferenceException on the first query.
            _configHelper = helper;
        }

        /// <summary>
        /// Gets the NCR product asynchronous.
        /// </summary>
        /// <param name="itemCode">The item code.</param>
        /// <returns></returns>
        public async Task<NCRInvProduct> GetNCRInvProductAsync(string itemCode,string locationId)
        {
            // Stays null when no row matches. If several rows match, each pass of the read loop
            // overwrites it, so the last row read is returned.
            NCRInvProduct ncrProduct = null;
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Joins stock figures from IM_INV with vendor and category codes from IM_ITEM on
                // ITEM_NO. Unlike most queries here, the table names carry no database prefix, so
                // they resolve in the connection's default database.
                string queryString = "SELECT i.ITEM_NO, i.QTY_ON_HND, i.AVG_COST, i.LST_COST, p.ITEM_VEND_NO, p.CATEG_COD, p.SUBCAT_COD " +
                    "FROM IM_INV i join IM_ITEM p on i.ITEM_NO = p.ITEM_NO where i.ITEM_NO = @ITEM_NO and LOC_ID = @LOC_ID";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    // CommandTimeout is in seconds, so 1200 lets a statement run for up to 20
                    // minutes before SqlClient cancels it.
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", itemCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // Opening the connection and ExecuteReader are synchronous. Only the row reads
                    // below are awaited, and ConfigureAwait(false) lets them resume on any
                    // thread-pool thread.
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            // LOC_ID is copied from the argument because the SELECT does not
                            // return that column. Each numeric column is converted from its text
                            // form with Convert.ToDecimal, which throws when the text is not a
                            // number.
                            ncrProduct = new NCRInvProduct()
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : string.Empty,
                                LOC_ID = locationId,
                                QTY_ON_HND = oReader.HasColumn("QTY_ON_HND") ? System.Convert.ToDecimal(oReader["QTY_ON_HND"].ToString()) : 0,
                                AVG_COST = oReader.HasColumn("AVG_COST") ? System.Convert.ToDecimal(oReader["AVG_COST"].ToString()) : 0,
                                LST_COST = oReader.HasColumn("LST_COST") ? System.Convert.ToDecimal(oReader["LST_COST"].ToString()) : 0,
                                ITEM_VEND_NO = oReader.HasColumn("ITEM_VEND_NO") ? oReader["ITEM_VEND_NO"].ToString() : string.Empty,
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? oReader["CATEG_COD"].ToString() : string.Empty,
                                SUBCAT_COD = oReader.HasColumn("SUBCAT_COD") ? oReader["SUBCAT_COD"].ToString() : string.Empty
                            };
                        }
                    }
                }
            }
            return ncrProduct;
        }

        /// <summary>
        /// Gets the NCR gridded  product asynchronous.
        /// </summary>
        /// <param name="itemCode">The item code.</param>
        /// <returns></returns>
        public async Task<IMAdjustHistory> GetNCRGriddedProductAsync(string itemCode, string locationId, string dimOne, string dimTwo, string dimThree)
        {
            // Null when no cell row matches. When blank dimensions leave several cells matching,
            // the last one read wins.
            IMAdjustHistory product = null;
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // SELECT * returns every column, so the HasColumn checks below decide which ones
                // get mapped and which fall back to empty defaults.
                string queryString = "SELECT * FROM [" + _configHelper.DATABASENAME + "].[dbo].[IM_INV_CELL] WHERE ITEM_NO=@ITEM_NO AND LOC_ID=@LOC_ID";

                // Each dimension filter is appended only for a non-blank value, and a blank
                // dimension matches any value in its column. For example, dimOne "RED" with blank
                // dimTwo and dimThree yields "... WHERE ITEM_NO=@ITEM_NO AND LOC_ID=@LOC_ID AND
                // DIM_1_UPR=@DIM_1_UPR".
                if (!string.IsNullOrWhiteSpace(dimOne))
                {
                    queryString = $"{queryString} AND DIM_1_UPR=@DIM_1_UPR";
                }

                if (!string.IsNullOrWhiteSpace(dimTwo))
                {
                    queryString = $"{queryString} AND DIM_2_UPR=@DIM_2_UPR";
                }

                if (!string.IsNullOrWhiteSpace(dimThree))
                {
                    queryString = $"{queryString} AND DIM_3_UPR=@DIM_3_UPR";
                }

                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", itemCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);

                    // These conditions must stay identical to the ones that built the query text,
                    // so that every placeholder in the SQL gets a value.
                    if (!string.IsNullOrWhiteSpace(dimOne))
                    {
                        cmd.Parameters.AddWithValue("@DIM_1_UPR", dimOne);
                    }

                    if (!string.IsNullOrWhiteSpace(dimTwo))
                    {
                        cmd.Parameters.AddWithValue("@DIM_2_UPR", dimTwo);
                    }

                    if (!string.IsNullOrWhiteSpace(dimThree))
                    {
                        cmd.Parameters.AddWithValue("@DIM_3_UPR", dimThree);
                    }

                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            product = new IMAdjustHistory
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : string.Empty,
                                LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : string.Empty,
                                DIM_1_UPR = oReader.HasColumn("DIM_1_UPR") ? oReader["DIM_1_UPR"].ToString() : string.Empty,
                                DIM_2_UPR = oReader.HasColumn("DIM_2_UPR") ? oReader["DIM_2_UPR"].ToString() : string.Empty,
                                DIM_3_UPR = oReader.HasColumn("DIM_3_UPR") ? oReader["DIM_3_UPR"].ToString() : string.Empty
                            };

                            // Holds the on-hand quantity despite its name. TryParse leaves it at 0
                            // when the column is missing, NULL (which becomes empty text) or not
                            // parseable, so this mapping never throws on a bad quantity.
                            decimal qtyOnHold = 0.0m;
                            decimal.TryParse(oReader.HasColumn("QTY_ON_HND") ? oReader["QTY_ON_HND"].ToString() : string.Empty, out qtyOnHold);
                            product.QTY_ON_HND = qtyOnHold;
                        }
                    }
                }
            }
            return product;
        }



        /// <summary>
        /// Updates the gridded  product imi NV asynchronous.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <param name="locationId">The location identifier.</param>
        /// <param name="quantity">The quantity.</param>
        /// <returns></returns>
        public async Task UpdateGridProductIMINVAsync(string productCode, string locationId, decimal quantity, string dimOne, string dimTwo, string dimThree)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Sets QTY_ON_HND to the given value rather than adding to it. With all three
                // dimensions blank, the WHERE clause reduces to location and item, and every cell
                // of that item at that location receives the same quantity.
                string queryString = "UPDATE [" + _configHelper.DATABASENAME + "].[dbo].[IM_INV_CELL] SET QTY_ON_HND=@QTY_ON_HND WHERE LOC_ID=@LOC_ID AND ITEM_NO=@ITEM_NO";

                if (!string.IsNullOrWhiteSpace(dimOne))
                {
                    queryString = $"{queryString} AND DIM_1_UPR=@DIM_1_UPR";
                }
                if (!string.IsNullOrWhiteSpace(dimTwo))
                {
                    queryString = $"{queryString} AND DIM_2_UPR=@DIM_2_UPR";
                }
                if (!string.IsNullOrWhiteSpace(dimThree))
                {
                    queryString = $"{queryString} AND DIM_3_UPR=@DIM_3_UPR";
                }

                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", productCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND", quantity);

                    // These must match the appended clauses above one for one; a clause with no
                    // matching parameter makes the statement fail at execution.
                    if (!string.IsNullOrWhiteSpace(dimOne))
                    {
                        cmd.Parameters.AddWithValue("@DIM_1_UPR", dimOne);
                    }
                    if (!string.IsNullOrWhiteSpace(dimTwo))
                    {
                        cmd.Parameters.AddWithValue("@DIM_2_UPR", dimTwo);
                    }
                    if (!string.IsNullOrWhiteSpace(dimThree))
                    {
                        cmd.Parameters.AddWithValue("@DIM_3_UPR", dimThree);
                    }

                    conn.Open();
                    // The affected-row count is discarded, so an update that matches no cell
                    // completes without any signal.
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Updates the product imi NV asynchronous.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <param name="locationId">The location identifier.</param>
        /// <param name="quantity">The quantity.</param>
        /// <returns></returns>
        public async Task UpdateProductIMINVAsync(string productCode, string locationId, decimal quantity)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Overwrites the item-level on-hand quantity with the caller's value. When no
                // IM_INV row matches, nothing changes and no error is raised.
                string queryString = "UPDATE [" + _configHelper.DATABASENAME + "].[dbo].[IM_INV] SET QTY_ON_HND=@QTY_ON_HND WHERE LOC_ID=@LOC_ID AND ITEM_NO=@ITEM_NO";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", productCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND", quantity);
                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Update Event Count asynchronous.
        /// </summary>
        /// <param name="eventNo">The Event ID.</param>
        /// <param name="exportCount">The export count.</param>
        /// <returns></returns>
        public async Task UpdateEventCountAsync(int eventNo, int exportCount)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Both counts are set to the same exportCount. The two integers are formatted
                // straight into the SQL text, so it can only contain digits and a minus sign. The
                // table has no database prefix, and with no CommandTimeout set the SqlCommand
                // default of 30 seconds applies.
                string queryString = $"Update [dbo].[SY_EVENT] set TRX_CNT = {exportCount}, POST_CNT = {exportCount} "
                                   + $" where EVENT_NO = {eventNo};";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Adds the IM adjustment history.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="refNumber">The reference number.</param>
        /// <param name="locationId">The location identifier.</param>
        /// <param name="fulfillmentTransLine">The fulfillment trans line.</param>
        /// <param name="qtyOnHoldBefore">The qty on hold before.</param>
        /// <returns></returns>
        public async Task AddIMAdjustHistoryAsync(NCRInvProduct product, string refNumber, string locationId, int eventNo,
            FulfillmentTransLine fulfillmentTransLine, decimal qtyOnHoldBefore, DateTime fulfillmentDate, string reasonCode)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // INSERT ... SELECT writes one history row for each IM_INV row matching the
                // location and item, and none at all when there is no such row. The three
                // dimension columns are fixed to '*'. AVG_COST_BEFORE and AVG_COST_AFTER both take
                // the current i.AVG_COST, and LST_MAINT_USR_ID is copied from the inventory row.
                string queryString = @"INSERT INTO [" + _configHelper.DATABASENAME + "].[dbo].[IM_ADJ_HIST] (EVENT_NO, ITEM_NO, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, LOC_ID, DESCR, QTY," +
                    " REF,ITEM_TYP, QTY_ON_HND_BEFORE,UNIT_RETL_VAL, BAT_ID, SEQ_NO, QTY_UNIT, QTY_NUMER, QTY_DENOM, UNIT, ACCT_NO, USE_NORM_COST, COST, TRX_DAT," +
                    " CATEG_COD, SUBCAT_COD, ITEM_VEND_NO, LST_MAINT_DT, EXT_COST, TOT_COST_CORR, AVG_COST_BEFORE, AVG_COST_AFTER, LST_MAINT_USR_ID, REAS_COD) " +
                    $@"(select @EVENT_NO, @ITEM_NO, '*', '*', '*', @LOC_ID, @DESCR, @QTY, @REF, @ITEM_TYP, @QTY_ON_HND_BEFORE, @UNIT_RETL_VAL, @BAT_ID, @SEQ_NO, @QTY_UNIT, @QTY_NUMER, @QTY_DENOM, @UNIT," +
                    @" @ACCT_NO, @USE_NORM_COST, @COST, @TRX_DAT, @CATEG_COD, @SUBCAT_COD, @ITEM_VEND_NO, @LST_MAINT_DT, @EXT_COST, @TOT_COST_CORR, i.AVG_COST," +
                    $" i.AVG_COST, i.LST_MAINT_USR_ID, @REAS_COD from IM_INV i where i.LOC_ID = @LOC_ID and i.ITEM_NO = @ITEM_NO)";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // Rows written here are tagged with batch "Web" and sequence 1, whereas
                    // AddIMAdjustHistoryCell tags its rows "MGR".
                    cmd.Parameters.AddWithValue("@BAT_ID", "Web");
                    cmd.Parameters.AddWithValue("@SEQ_NO", 1);
                    // A zero eventNo is replaced by GetMaxID's result. That is the current highest
                    // EVENT_NO, not one past it, so the new row shares the latest event number, or
                    // gets 0 on an empty table. GetMaxID runs synchronously on its own connection
                    // before this one opens.
                    cmd.Parameters.AddWithValue("@EVENT_NO", eventNo == 0 ? GetMaxID() : eventNo);
                    cmd.Parameters.AddWithValue("@ITEM_NO", fulfillmentTransLine.ProductCode);
                    cmd.Parameters.AddWithValue("@DESCR", fulfillmentTransLine.ProductName);
                    // The line quantity is negated so the history records stock leaving:
                    // fulfilling 3 units stores QTY = -3.
                    cmd.Parameters.AddWithValue("@QTY", (-fulfillmentTransLine.Quantity));
                    // REF stores the prefix plus refNumber. GetIMAdjustHistoryAsync matches REF
                    // exactly, so a lookup must pass this full combined text to find the row.
                    cmd.Parameters.AddWithValue("@REF", $"Imported from lorlaVel. {refNumber}");
                    cmd.Parameters.AddWithValue("@ITEM_TYP", "I");
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHoldBefore);
                    cmd.Parameters.AddWithValue("@UNIT_RETL_VAL", fulfillmentTransLine.Price);
                    cmd.Parameters.AddWithValue("@QTY_UNIT", 0);
                    cmd.Parameters.AddWithValue("@QTY_NUMER", 1);
                    cmd.Parameters.AddWithValue("@QTY_DENOM", 1);
                    cmd.Parameters.AddWithValue("@UNIT", "EACH");
                    cmd.Parameters.AddWithValue("@USE_NORM_COST", "Y");
                    // product is dereferenced here, so it must not be null. Its code fields below
                    // fall back to empty strings when they are null.
                    cmd.Parameters.AddWithValue("@COST", product.LST_COST);
                    cmd.Parameters.AddWithValue("@ACCT_NO", 5030); // DEFAULT ACCT_NO 
                    // TRX_DAT keeps only the date part of the fulfillment date, while LST_MAINT_DT
                    // below records the current UTC time including the time of day.
                    cmd.Parameters.AddWithValue("@TRX_DAT", fulfillmentDate.Date);
                    cmd.Parameters.AddWithValue("@CATEG_COD", product.CATEG_COD ?? string.Empty);
                    cmd.Parameters.AddWithValue("@SUBCAT_COD", product.SUBCAT_COD ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ITEM_VEND_NO", product.ITEM_VEND_NO ?? string.Empty);
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow);
                    // Extended value is positive quantity times price; for example, 3 × 12.50
                    // gives 37.50, even though QTY above is stored as -3.
                    cmd.Parameters.AddWithValue("@EXT_COST", (fulfillmentTransLine.Quantity * fulfillmentTransLine.Price));
                    cmd.Parameters.AddWithValue("@TOT_COST_CORR", 0m);
                    // A null, empty or whitespace reason code is stored as an empty string.
                    cmd.Parameters.AddWithValue("@REAS_COD", string.IsNullOrWhiteSpace(reasonCode) ? "" : reasonCode);
                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gets the maximum identifier.
        /// </summary>
        /// <returns></returns>
        private int GetMaxID()
        {
            // Returns 0 when the query yields nothing parseable. MAX on an empty table returns
            // DBNull, which is not null, so the check passes; its ToString() is empty, TryParse
            // fails, and maxId stays 0.
            int maxId = 0;
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string queryString = $"SELECT MAX(EVENT_NO) FROM [" + _configHelper.DATABASENAME + "].[dbo].[IM_ADJ_HIST]";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    conn.Open();
                    // The scalar query is executed twice, once for this check and again for the
                    // value, so the two reads can differ if rows are inserted in between.
                    if (cmd.ExecuteScalar() != null)
                    {
                        int.TryParse(cmd.ExecuteScalar().ToString(), out maxId);
                    }
                }
            }
            return maxId;
        }

        /// <summary>
        /// Adds the IM adjustment history cell.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="locationId">The location identifier.</param>
        /// <param name="fulfillmentTransLine">The fulfillment trans line.</param>
        /// <param name="qtyOnHoldBefore">The qty on hold before.</param>
        /// <param name="dim1">The dim1.</param>
        /// <param name="dim2">The dim2.</param>
        /// <param name="dim3">The dim3.</param>
        public void AddIMAdjustHistoryCell(string orderId, string locationId, FulfillmentTransLine fulfillmentTransLine,
            decimal qtyOnHoldBefore, string dim1, string dim2, string dim3)
        {
            // Synchronous counterpart for per-cell history. It inserts values directly and reads
            // nothing from IM_INV, so the row is written whether or not the item exists.
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string queryString = "INSERT INTO [" + _configHelper.DATABASENAME + "].[dbo].[IM_ADJ_HIST_CELL] "
                                   + "(EVENT_NO, ITEM_NO, LOC_ID, DIM_1_UPR, QTY, DIM_2_UPR, QTY_ON_HND_BEFORE, BAT_ID, SEQ_NO, DIM_3_UPR) "
                                   + "VALUES (@EVENT_NO, @ITEM_NO, @LOC_ID, @DIM_1_UPR, @QTY, @DIM_2_UPR,  @QTY_ON_HND_BEFORE,  @BAT_ID, @SEQ_NO, @DIM_3_UPR)";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@BAT_ID", "MGR");
                    cmd.Parameters.AddWithValue("@SEQ_NO", 1);
                    // The orderId string is passed as EVENT_NO, leaving any conversion to the
                    // column's type to SQL Server.
                    cmd.Parameters.AddWithValue("@EVENT_NO", orderId);
                    cmd.Parameters.AddWithValue("@ITEM_NO", fulfillmentTransLine.ProductCode);
                    // Negated like the item-level history, so a shipment of 2 records QTY = -2
                    // with the caller's before-quantity alongside.
                    cmd.Parameters.AddWithValue("@QTY", -fulfillmentTransLine.Quantity);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHoldBefore);
                    // Blank dimensions are stored as '*', the same placeholder the item-level
                    // insert writes for all three dimension columns.
                    cmd.Parameters.AddWithValue("@DIM_1_UPR", !string.IsNullOrWhiteSpace(dim1) ? dim1 : "*");
                    cmd.Parameters.AddWithValue("@DIM_2_UPR", !string.IsNullOrWhiteSpace(dim2) ? dim2 : "*");
                    cmd.Parameters.AddWithValue("@DIM_3_UPR", !string.IsNullOrWhiteSpace(dim3) ? dim3 : "*");
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Gets the IM adjustment history asynchronous.
        /// </summary>
        /// <param name="refNumber">The reference number.</param>
        /// <returns></returns>
        public async Task<IMAdjustHistory> GetIMAdjustHistoryAsync(string refNumber)
        {
            // Null when no row has this REF. When several rows match, the last one read is
            // returned.
            IMAdjustHistory product = null;
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string queryString = "SELECT *FROM [" + _configHelper.DATABASENAME + "].[dbo].[IM_ADJ_HIST] WHERE REF =@REF";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@REF", refNumber);
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {

                            product = new IMAdjustHistory
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : string.Empty,
                                EVENT_NO = oReader.HasColumn("EVENT_NO") ? oReader["EVENT_NO"].ToString() : string.Empty,
                                LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : string.Empty
                            };
                            // The row's QTY is placed in the QTY_ON_HND property; TryParse leaves
                            // 0 for a missing, NULL or unparseable value.
                            decimal qty = 0.0m;
                            decimal.TryParse(oReader.HasColumn("QTY") ? oReader["QTY"].ToString() : string.Empty, out qty);
                            product.QTY_ON_HND = qty;
                        }
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// Updates the IM adjustment history.
        /// </summary>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="quantity">The quantity.</param>
        public void UpdateIMAdjustHistory(string orderId, decimal quantity)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Updates every IM_ADJ_HIST row carrying this EVENT_NO, which can be several rows
                // when inserts have reused the highest event number. Unlike the insert methods,
                // the quantity is written exactly as given rather than negated.
                string queryString = "UPDATE [" + _configHelper.DATABASENAME + "].[dbo].[IM_ADJ_HIST] SET QTY=@QTY WHERE EVENT_NO=@EVENT_NO";
                using (SqlCommand cmd = new SqlCommand(queryString, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@QTY", quantity);
                    cmd.Parameters.AddWithValue("@EVENT_NO", orderId);
                    conn.Open();
                    // The affected-row count is ignored, so an EVENT_NO with no rows changes
                    // nothing and reports nothing.
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
