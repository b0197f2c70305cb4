/*
 * Reads inventory and item data through the ConfigurationHelper's connection string.
 * GetSOHAllocatedAsync pages through stock rows for one location in row-version order. It returns
 * each version as hex text, which a caller can pass back as the filter to fetch only later
 * changes. The two item lookups read tracking method and status from IM_ITEM, either one code at a
 * time or in parameter batches keyed without regard to case. Every command opens its own
 * connection and allows 1200 seconds.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class SOHAllocatedDBHelper
    {
        ConfigurationHelper _configHelper;
        public SOHAllocatedDBHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }
        /// <summary>
        /// rowCount is the number of rows to skip and changeCount is the page size. So rowCount 200
        /// with changeCount 100 returns rows 201 to 300 in ROW_TS order. A blank filter reads the
        /// whole location; otherwise the filter must be the hex form built below.
        /// </summary>
        public async Task<List<Iminv>> GetSOHAllocatedAsync(string filter, int changeCount, int rowCount, string locationCode)
        {
            var inventoryList = new List<Iminv>();
            string columnNames = "ITEM_NO, LOC_ID, QTY_AVAIL, ROW_TS, LST_LCK_DT";
            // Style 2 in CONVERT parses hex with no 0x prefix, which matches the text built from
            // ROW_TS. NOLOCK reads without waiting on locks, so uncommitted rows can appear.
            // Unlike the other queries here, the table is not prefixed with DATABASENAME, so it
            // runs in the connection's default database.
            string sql_Query = string.IsNullOrWhiteSpace(filter) ? $"SELECT {columnNames} FROM [dbo].[IM_INV] WITH (NOLOCK) WHERE LOC_ID = @locationCode ORDER BY ROW_TS OFFSET {rowCount} ROWS FETCH NEXT {changeCount} ROWS ONLY" : $"SELECT {columnNames} FROM [dbo].[IM_INV] WITH (NOLOCK) WHERE LOC_ID = @locationCode AND ROW_TS > CONVERT(VARBINARY(8), @filter, 2) ORDER BY ROW_TS OFFSET {rowCount} ROWS FETCH NEXT {changeCount} ROWS ONLY";
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new SqlCommand(sql_Query, conn))
                {
                    cmd.Parameters.Add("@locationCode", System.Data.SqlDbType.VarChar).Value = locationCode;
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        cmd.Parameters.Add("@filter", System.Data.SqlDbType.VarChar).Value = filter;
                    }
                    //Execute the query
                    cmd.CommandTimeout = 1200;
                    await conn.OpenAsync().ConfigureAwait(false);
                    using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var rowTS = string.Empty;
                            if (oReader.HasColumn("ROW_TS"))
                            {
                                // Removing the dashes turns bytes 00-00-00-00-00-01-2A-3F into
                                // 0000000000012A3F, the form the filter query converts back.
                                rowTS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }
                            var lastLockDate = string.Empty;
                            // A NULL date reads as DBNull, whose text is empty, so the value stays
                            // an empty string instead of being cast.
                            if (oReader.HasColumn("LST_LCK_DT") && !string.IsNullOrWhiteSpace(oReader["LST_LCK_DT"].ToString()))
                            {
                                lastLockDate = ((DateTime)oReader["LST_LCK_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }
                            Decimal qtyAvailable = 0;
                            if (oReader.HasColumn("QTY_AVAIL"))
                            {
                                // A value that does not parse leaves the quantity at 0; parsing
                                // uses the current culture.
                                Decimal.TryParse(oReader["QTY_AVAIL"].ToString(), out qtyAvailable);
                            }

                            var iminv = new Iminv()
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                                LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
                                QTY_AVAIL = qtyAvailable,
                                ROW_TS = rowTS,
                                LST_LCK_DT = lastLockDate
                            };
                            inventoryList.Add(iminv);
                        }
                    }
                }
            }
            return inventoryList;
        }


        /// <summary>
        /// Batch query to get NCR Products for multiple item codes (performance optimization)
        /// </summary>
        public async Task<Dictionary<string, NCRProduct>> GetNCRProductsBatchAsync(IEnumerable<string> itemNos)
        {
            // Keys compare without regard to case, while Distinct below is case-sensitive. So ABC
            // and abc are both sent, but they end up under one key, holding the last row read.
            var result = new Dictionary<string, NCRProduct>(StringComparer.OrdinalIgnoreCase);

            // Null and empty codes are dropped. If nothing is left, the method returns the empty
            // dictionary without opening a connection.
            var itemList = (itemNos ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrEmpty(x))
                .Distinct()
                .ToList();

            if (!itemList.Any())
            {
                return result;
            }

            // SQL Server accepts at most 2100 parameters per request, so items are queried in batches.
            const int batchSize = 2000;
            // For 4500 codes this runs three batches of 2000, 2000 and 500, each on its own
            // connection, with parameter names starting again at @p0.
            for (int offset = 0; offset < itemList.Count; offset += batchSize)
            {
                var batch = itemList.Skip(offset).Take(batchSize).ToList();
                // Create parameter placeholders: @p0, @p1, @p2, etc.
                var parameterNames = batch.Select((_, i) => $"@p{i}").ToList();
                var paramList = string.Join(", ", parameterNames);

                var sqlQuery = "SELECT ITEM_NO, TRK_METH, STAT FROM [" + (_configHelper.DATABASENAME ?? string.Empty).Replace("]", "]]") + "].[dbo].[IM_ITEM] WITH (NOLOCK) WHERE ITEM_NO IN (" + paramList + ")";

                using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
                {
                    using (var cmd = new SqlCommand(sqlQuery, conn))
                    {
                        // Add all parameters
                        for (int i = 0; i < batch.Count; i++)
                        {
                            cmd.Parameters.Add(parameterNames[i], System.Data.SqlDbType.VarChar).Value = batch[i];
                        }

                        cmd.CommandTimeout = 1200;
                        await conn.OpenAsync().ConfigureAwait(false);
                        using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                        {
                            while (await oReader.ReadAsync().ConfigureAwait(false))
                            {
                                var dr = new NCRProduct()
                                {
                                    ITEM_NO = oReader["ITEM_NO"]?.ToString(),
                                    STAT = oReader["STAT"]?.ToString(),
                                    TRK_METH = oReader["TRK_METH"]?.ToString()
                                };

                                // Rows with an empty code are skipped. Codes with no matching row
                                // are simply absent from the result.
                                if (!string.IsNullOrEmpty(dr.ITEM_NO))
                                {
                                    result[dr.ITEM_NO] = dr;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Returns the first matching row. When none matches, it returns a new NCRProduct instead
        /// of null, so a miss is not signalled by null. This query has no NOLOCK hint, unlike the
        /// batch version.
        /// </summary>
        public async Task<NCRProduct> GetNCRProductAsync(string itemCode)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                var sqlQuery = "SELECT ITEM_NO, TRK_METH, STAT FROM [" + (_configHelper.DATABASENAME ?? string.Empty).Replace("]", "]]") + "].[dbo].[IM_ITEM] WHERE ITEM_NO = @ITEM_NO";
                using (var cmd = new SqlCommand(sqlQuery, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.Add("@ITEM_NO", System.Data.SqlDbType.VarChar).Value = itemCode;
                    await conn.OpenAsync().ConfigureAwait(false);
                    using (var oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            return new NCRProduct()
                            {
                                ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
                                STAT = oReader.HasColumn("STAT") ? oReader["STAT"].ToString() : null,
                                TRK_METH = oReader.HasColumn("TRK_METH") ? oReader["TRK_METH"].ToString() : null
                            };
                        }
                    }
                }
            }
            return new NCRProduct();
        }
    }
}
