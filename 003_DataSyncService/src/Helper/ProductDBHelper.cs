/*
 * Reads item, barcode and grid-variant data from a SQL Server database and writes the variant-code
 * table, taking the connection string and database name from one ConfigurationHelper. Every public
 * method opens its own connection, runs a single command and disposes both before returning, so no
 * connection or reader state carries between calls. The item and deleted-item readers page with
 * OFFSET/FETCH and resume from a caller filter or WHERE text. The barcode readers look up rows by
 * item number, either singly or for a whole batch in one parameterized IN query.
 * ReadProductMatrixRow is the row mapper shared by both barcode matrix readers.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class ProductDBHelper
    {
        ConfigurationHelper _configHelper;
        /// <summary>
        /// Shared by all three IM_ITEM query shapes in GetNCRProductsAsync; the mapping loop there
        /// indexes every one of these columns by name, so a column it reads must stay in this list
        /// or the reader throws.
        /// </summary>
        private const string ImItemColumns = "ITEM_NO, DESCR, GRID_DIM_1_TAG, GRID_DIM_2_TAG, GRID_DIM_3_TAG, DIM_COD, DIM_COD_LABEL, DIM_COUNT, LONG_DESCR, CATEG_COD, SUBCAT_COD, PRC_1, TRK_METH, IS_ECOMM_ITEM, IS_TXBL, IS_DISCNTBL, STAT, ADDL_DESCR_1, ADDL_DESCR_2, ADDL_DESCR_3, ROW_TS, LST_MAINT_DT, STK_UNIT, LST_COST, ITEM_VEND_NO, PREF_UNIT_WEIGHT, PREF_UNIT_NAM, PREF_UNIT_NUMER, IS_WEIGHED, ITEM_TYP";

        public ProductDBHelper(ConfigurationHelper helper)
        {
            // Connection string and database name are read from this helper at each call rather
            // than cached in this class.
            this._configHelper = helper;
        }

        public async Task<List<NCRProductMatrix>> GetNCRProductMatrixAsync(string itemCode)
        {
            var productMatrix = new List<NCRProductMatrix>();
            // The database name is spliced into the bracketed three-part table name, while the
            // item number travels only as a parameter.
            var sqlCmd = @"SELECT ITEM_NO, BARCOD_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, BARCOD, UNIT, LST_MAINT_DT, LST_MAINT_USR_ID, LST_LCK_DT, ROW_TS, SEQ_NO FROM [" + _configHelper.DATABASENAME + "].[dbo].[IM_BARCOD] WITH (NOLOCK) WHERE ITEM_NO = @ITEM_NO";

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
            {
                cmd.Parameters.Add("@ITEM_NO", SqlDbType.VarChar).Value = itemCode;
                // 1200 seconds, the timeout set on every command here except
                // AddProductVariantReference, which keeps SqlClient's default of 30 seconds.
                cmd.CommandTimeout = 1200;

                await conn.OpenAsync().ConfigureAwait(false);

                using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        // Every barcode row for the item is collected; an item with no rows yields
                        // an empty list, not null.
                        productMatrix.Add(ReadProductMatrixRow(oReader));
                    }
                }
            }

            return productMatrix;
        }

        public async Task<Dictionary<string, List<NCRProductMatrix>>> GetNCRProductMatrixBatchAsync(IEnumerable<string> itemNos)
        {
            // Keys compare case-insensitively, so a lookup by "abc" finds rows stored under "ABC".
            var result = new Dictionary<string, List<NCRProductMatrix>>(StringComparer.OrdinalIgnoreCase);

            // Null input is treated as empty, null and empty numbers are dropped and exact
            // duplicates removed; Distinct is case-sensitive, so "abc" and "ABC" both become
            // parameters though their rows land under one key.
            var itemNoList = (itemNos ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .ToList();

            // Returning early avoids building "IN ()", which SQL Server rejects as a syntax error.
            if (!itemNoList.Any())
            {
                return result;
            }

            // One placeholder per distinct item, e.g. ["A1","B2","C3"] gives "@p0, @p1, @p2", so
            // the IN list carries parameters rather than the values themselves.
            var paramNames = itemNoList.Select((_, i) => "@p" + i).ToList();

            var sqlCmd = @"SELECT ITEM_NO, BARCOD_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, BARCOD, UNIT, LST_MAINT_DT, LST_MAINT_USR_ID, LST_LCK_DT, ROW_TS, SEQ_NO FROM [" + _configHelper.DATABASENAME + "].[dbo].[IM_BARCOD] WITH (NOLOCK) WHERE ITEM_NO IN (" + string.Join(", ", paramNames) + ")";

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
            {
                for (var i = 0; i < itemNoList.Count; i++)
                {
                    // paramNames[i] and itemNoList[i] share an index, binding @p0 to the first
                    // item and so on; both lists must keep the same order.
                    cmd.Parameters.Add(paramNames[i], SqlDbType.VarChar).Value = itemNoList[i];
                }
                cmd.CommandTimeout = 1200;

                await conn.OpenAsync().ConfigureAwait(false);

                using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        // Each row is grouped by the ITEM_NO it returns, not by the requested
                        // value, which is why case-variant requests merge.
                        var matrix = ReadProductMatrixRow(oReader);
                        var itemNo = matrix.ITEM_NO;
                        // A NULL ITEM_NO maps to an empty string because DBNull.ToString returns
                        // empty, so such rows are skipped instead of forming an empty-string key.
                        if (string.IsNullOrEmpty(itemNo))
                        {
                            continue;
                        }

                        // The first row for an item creates its list and later rows append; items
                        // with no barcode rows get no key at all, so callers use TryGetValue
                        // rather than the indexer.
                        if (!result.TryGetValue(itemNo, out var list))
                        {
                            list = new List<NCRProductMatrix>();
                            result[itemNo] = list;
                        }

                        list.Add(matrix);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each column is read only when HasColumn reports it in the row, otherwise the property
        /// stays null; a present but NULL column becomes an empty string through DBNull.ToString,
        /// except ROW_TS.
        /// </summary>
        private static NCRProductMatrix ReadProductMatrixRow(SqlDataReader oReader)
        {
            // ROW_TS is binary: BitConverter writes dash-separated hex and the dashes are removed,
            // e.g. bytes 00 00 00 00 00 01 2F 3A become "0000000000012F3A"; a NULL ROW_TS gives
            // null instead of a failed cast.
            return new NCRProductMatrix
            {
                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                BARCOD_ID = oReader.HasColumn("BARCOD_ID") ? oReader["BARCOD_ID"].ToString() : null,
                DIM_1_UPR = oReader.HasColumn("DIM_1_UPR") ? oReader["DIM_1_UPR"].ToString() : null,
                DIM_2_UPR = oReader.HasColumn("DIM_2_UPR") ? oReader["DIM_2_UPR"].ToString() : null,
                DIM_3_UPR = oReader.HasColumn("DIM_3_UPR") ? oReader["DIM_3_UPR"].ToString() : null,
                BARCOD = oReader.HasColumn("BARCOD") ? oReader["BARCOD"].ToString() : null,
                UNIT = oReader.HasColumn("UNIT") ? oReader["UNIT"].ToString() : null,
                LST_MAINT_DT = oReader.HasColumn("LST_MAINT_DT") ? oReader["LST_MAINT_DT"].ToString() : null,
                LST_MAINT_USR_ID = oReader.HasColumn("LST_MAINT_USR_ID") ? oReader["LST_MAINT_USR_ID"].ToString() : null,
                LST_LCK_DT = oReader.HasColumn("LST_LCK_DT") ? oReader["LST_LCK_DT"].ToString() : null,
                ROW_TS = oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value
                    ? BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty)
                    : null,
                SEQ_NO = oReader.HasColumn("SEQ_NO") ? oReader["SEQ_NO"].ToString() : null
            };
        }

        /// <summary>
        /// Returns one barcode per item; items with no barcode rows, or whose chosen barcode is
        /// empty, are absent from the dictionary.
        /// </summary>
        public async Task<Dictionary<string, string>> GetFirstBarcodesForItemsAsync(IEnumerable<string> itemNos)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Same input cleanup and early empty return as GetNCRProductMatrixBatchAsync, for the
            // same reasons.
            var itemNoList = (itemNos ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .ToList();

            if (!itemNoList.Any())
            {
                return result;
            }

            var paramNames = itemNoList.Select((_, i) => "@p" + i).ToList();

            // ROW_NUMBER restarts at 1 for each ITEM_NO and counts in SEQ_NO order, so rn = 1
            // keeps the lowest-sequence barcode; e.g. rows (X, SEQ_NO 1, "111") and (X, SEQ_NO 2,
            // "222") return only "111". Equal SEQ_NO values leave the pick to the server.
            var sqlCmd =
                @"SELECT ITEM_NO, BARCOD FROM (
    SELECT ITEM_NO, BARCOD,
           ROW_NUMBER() OVER (PARTITION BY ITEM_NO ORDER BY SEQ_NO ASC) AS rn
    FROM [" + _configHelper.DATABASENAME + @"].[dbo].[IM_BARCOD] WITH (NOLOCK)
    WHERE ITEM_NO IN (" + string.Join(", ", paramNames) + ") ) ranked WHERE rn = 1";

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
            {
                for (var i = 0; i < itemNoList.Count; i++)
                {
                    cmd.Parameters.Add(paramNames[i], SqlDbType.VarChar).Value = itemNoList[i];
                }
                cmd.CommandTimeout = 1200;

                await conn.OpenAsync().ConfigureAwait(false);

                using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        // The reader indexer returns DBNull rather than null for SQL NULL, so the
                        // ?. does not fire on NULL data; DBNull.ToString gives an empty string,
                        // which the check below discards.
                        var itemNo = oReader["ITEM_NO"]?.ToString();
                        var barcode = oReader["BARCOD"]?.ToString();
                        if (!string.IsNullOrEmpty(itemNo) && !string.IsNullOrEmpty(barcode))
                        {
                            // Assignment rather than Add, so a second row whose key differs only
                            // in case overwrites the first instead of throwing.
                            result[itemNo] = barcode;
                        }
                    }
                }
            }

            return result;
        }

        //Get POS product
        public async Task<List<NCRProduct>> GetNCRProductsAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Returns one page of IM_ITEM rows in ROW_TS order: OFFSET skips rowCount rows and
            // FETCH takes changeCount, e.g. rowCount 200 and changeCount 100 yield the 201st to
            // 300th rows. SQL Server rejects a negative offset or a fetch count below 1, so
            // callers keep rowCount >= 0 and changeCount >= 1.
            var products = new List<NCRProduct>();

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = null;
                var hasFilterParam = false;

                // A non-blank whereClause wins and filter is then ignored; otherwise a non-blank
                // filter limits by ROW_TS, and with neither the whole table is paged. No database
                // prefix is used here, so IM_ITEM resolves in the connection's default database.
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // First-ever read
                    sqlCmd = $"select {ImItemColumns} from [dbo].[IM_ITEM] order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";

                    // Subsequent reads
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // CONVERT style 2 reads hex text with no 0x prefix, the same form this
                        // method writes into ROW_TS, so the last ROW_TS of a page can be passed
                        // back as filter; e.g. "0000000000012F3A" selects only rows with a greater
                        // ROW_TS.
                        sqlCmd = $"select {ImItemColumns} from [dbo].[IM_ITEM] Where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                        hasFilterParam = true;
                    }
                }
                else
                {
                    // Use the caller's filter exactly as provided
                    sqlCmd = $"select {ImItemColumns} from [dbo].[IM_ITEM] Where {whereClause} order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    // Only the filter branch's SQL text contains @filter, so the parameter is
                    // bound only in that case.
                    if (hasFilterParam)
                    {
                        cmd.Parameters.Add("@filter", SqlDbType.VarChar).Value = filter;
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            // A NULL ROW_TS becomes an empty string here, whereas
                            // ReadProductMatrixRow yields null.
                            var rowsTimestamp = string.Empty;
                            if (oReader["ROW_TS"] != DBNull.Value)
                            {
                                rowsTimestamp = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }
                            var lastMaintDate = string.Empty;
                            if (oReader["LST_MAINT_DT"] != DBNull.Value)
                            {
                                // The cast requires LST_MAINT_DT to arrive as a DateTime; the text
                                // keeps millisecond precision, and a NULL date leaves an empty
                                // string.
                                lastMaintDate = ((DateTime)oReader["LST_MAINT_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }

                            // Every other column becomes null on SQL NULL and its ToString text
                            // otherwise, so numeric columns such as PRC_1 come back as strings
                            // formatted in the current culture.
                            products.Add(new NCRProduct
                            {
                                ITEM_NO = oReader["ITEM_NO"] == DBNull.Value ? null : oReader["ITEM_NO"].ToString(),
                                DESCR = oReader["DESCR"] == DBNull.Value ? null : oReader["DESCR"].ToString(),
                                GRID_DIM_1_TAG = oReader["GRID_DIM_1_TAG"] == DBNull.Value ? null : oReader["GRID_DIM_1_TAG"].ToString(),
                                GRID_DIM_2_TAG = oReader["GRID_DIM_2_TAG"] == DBNull.Value ? null : oReader["GRID_DIM_2_TAG"].ToString(),
                                GRID_DIM_3_TAG = oReader["GRID_DIM_3_TAG"] == DBNull.Value ? null : oReader["GRID_DIM_3_TAG"].ToString(),
                                DIM_COD = oReader["DIM_COD"] == DBNull.Value ? null : oReader["DIM_COD"].ToString(),
                                DIM_COD_LABEL = oReader["DIM_COD_LABEL"] == DBNull.Value ? null : oReader["DIM_COD_LABEL"].ToString(),
                                DIM_COUNT = oReader["DIM_COUNT"] == DBNull.Value ? null : oReader["DIM_COUNT"].ToString(),
                                LONG_DESCR = oReader["LONG_DESCR"] == DBNull.Value ? null : oReader["LONG_DESCR"].ToString(),
                                CATEG_COD = oReader["CATEG_COD"] == DBNull.Value ? null : oReader["CATEG_COD"].ToString(),
                                SUBCAT_COD = oReader["SUBCAT_COD"] == DBNull.Value ? null : oReader["SUBCAT_COD"].ToString(),
                                PRC_1 = oReader["PRC_1"] == DBNull.Value ? null : oReader["PRC_1"].ToString(),
                                TRK_METH = oReader["TRK_METH"] == DBNull.Value ? null : oReader["TRK_METH"].ToString(),
                                IS_ECOMM_ITEM = oReader["IS_ECOMM_ITEM"] == DBNull.Value ? null : oReader["IS_ECOMM_ITEM"].ToString(),
                                IS_TXBL = oReader["IS_TXBL"] == DBNull.Value ? null : oReader["IS_TXBL"].ToString(),
                                IS_DISCNTBL = oReader["IS_DISCNTBL"] == DBNull.Value ? null : oReader["IS_DISCNTBL"].ToString(),
                                STAT = oReader["STAT"] == DBNull.Value ? null : oReader["STAT"].ToString(),
                                ADDL_DESCR_1 = oReader["ADDL_DESCR_1"] == DBNull.Value ? null : oReader["ADDL_DESCR_1"].ToString(),
                                ADDL_DESCR_2 = oReader["ADDL_DESCR_2"] == DBNull.Value ? null : oReader["ADDL_DESCR_2"].ToString(),
                                ADDL_DESCR_3 = oReader["ADDL_DESCR_3"] == DBNull.Value ? null : oReader["ADDL_DESCR_3"].ToString(),
                                ROW_TS = rowsTimestamp,
                                LST_MAINT_DT = lastMaintDate,
                                STK_UNIT = oReader["STK_UNIT"] == DBNull.Value ? null : oReader["STK_UNIT"].ToString(),
                                LST_COST = oReader["LST_COST"] == DBNull.Value ? null : oReader["LST_COST"].ToString(),
                                ITEM_VEND_NO = oReader["ITEM_VEND_NO"] == DBNull.Value ? null : oReader["ITEM_VEND_NO"].ToString(),
                                PREF_UNIT_WEIGHT = oReader["PREF_UNIT_WEIGHT"] == DBNull.Value ? null : oReader["PREF_UNIT_WEIGHT"].ToString(),
                                PREF_UNIT_NAM = oReader["PREF_UNIT_NAM"] == DBNull.Value ? null : oReader["PREF_UNIT_NAM"].ToString(),
                                PREF_UNIT_NUMER = oReader["PREF_UNIT_NUMER"] == DBNull.Value ? null : oReader["PREF_UNIT_NUMER"].ToString(),
                                IS_WEIGHED = oReader["IS_WEIGHED"] == DBNull.Value ? null : oReader["IS_WEIGHED"].ToString(),
                                ITEM_TYP = oReader["ITEM_TYP"] == DBNull.Value ? null : oReader["ITEM_TYP"].ToString(),
                            });
                        }
                    }
                }
            }

            return products;
        }

        //Get POS deleted products
        public async Task<List<NCRProduct>> GetDeletedProductsAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Pages RS_DEL_IM_ITEM by DELETE_DT with the same OFFSET/FETCH arithmetic and branch
            // precedence as GetNCRProductsAsync, filling only ITEM_NO and the formatted delete
            // time on each NCRProduct.
            var products = new List<NCRProduct>();

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = null;
                var hasFilterParam = false;

                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // First-ever read
                    sqlCmd = $"select ITEM_NO, DELETE_DT from [dbo].[RS_DEL_IM_ITEM] order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";

                    // Subsequent reads
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // Match GetNCRProductsAsync: only filter when the caller supplied a filter.
                        sqlCmd = $"select ITEM_NO, DELETE_DT from [dbo].[RS_DEL_IM_ITEM] where DELETE_DT > @filter order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                        hasFilterParam = true;
                    }
                }
                else
                {
                    // Use the caller's filter exactly as provided
                    sqlCmd = $"select ITEM_NO, DELETE_DT from [dbo].[RS_DEL_IM_ITEM] where {whereClause} order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    if (hasFilterParam)
                    {
                        // Filter is a datetime in the original column. Try to parse and add parameter.
                        if (DateTime.TryParse(filter, out var dt))
                        {
                            // TryParse uses the current culture, and the parameter is then typed
                            // from the DateTime so the server compares dates, not text. When
                            // parsing fails, the NULL bound below makes DELETE_DT > NULL unknown
                            // for every row, so the page comes back empty rather than unfiltered.
                            cmd.Parameters.AddWithValue("@filter", dt);
                        }
                        else
                        {
                            // Fallback: add as DBNull to avoid injection; this should not be expected from callers.
                            cmd.Parameters.AddWithValue("@filter", DBNull.Value);
                        }
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var deleteDate = string.Empty;
                            if (oReader["DELETE_DT"] != DBNull.Value)
                            {
                                // Same millisecond format as LST_MAINT_DT in GetNCRProductsAsync;
                                // a NULL DELETE_DT leaves an empty string.
                                deleteDate = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }

                            // Only these two properties are set; all other NCRProduct properties
                            // keep their defaults.
                            products.Add(new NCRProduct
                            {
                                ITEM_NO = oReader["ITEM_NO"] == DBNull.Value ? null : oReader["ITEM_NO"].ToString(),
                                DELETE_DT = deleteDate
                            });
                        }
                    }
                }
            }

            return products;
        }

        /// <summary>
        /// Executes the SQL text held in Constants.lorlaVelGridItemsCodesTable as one non-query
        /// batch on a fresh connection, discarding the affected-row count.
        /// </summary>
        public void CreateGridItemsDbTable()
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new SqlCommand(Constants.lorlaVelGridItemsCodesTable, conn))
                {
                    cmd.CommandTimeout = 1200;
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts one mapping row into lorlaVelGridItemsCodes in the configured database;
        /// AddWithValue infers each parameter's type from the string argument, and no timeout is
        /// set, so the 30-second default applies.
        /// </summary>
        public void AddProductVariantReference(string itemNumber, string productVariantCode, string dim1, string dim2, string dim3)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = "INSERT INTO [" + _configHelper.DATABASENAME + "].[dbo].[lorlaVelGridItemsCodes] (ItemNumber, ProductVariantCode, Dim1, Dim2, Dim3) VALUES (@ItemNumber, @ProductVariantCode, @Dim1, @Dim2, @Dim3)";
                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.Parameters.AddWithValue("@ItemNumber", itemNumber);
                    cmd.Parameters.AddWithValue("@ProductVariantCode", productVariantCode);
                    cmd.Parameters.AddWithValue("@Dim1", dim1);
                    cmd.Parameters.AddWithValue("@Dim2", dim2);
                    cmd.Parameters.AddWithValue("@Dim3", dim3);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, so with several rows for one
        /// code only one ItemNumber comes back, and with no row the result is null. A NULL
        /// ItemNumber comes back as an empty string via DBNull.ToString.
        /// </summary>
        public string GetVariantProductItemNumber(string productVariantCode)
        {
            var itemNumber = null as string;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = "SELECT ItemNumber FROM [" + _configHelper.DATABASENAME + "].[dbo].[lorlaVelGridItemsCodes] WHERE ProductVariantCode =@ProductVariantCode";
                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ProductVariantCode", productVariantCode);
                    conn.Open();
                    var result = cmd.ExecuteScalar();
                    itemNumber = result?.ToString();
                }
            }
            return itemNumber;
        }

        /// <summary>
        /// Removes every mapping row for the item number; matching no row is not an error.
        /// </summary>
        public void DeleteVariantProductByItemNumber(string itemNumber)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = "DELETE [" + _configHelper.DATABASENAME + "].[dbo].[lorlaVelGridItemsCodes] WHERE ItemNumber=@ItemNumber";
                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ItemNumber", itemNumber);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Removes every mapping row carrying this variant code; matching no row is not an error.
        /// </summary>
        public void DeleteVariantProductByVariantCode(string variantCode)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = "DELETE [" + _configHelper.DATABASENAME + "].[dbo].[lorlaVelGridItemsCodes] WHERE ProductVariantCode=@ProductVariantCode";
                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ProductVariantCode", variantCode);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns all mapping rows for an item, or an empty list when there are none; SELECT *
        /// still works because the five columns are read by name, and NULL columns become empty
        /// strings.
        /// </summary>
        public List<GridItemCode> GetGridItemCodes(string itemNumber)
        {
            var gridItemCodes = new List<GridItemCode>();
            try
            {
                using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
                {
                    string sqlCmd = "SELECT * FROM [" + _configHelper.DATABASENAME + "].[dbo].[lorlaVelGridItemsCodes] WHERE ItemNumber =@ItemNumber";
                    using (var cmd = new SqlCommand(sqlCmd, conn))
                    {
                        cmd.CommandTimeout = 1200;
                        cmd.Parameters.AddWithValue("@ItemNumber", itemNumber);
                        conn.Open();
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var gridItemCode = new GridItemCode
                                {
                                    ItemNumber  = reader["ItemNumber"].ToString(),
                                    ProductVariantCode = reader["ProductVariantCode"].ToString(),
                                    Dim1 = reader["Dim1"].ToString(),
                                    Dim2 = reader["Dim2"].ToString(),
                                    Dim3 = reader["Dim3"].ToString()
                                };
                                gridItemCodes.Add(gridItemCode);
                            }
                        }
                    }
                }
                return gridItemCodes;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
