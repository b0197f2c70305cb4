/*
 * Reads matrix-cell inventory rows from the IM_INV_CELL table of the configured database: item,
 * location, three dimension values and available quantity. GetMatrixInventoryAsync fetches the
 * cells of one item at one location. GetMatrixInventoryBatchAsync fetches many item/location pairs
 * at once and groups the rows by item and location. Both open a fresh connection per query and
 * read the shared ConfigurationHelper, which also supplies the database name in the table path.
 * Both map rows through ReadMatrixInventoryRow, so the two methods return the same field shape.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class MatrixInventoryHelper
    {
        /// <summary>
        /// Supplies both the connection string and the database name; it is set once in the
        /// constructor and read on every query.
        /// </summary>
        private ConfigurationHelper _configHelper;
        public MatrixInventoryHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }
        public async Task<List<MatrixInventory>> GetMatrixInventoryAsync(string itemCode, string locationId)
        {
            var result = new List<MatrixInventory>();
            // Only the database name is interpolated; item and location go in as VarChar
            // parameters. WITH (NOLOCK) reads without taking shared locks, so rows that other
            // transactions are still changing can appear.
            string sSQL = $"SELECT ITEM_NO, LOC_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, QTY_AVAIL " +
                           $"FROM [{_configHelper.DATABASENAME}].[dbo].[IM_INV_CELL] WITH (NOLOCK) " +
                           $"WHERE ITEM_NO = @ITEM_NO AND LOC_ID = @LOC_ID";
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                {
                    cmd.Parameters.Add("@ITEM_NO", System.Data.SqlDbType.VarChar).Value = itemCode;
                    cmd.Parameters.Add("@LOC_ID", System.Data.SqlDbType.VarChar).Value = locationId;
                    // CommandTimeout is in seconds, so the query may run for up to 20 minutes
                    // before it is abandoned.
                    cmd.CommandTimeout = 1200;
                    await conn.OpenAsync().ConfigureAwait(false);
                    using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            result.Add(ReadMatrixInventoryRow(oReader));
                        }
                    }
                }
            }
            // An item or location with no cells yields an empty list, not null.
            return result;
        }

        /// <summary>
        /// Fetch every IM_INV_CELL row for the given (item, loc) pairs in chunked queries and
        /// group the results by "ITEM_NO|LOC_ID".
        /// Pairs not represented in the result simply have no qualifying rows.
        /// </summary>
        public async Task<Dictionary<string, List<MatrixInventory>>> GetMatrixInventoryBatchAsync(
            List<(string ItemCode, string LocationId)> pairs)
        {
            // Keys compare case-insensitively, so a lookup of "abc|l1" finds the bucket stored
            // under "ABC|L1". A null or empty pair list returns this empty dictionary without
            // touching the database.
            var result = new Dictionary<string, List<MatrixInventory>>(StringComparer.OrdinalIgnoreCase);
            if (pairs is null || !pairs.Any())
            {
                return result;
            }

            // Build a parameterized predicate list. SqlClient caps named parameters at ~2100, so
            // pairs are queried in chunks of 1000 (2000 parameters each).
            for (int start = 0; start < pairs.Count; start += 1000)
            {
                // Example: 2500 pairs give chunks starting at 0, 1000 and 2000 with 1000, 1000 and
                // 500 pairs, and each chunk runs as its own query on its own connection.
                var chunk = pairs.Skip(start).Take(1000).ToList();
                // Parameter names restart at @p0/@l0 in every chunk, which works because each
                // chunk builds a new command. A pair listed twice adds a repeated OR term, but a
                // cell row still matches only once, so no rows are duplicated.
                var paramList = chunk.Select((_, i) => $"(ITEM_NO = @p{i} AND LOC_ID = @l{i})").ToList();
                string sSQL = $"SELECT ITEM_NO, LOC_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, QTY_AVAIL " +
                              $"FROM [{_configHelper.DATABASENAME}].[dbo].[IM_INV_CELL] WITH (NOLOCK) " +
                              $"WHERE {string.Join(" OR ", paramList)}";

                using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
                using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                {
                    for (int i = 0; i < chunk.Count; i++)
                    {
                        cmd.Parameters.Add($"@p{i}", System.Data.SqlDbType.VarChar).Value = chunk[i].ItemCode;
                        cmd.Parameters.Add($"@l{i}", System.Data.SqlDbType.VarChar).Value = chunk[i].LocationId;
                    }
                    cmd.CommandTimeout = 1200;
                    await conn.OpenAsync().ConfigureAwait(false);
                    using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var row = ReadMatrixInventoryRow(oReader);
                            // The key is built from the values the database returned, not from the
                            // caller's pair, so lookups must use this same "ITEM_NO|LOC_ID" form.
                            var key = $"{row.ITEM_NO}|{row.LOC_ID}";
                            if (!result.TryGetValue(key, out var bucket))
                            {
                                bucket = new List<MatrixInventory>();
                                result[key] = bucket;
                            }
                            bucket.Add(row);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every column is read with ToString, so SQL NULL becomes an empty string, while a column
        /// that HasColumn does not report becomes null. QTY_AVAIL stays text for callers to parse.
        /// </summary>
        private static MatrixInventory ReadMatrixInventoryRow(SqlDataReader oReader) => new MatrixInventory
        {
            ITEM_NO = oReader.HasColumn("ITEM_NO") ? oReader["ITEM_NO"].ToString() : null,
            LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
            DIM_1_UPR = oReader.HasColumn("DIM_1_UPR") ? oReader["DIM_1_UPR"].ToString() : null,
            DIM_2_UPR = oReader.HasColumn("DIM_2_UPR") ? oReader["DIM_2_UPR"].ToString() : null,
            DIM_3_UPR = oReader.HasColumn("DIM_3_UPR") ? oReader["DIM_3_UPR"].ToString() : null,
            QTY_AVAIL = oReader.HasColumn("QTY_AVAIL") ? oReader["QTY_AVAIL"].ToString() : null
        };
    }
}
