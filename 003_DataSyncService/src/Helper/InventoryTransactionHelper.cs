/*
 * Reads and writes inventory quantities and adjustment-history rows in a SQL Server database,
 * using the connection string and database name held by the ConfigurationHelper passed to the
 * constructor. Each method opens its own SqlConnection, runs one parameterized command and
 * disposes both, so no connection or transaction is shared between calls, and callers must order
 * the calls themselves. Lookups return the last row read, or null when nothing matches. Cell-level
 * quantities live in IM_INV_CELL, and UpdateGridParentIMINVAsync rebuilds the item's IM_INV
 * quantity as the sum of its cells, so it belongs after the cell updates. History inserts copy
 * cost and user fields from the matching IM_INV row and substitute the current highest event
 * number when 0 is passed.
 */
using lorlaVel.Connectors.Grid.Sales;
using DataSyncService.Model;
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Inventory;

namespace DataSyncService.Helper
{
    /// <summary>
    /// Stateless apart from the configuration reference, so one instance can serve many calls;
    /// every method builds its SQL from the configured database name plus fixed table names.
    /// </summary>
    public class InventoryTransactionHelper
    {
        #region Constructors

        /// Initializes a new instance of the class.
        public InventoryTransactionHelper(ConfigurationHelper helper)
        {
            // Kept for the connection string and the database name that every query below reads on
            // each call.
            _configHelper = helper;
        }

        #endregion Constructors

        #region Public Methods

        /// Gets the product.
        /// The item code.
        public async Task<NCRInvProduct> GetNCRInvProductAsync(string itemCode, string locationId)
        {
            // Stays null when the item has no inventory row at the given location, which callers
            // must check before using the result.
            NCRInvProduct ncrProduct = null;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Joins the inventory row to the item master on ITEM_NO. The tables are not
                // prefixed with the configured database name, so they resolve in the connection
                // string's default database.
                var sql = "SELECT i.ITEM_NO, i.QTY_ON_HND, i.AVG_COST, i.LST_COST, p.DESCR, p.PRC_1, p.ITEM_VEND_NO, p.CATEG_COD, p.SUBCAT_COD FROM IM_INV i join IM_ITEM p on i.ITEM_NO = p.ITEM_NO where i.ITEM_NO = @ITEM_NO and LOC_ID = @LOC_ID";
                using (var cmd = new System.Data.SqlClient.SqlCommand(sql, conn))
                {
                    // Command timeout is in seconds, so 1200 allows a query up to 20 minutes;
                    // every command in this class uses this value except UpdateEventCountAsync.
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", itemCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // The connection opens synchronously; only the query execution and the row
                    // reads are awaited.
                    conn.Open();
                    using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        // Each row read replaces the previous object, so if the join returns
                        // several rows the last one read is returned.
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            // Columns are read only when HasColumn reports them. Numeric columns
                            // holding DBNull become 0, while string columns holding DBNull become
                            // an empty string, because DBNull.ToString returns one. LOC_ID is
                            // copied from the argument, not from the row.
                            ncrProduct = new NCRInvProduct
                            {
                                DESCR = oReader.HasColumn("DESCR") ? oReader["DESCR"].ToString() : null,
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                                PRC_1 = oReader.HasColumn("PRC_1") && oReader["PRC_1"] != DBNull.Value ? Convert.ToDecimal(oReader["PRC_1"]) : 0,
                                LOC_ID = locationId,
                                QTY_ON_HND = oReader.HasColumn("QTY_ON_HND") && oReader["QTY_ON_HND"] != DBNull.Value ? Convert.ToDecimal(oReader["QTY_ON_HND"]) : 0,
                                AVG_COST = oReader.HasColumn("AVG_COST") && oReader["AVG_COST"] != DBNull.Value ? Convert.ToDecimal(oReader["AVG_COST"]) : 0,
                                LST_COST = oReader.HasColumn("LST_COST") && oReader["LST_COST"] != DBNull.Value ? Convert.ToDecimal(oReader["LST_COST"]) : 0,
                                ITEM_VEND_NO = oReader.HasColumn("ITEM_VEND_NO") ? oReader["ITEM_VEND_NO"].ToString() : null,
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? oReader["CATEG_COD"].ToString() : null,
                                SUBCAT_COD = oReader.HasColumn("SUBCAT_COD") ? oReader["SUBCAT_COD"].ToString() : null,
                            };
                        }
                    }
                }
            }
            return ncrProduct;
        }

        /// Gets the adjust history.
        /// The item code.
        /// The location identifier.
        public async Task<IMAdjustHistory> GetNCRGriddedProductAsync(string itemCode, string locationId, string dimOne, string dimTwo, string dimThree)
        {
            // Returned as null when no cell row matches the item, location and any supplied
            // dimensions.
            IMAdjustHistory imAdjustHistory = null;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Dimension filters are appended only for non-blank arguments. For example dimOne
                // "RED", dimTwo blank and dimThree "L" adds "AND DIM_1_UPR=@DIM_1_UPR AND
                // DIM_3_UPR=@DIM_3_UPR", so the second dimension matches any value and several
                // cells can qualify.
                var sql = $"SELECT * FROM [{_configHelper.DATABASENAME}].[dbo].[IM_INV_CELL] WHERE ITEM_NO=@ITEM_NO AND LOC_ID=@LOC_ID";

                if (!string.IsNullOrWhiteSpace(dimOne))
                {
                    sql += " AND DIM_1_UPR=@DIM_1_UPR";
                }

                if (!string.IsNullOrWhiteSpace(dimTwo))
                {
                    sql += " AND DIM_2_UPR=@DIM_2_UPR";
                }
                if (!string.IsNullOrWhiteSpace(dimThree))
                {
                    sql += " AND DIM_3_UPR=@DIM_3_UPR";
                }

                using (var cmd = new System.Data.SqlClient.SqlCommand(sql, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", itemCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // These checks must match the ones that built the WHERE clause; a clause added
                    // without its parameter makes SQL Server reject the query as referencing an
                    // undeclared variable.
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
                    using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            // When several cells match, each one overwrites this object and the
                            // last cell read is returned.
                            imAdjustHistory = new IMAdjustHistory
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                                LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
                                DIM_1_UPR = oReader.HasColumn("DIM_1_UPR") ? oReader["DIM_1_UPR"].ToString() : null,
                                DIM_2_UPR = oReader.HasColumn("DIM_2_UPR") ? oReader["DIM_2_UPR"].ToString() : null,
                                DIM_3_UPR = oReader.HasColumn("DIM_3_UPR") ? oReader["DIM_3_UPR"].ToString() : null,
                            };

                            // The quantity goes through text and TryParse, so a missing column,
                            // DBNull (empty text) or unparsable value leaves qty at 0 rather than
                            // throwing.
                            decimal qty;
                            decimal.TryParse(oReader.HasColumn("QTY_ON_HND") ? oReader["QTY_ON_HND"].ToString() : null, out qty);
                            imAdjustHistory.QTY_ON_HND = qty;
                        }
                    }
                }
            }
            return imAdjustHistory;
        }

        /// Updates the grid product im inv.
        /// The product code.
        /// The location identifier.
        /// The quantity.
        /// Dimension one.Dimension two.Dimension three.
        public async Task UpdateGridProductIMINVAsync(string productCode, string locationId, decimal quantity, string dimOne, string dimTwo, string dimThree)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Sets an absolute quantity on the cell, not a delta. Omitted dimensions widen the
                // match, so leaving all three blank writes the same quantity to every cell of the
                // item at that location.
                string query = $"UPDATE [{_configHelper.DATABASENAME}].[dbo].[IM_INV_CELL] SET QTY_ON_HND=@QTY_ON_HND, LST_MAINT_DT=@LST_MAINT_DT WHERE LOC_ID=@LOC_ID AND ITEM_NO=@ITEM_NO";

                if (!string.IsNullOrWhiteSpace(dimOne))
                {
                    query += " AND DIM_1_UPR=@DIM_1_UPR";
                }
                if (!string.IsNullOrWhiteSpace(dimTwo))
                {
                    query += " AND DIM_2_UPR=@DIM_2_UPR";
                }
                if (!string.IsNullOrWhiteSpace(dimThree))
                {
                    query += " AND DIM_3_UPR=@DIM_3_UPR";
                }

                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", productCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND", quantity);
                    // The timestamp is passed as a DateTime value, so no text conversion is needed.
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow);

                    // Must stay in step with the conditions that appended the dimension clauses
                    // above.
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
                    // The affected row count is not read, so a call that matches no cell completes
                    // without error and changes nothing.
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }


        /// Updates the grid parent im inv.
        /// Code of the matrix.
        /// The location identifier.
        public async Task UpdateGridParentIMINVAsync(string matrixCode, string locationId)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Recomputes the parent quantity from its cells: cells holding 3, 5 and 0 set
                // QTY_ON_HND to 8, and ISNULL turns an item with no cells into 0 instead of NULL.
                // Run it after the cell updates so it sums their new values.
                string query = $"UPDATE [{_configHelper.DATABASENAME}].[dbo].[IM_INV] SET QTY_ON_HND = (SELECT ISNULL(SUM(c.QTY_ON_HND), 0) FROM [{_configHelper.DATABASENAME}].[dbo].[IM_INV_CELL] c WHERE c.ITEM_NO = @ITEM_NO AND c.LOC_ID = @LOC_ID), LST_MAINT_DT = @LST_MAINT_DT WHERE ITEM_NO = @ITEM_NO AND LOC_ID = @LOC_ID";
                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    // The same code is used both for the IM_INV row and for matching cells in the
                    // subquery.
                    cmd.Parameters.AddWithValue("@ITEM_NO", matrixCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow);

                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// Updates the product im inv.
        /// The product code.
        /// The location identifier.
        /// The quantity.
        public async Task UpdateProductIMINVAsync(string productCode, string locationId, decimal quantity)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Writes an absolute quantity for a non-gridded item; it does not touch
                // IM_INV_CELL, and a missing item or location row updates nothing without error.
                using (var cmd = new System.Data.SqlClient.SqlCommand($"UPDATE [{_configHelper.DATABASENAME}].[dbo].[IM_INV] SET QTY_ON_HND=@QTY_ON_HND, LST_MAINT_DT = @LST_MAINT_DT WHERE LOC_ID=@LOC_ID AND ITEM_NO=@ITEM_NO", conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ITEM_NO", productCode);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND", quantity);
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow.ToString());

                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Sets both TRX_CNT and POST_CNT of one event to the same count. No timeout is set here,
        /// so the SqlCommand default of 30 seconds applies, and SY_EVENT is not prefixed with the
        /// configured database name.
        /// </summary>
        public async Task UpdateEventCountAsync(int eventNo, int exportCount)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new System.Data.SqlClient.SqlCommand("Update [dbo].[SY_EVENT] set TRX_CNT = @EXPORT_CNT, POST_CNT = @EXPORT_CNT  where EVENT_NO = @EVENT_NO;", conn))
                {
                    cmd.Parameters.AddWithValue("@EXPORT_CNT", exportCount);
                    cmd.Parameters.AddWithValue("@EVENT_NO", eventNo);
                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// Adds the im adjust history.
        public async Task AddIMAdjustHistoryAsync(NCRInvProduct product, string refNumber, string locationId, int eventNo, int seqNo, InventoryTransactionLine inventoryTransLine, decimal qtyOnHoldBefore, DateTime fulfillmentDate, string reasonCode)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // INSERT ... SELECT writes one history row per matching IM_INV row, so an item
                // with no IM_INV row at that location inserts nothing and raises no error.
                // Dimensions are fixed to '*', and AVG_COST_BEFORE and AVG_COST_AFTER both take
                // the current average cost.
                var query = $"INSERT INTO [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST] (EVENT_NO, ITEM_NO, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, LOC_ID, DESCR, QTY,REF,ITEM_TYP, QTY_ON_HND_BEFORE,UNIT_RETL_VAL, BAT_ID, SEQ_NO, QTY_UNIT, QTY_NUMER, QTY_DENOM, UNIT, ACCT_NO, USE_NORM_COST, COST, TRX_DAT, CATEG_COD, SUBCAT_COD, ITEM_VEND_NO, LST_MAINT_DT, EXT_COST, TOT_COST_CORR, AVG_COST_BEFORE, AVG_COST_AFTER, LST_MAINT_USR_ID, REAS_COD) (select @EVENT_NO, @ITEM_NO, '*', '*', '*', @LOC_ID, @DESCR, @QTY, @REF, @ITEM_TYP, @QTY_ON_HND_BEFORE, @UNIT_RETL_VAL, @BAT_ID, @SEQ_NO, @QTY_UNIT, @QTY_NUMER, @QTY_DENOM, @UNIT, @ACCT_NO, @USE_NORM_COST, @COST, @TRX_DAT, @CATEG_COD, @SUBCAT_COD, @ITEM_VEND_NO, @LST_MAINT_DT, @EXT_COST, @TOT_COST_CORR, i.AVG_COST, i.AVG_COST, i.LST_MAINT_USR_ID, @REAS_COD from IM_INV i where i.LOC_ID = @LOC_ID and i.ITEM_NO = @ITEM_NO)";

                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@BAT_ID", "Web");
                    cmd.Parameters.AddWithValue("@SEQ_NO", seqNo);
                    // An event number of 0 is replaced by GetMaxID, the highest EVENT_NO already
                    // in IM_ADJ_HIST, so with a maximum of 1042 the row joins event 1042; that
                    // lookup runs synchronously on a separate connection before this insert.
                    cmd.Parameters.AddWithValue("@EVENT_NO", eventNo == 0 ? GetMaxID() : eventNo);
                    // ITEM_NO comes from the transaction line rather than the product, and the
                    // same value filters the IM_INV row in the SELECT.
                    cmd.Parameters.AddWithValue("@ITEM_NO", inventoryTransLine.ProductCode);
                    // A null value passed to AddWithValue is treated as a missing parameter and
                    // fails the command, so optional strings are mapped to DBNull.Value.
                    cmd.Parameters.AddWithValue("@DESCR", product.DESCR ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@QTY", inventoryTransLine.Quantity);
                    // GetIMAdjustHistoryAsync searches REF with this same fixed prefix, so the two
                    // strings must stay identical or existing rows stop being found.
                    cmd.Parameters.AddWithValue("@REF", "Imported from lorlaVel. " + refNumber);
                    cmd.Parameters.AddWithValue("@ITEM_TYP", "I");
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHoldBefore);
                    cmd.Parameters.AddWithValue("@UNIT_RETL_VAL", product.PRC_1);
                    cmd.Parameters.AddWithValue("@QTY_UNIT", 0);
                    cmd.Parameters.AddWithValue("@QTY_NUMER", 1);
                    cmd.Parameters.AddWithValue("@QTY_DENOM", 1);
                    cmd.Parameters.AddWithValue("@UNIT", "EACH");
                    cmd.Parameters.AddWithValue("@USE_NORM_COST", "Y");
                    cmd.Parameters.AddWithValue("@COST", product.LST_COST);
                    cmd.Parameters.AddWithValue("@ACCT_NO", 5030);
                    // Only the date part of the fulfillment date is stored as the transaction
                    // date.
                    cmd.Parameters.AddWithValue("@TRX_DAT", fulfillmentDate.Date);
                    cmd.Parameters.AddWithValue("@CATEG_COD", product.CATEG_COD ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@SUBCAT_COD", product.SUBCAT_COD ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ITEM_VEND_NO", product.ITEM_VEND_NO ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow);
                    // Extended cost uses the retail price, not COST: a quantity of -2 with PRC_1
                    // of 9.99 stores -19.98.
                    cmd.Parameters.AddWithValue("@EXT_COST", inventoryTransLine.Quantity * product.PRC_1);
                    cmd.Parameters.AddWithValue("@TOT_COST_CORR", 0m);
                    cmd.Parameters.AddWithValue("@REAS_COD", reasonCode ?? (object)DBNull.Value);

                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// Adds the im adjust history for a fulfillment line.
        public async Task AddIMAdjustHistoryFulfillmentAsync(NCRInvProduct product, string refNumber, string locationId, int eventNo, FulfillmentTransLine fulfillmentTransLine, decimal qtyOnHoldBefore, DateTime fulfillmentDate, string reasonCode)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Same insert as AddIMAdjustHistoryAsync, but description, retail value and
                // extended cost come from the fulfillment line, and the sequence number is fixed
                // at 1.
                var query = $"INSERT INTO [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST] (EVENT_NO, ITEM_NO, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, LOC_ID, DESCR, QTY,REF,ITEM_TYP, QTY_ON_HND_BEFORE,UNIT_RETL_VAL, BAT_ID, SEQ_NO, QTY_UNIT, QTY_NUMER, QTY_DENOM, UNIT, ACCT_NO, USE_NORM_COST, COST, TRX_DAT, CATEG_COD, SUBCAT_COD, ITEM_VEND_NO, LST_MAINT_DT, EXT_COST, TOT_COST_CORR, AVG_COST_BEFORE, AVG_COST_AFTER, LST_MAINT_USR_ID, REAS_COD) (select @EVENT_NO, @ITEM_NO, '*', '*', '*', @LOC_ID, @DESCR, @QTY, @REF, @ITEM_TYP, @QTY_ON_HND_BEFORE, @UNIT_RETL_VAL, @BAT_ID, @SEQ_NO, @QTY_UNIT, @QTY_NUMER, @QTY_DENOM, @UNIT, @ACCT_NO, @USE_NORM_COST, @COST, @TRX_DAT, @CATEG_COD, @SUBCAT_COD, @ITEM_VEND_NO, @LST_MAINT_DT, @EXT_COST, @TOT_COST_CORR, i.AVG_COST, i.AVG_COST, i.LST_MAINT_USR_ID, @REAS_COD from IM_INV i where i.LOC_ID = @LOC_ID and i.ITEM_NO = @ITEM_NO)";

                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    cmd.Parameters.AddWithValue("@BAT_ID", "Web");
                    cmd.Parameters.AddWithValue("@SEQ_NO", 1);
                    cmd.Parameters.AddWithValue("@EVENT_NO", eventNo == 0 ? GetMaxID() : eventNo);
                    cmd.Parameters.AddWithValue("@ITEM_NO", fulfillmentTransLine.ProductCode);
                    cmd.Parameters.AddWithValue("@DESCR", fulfillmentTransLine.ProductName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@QTY", fulfillmentTransLine.Quantity);
                    cmd.Parameters.AddWithValue("@REF", "Imported from lorlaVel. " + refNumber);
                    cmd.Parameters.AddWithValue("@ITEM_TYP", "I");
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHoldBefore);
                    // The fulfillment line's price replaces the product's PRC_1 here, and also
                    // feeds EXT_COST below.
                    cmd.Parameters.AddWithValue("@UNIT_RETL_VAL", fulfillmentTransLine.Price);
                    cmd.Parameters.AddWithValue("@QTY_UNIT", 0);
                    cmd.Parameters.AddWithValue("@QTY_NUMER", 1);
                    cmd.Parameters.AddWithValue("@QTY_DENOM", 1);
                    cmd.Parameters.AddWithValue("@UNIT", "EACH");
                    cmd.Parameters.AddWithValue("@USE_NORM_COST", "Y");
                    cmd.Parameters.AddWithValue("@COST", product.LST_COST);
                    cmd.Parameters.AddWithValue("@ACCT_NO", 5030);
                    cmd.Parameters.AddWithValue("@TRX_DAT", fulfillmentDate.Date);
                    cmd.Parameters.AddWithValue("@CATEG_COD", product.CATEG_COD ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@SUBCAT_COD", product.SUBCAT_COD ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ITEM_VEND_NO", product.ITEM_VEND_NO ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@LST_MAINT_DT", DateTime.UtcNow);
                    // Quantity 4 at a line price of 12.50 stores an extended cost of 50.
                    cmd.Parameters.AddWithValue("@EXT_COST", fulfillmentTransLine.Quantity * fulfillmentTransLine.Price);
                    cmd.Parameters.AddWithValue("@TOT_COST_CORR", 0m);
                    cmd.Parameters.AddWithValue("@REAS_COD", reasonCode ?? (object)DBNull.Value);

                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns the current highest EVENT_NO in IM_ADJ_HIST, or 0, and blocks because it uses
        /// synchronous calls.
        /// </summary>
        private int GetMaxID()
        {
            var result = 0;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new System.Data.SqlClient.SqlCommand($"SELECT MAX(EVENT_NO) FROM [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST]", conn))
                {
                    cmd.CommandTimeout = 1200;
                    conn.Open();
                    // MAX over an empty table returns DBNull.Value rather than null, so the null
                    // check passes.
                    var obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // DBNull.Value renders as an empty string, which fails TryParse and leaves
                        // result at 0, so an empty table gives 0.
                        int.TryParse(obj.ToString(), out result);
                    }
                }
            }
            return result;
        }

        /// Adds the im adjust history cell.
        /// The order identifier.
        /// The location identifier.
        /// The fulfillment trans line.
        /// The quantity on hold before.
        public void AddIMAdjustHistoryCell(string orderId, string locationId, FulfillmentTransLine fulfillmentTransLine, decimal qtyOnHoldBefore, string dim1, string dim2, string dim3)
        {
            // Synchronous; the order identifier is written as the event number, and blank
            // dimensions are stored as "*".
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                var query = $"INSERT INTO [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST_CELL] (EVENT_NO, ITEM_NO, LOC_ID, DIM_1_UPR, QTY, DIM_2_UPR, QTY_ON_HND_BEFORE, BAT_ID, SEQ_NO, DIM_3_UPR) VALUES (@EVENT_NO, @ITEM_NO, @LOC_ID, @DIM_1_UPR, @QTY, @DIM_2_UPR,  @QTY_ON_HND_BEFORE,  @BAT_ID, @SEQ_NO, @DIM_3_UPR)";

                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // Rows from this method carry batch id "MGR", unlike the "Web" batch used by
                    // the other inserts.
                    cmd.Parameters.AddWithValue("@BAT_ID", "MGR");
                    cmd.Parameters.AddWithValue("@SEQ_NO", 1);
                    cmd.Parameters.AddWithValue("@EVENT_NO", orderId);
                    cmd.Parameters.AddWithValue("@ITEM_NO", fulfillmentTransLine.ProductCode);
                    // The fulfillment quantity is negated, so shipping 3 units records a cell
                    // adjustment of -3.
                    cmd.Parameters.AddWithValue("@QTY", -fulfillmentTransLine.Quantity);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHoldBefore);
                    cmd.Parameters.AddWithValue("@DIM_1_UPR", !string.IsNullOrWhiteSpace(dim1) ? dim1 : "*");
                    cmd.Parameters.AddWithValue("@DIM_2_UPR", !string.IsNullOrWhiteSpace(dim2) ? dim2 : "*");
                    cmd.Parameters.AddWithValue("@DIM_3_UPR", !string.IsNullOrWhiteSpace(dim3) ? dim3 : "*");

                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Unlike AddIMAdjustHistoryCell, the quantity is stored with its sign as given and the
        /// caller supplies event and sequence numbers, so the caller decides whether it is an
        /// increase or a decrease.
        /// </summary>
        public async Task AddIMAdjustHistoryCellAsync(int eventNo, int seqNo, string itemNo, string locationId, decimal quantity, decimal qtyOnHndBefore, string dim1, string dim2, string dim3)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                var query = $"INSERT INTO [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST_CELL] (EVENT_NO, ITEM_NO, LOC_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, QTY, QTY_ON_HND_BEFORE, BAT_ID, SEQ_NO) VALUES (@EVENT_NO, @ITEM_NO, @LOC_ID, @DIM_1_UPR, @DIM_2_UPR, @DIM_3_UPR, @QTY, @QTY_ON_HND_BEFORE, @BAT_ID, @SEQ_NO)";
                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@EVENT_NO", eventNo);
                    cmd.Parameters.AddWithValue("@ITEM_NO", itemNo);
                    cmd.Parameters.AddWithValue("@LOC_ID", locationId);
                    // Blank or whitespace dimensions are stored as "*", the same placeholder the
                    // header inserts use for their dimension columns.
                    cmd.Parameters.AddWithValue("@DIM_1_UPR", (!string.IsNullOrWhiteSpace(dim1)) ? dim1 : "*");
                    cmd.Parameters.AddWithValue("@DIM_2_UPR", (!string.IsNullOrWhiteSpace(dim2)) ? dim2 : "*");
                    cmd.Parameters.AddWithValue("@DIM_3_UPR", (!string.IsNullOrWhiteSpace(dim3)) ? dim3 : "*");
                    cmd.Parameters.AddWithValue("@QTY", quantity);
                    cmd.Parameters.AddWithValue("@QTY_ON_HND_BEFORE", qtyOnHndBefore);
                    cmd.Parameters.AddWithValue("@BAT_ID", "Web");
                    cmd.Parameters.AddWithValue("@SEQ_NO", seqNo);
                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        /// Gets the adjust history.
        /// The ref number.
        public async Task<IMAdjustHistory> GetIMAdjustHistoryAsync(string refNumber)
        {
            // Returns null when no history row carries the prefixed reference; otherwise the last
            // matching row read.
            IMAdjustHistory imAdjustHistory = null;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new System.Data.SqlClient.SqlCommand($"SELECT *FROM [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST] WHERE REF =@REF", conn))
                {
                    cmd.CommandTimeout = 1200;
                    // The prefix must equal the one written by the two header inserts, otherwise
                    // rows they created are not found.
                    cmd.Parameters.AddWithValue("@REF", "Imported from lorlaVel. " + refNumber);

                    conn.Open();
                    using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            imAdjustHistory = new IMAdjustHistory
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                                EVENT_NO = oReader.HasColumn("EVENT_NO") ? oReader["EVENT_NO"].ToString() : null,
                                LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
                            };

                            decimal qty;
                            // The adjustment's QTY column, not an on-hand figure, is what lands in
                            // QTY_ON_HND; missing or unparsable values become 0.
                            decimal.TryParse(oReader.HasColumn("QTY") ? oReader["QTY"].ToString() : null, out qty);
                            imAdjustHistory.QTY_ON_HND = qty;
                        }
                    }
                }
            }

            return imAdjustHistory;
        }

        /// Updates the adjust history.
        /// The order identifier.
        /// The quantity.
        public void UpdateIMAdjustHistory(string orderId, decimal quantity)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Overwrites QTY on every IM_ADJ_HIST row with this event number, so an event with
                // several lines ends up with the same quantity on each.
                var query = string.Format($"UPDATE [{_configHelper.DATABASENAME}].[dbo].[IM_ADJ_HIST] SET QTY=@QTY WHERE EVENT_NO=@EVENT_NO");
                using (var cmd = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@QTY", quantity);
                    // The order identifier is matched against EVENT_NO, as AddIMAdjustHistoryCell
                    // stores it there.
                    cmd.Parameters.AddWithValue("@EVENT_NO", orderId);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }
        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Assigned once in the constructor and only read afterwards.
        /// </summary>
        private ConfigurationHelper _configHelper;

        #endregion Private Fields
    }
}
