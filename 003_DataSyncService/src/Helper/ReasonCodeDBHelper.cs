/*
 * Reads reason-code rows and deleted reason-code rows from SQL Server in pages, each method
 * opening its own connection from a shared ConfigurationHelper. Both follow the item readers'
 * shape: a caller WHERE clause wins over a resume filter, and with neither the table is paged from
 * the start. Rows are ordered by ROW_TS or DELETE_DT, skipped by rowCount and limited to
 * changeCount, then mapped into ReasonCode objects holding strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Threading.Tasks;
using DataSyncService.Model;

namespace DataSyncService.Helper
{
    public class ReasonCodeDBHelper
    {
        ConfigurationHelper _configHelper;
        public ReasonCodeDBHelper(ConfigurationHelper helper)
        {
            this._configHelper = helper;
        }

        //Get POS reason codes
        public async Task<List<ReasonCode>> GetReasonCodesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // One page of PS_REAS_COD in ROW_TS order, e.g. rowCount 0 and changeCount 50 gives
            // the first 50 rows; select * fetches columns the mapping never names, and HasColumn
            // guards the ones it does.
            var reasonCodes = new List<ReasonCode>();

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = null;
                var hasFilterParam = false;

                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // First-ever read
                    sqlCmd = $"select * from [dbo].[PS_REAS_COD] order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";

                    // Subsequent reads
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // Same hex resume filter as GetNCRProductsAsync: passing back the last
                        // ROW_TS string selects only rows with a greater ROW_TS.
                        sqlCmd = $"select * from [dbo].[PS_REAS_COD] Where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                        hasFilterParam = true;
                    }
                }
                else
                {
                    // Use the caller's filter exactly as provided
                    sqlCmd = $"select * from [dbo].[PS_REAS_COD] Where {whereClause} order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    if (hasFilterParam)
                    {
                        cmd.Parameters.Add("@filter", SqlDbType.VarChar).Value = filter;
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var rowsTimestamp = string.Empty;
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                // Dash-free hex of the row version; stays an empty string when the
                                // column is missing or NULL.
                                rowsTimestamp = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }

                            // A present but NULL column becomes an empty string through
                            // DBNull.ToString, while a missing column becomes null.
                            reasonCodes.Add(new ReasonCode
                            {
                                REAS_COD = oReader.HasColumn("REAS_COD") ? oReader["REAS_COD"].ToString() : null,
                                DESCR = oReader.HasColumn("DESCR") ? oReader["DESCR"].ToString() : null,
                                VAL_RET = oReader.HasColumn("VAL_RET") ? oReader["VAL_RET"].ToString() : null,
                                VAL_PRC_CHNG = oReader.HasColumn("VAL_PRC_CHNG") ? oReader["VAL_PRC_CHNG"].ToString() : null,
                                VAL_VOID_COMP_TKT = oReader.HasColumn("VAL_VOID_COMP_TKT") ? oReader["VAL_VOID_COMP_TKT"].ToString() : null,
                                VAL_TKT_TAX_OVRD = oReader.HasColumn("VAL_TKT_TAX_OVRD") ? oReader["VAL_TKT_TAX_OVRD"].ToString() : null,
                                VAL_SCRAP_INV = oReader.HasColumn("VAL_SCRAP_INV") ? oReader["VAL_SCRAP_INV"].ToString() : null,
                                ROW_TS = rowsTimestamp
                            });
                        }
                    }
                }
            }

            return reasonCodes;
        }

        //Get POS deleted reason codes
        public async Task<List<ReasonCode>> GetDeletedReasonCodesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Pages RS_DEL_PS_REAS_COD by DELETE_DT; each result carries only REAS_COD and the
            // deletion time.
            var reasonCodes = new List<ReasonCode>();

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sqlCmd = null;
                var hasFilterParam = false;

                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // First-ever read
                    sqlCmd = $"select * from [dbo].[RS_DEL_PS_REAS_COD] order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";

                    // Subsequent reads
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // The filter stays text here, bound as VarChar below, and SQL Server
                        // converts it for the comparison with DELETE_DT; a string it cannot
                        // convert makes the command fail, unlike GetDeletedProductsAsync, which
                        // parses in C# first.
                        sqlCmd = $"select * from [dbo].[RS_DEL_PS_REAS_COD] Where DELETE_DT > @filter order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                        hasFilterParam = true;
                    }
                }
                else
                {
                    // Use the caller's filter exactly as provided
                    sqlCmd = $"select * from [dbo].[RS_DEL_PS_REAS_COD] Where {whereClause} order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sqlCmd, conn))
                {
                    cmd.CommandTimeout = 1200;
                    if (hasFilterParam)
                    {
                        cmd.Parameters.Add("@filter", SqlDbType.VarChar).Value = filter;
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var lastMaintDate = string.Empty;
                            // DBNull.ToString is empty, so this test skips NULL dates before the
                            // cast; any non-null DELETE_DT must still be a DateTime for the cast
                            // to succeed.
                            if (oReader.HasColumn("DELETE_DT") && !string.IsNullOrWhiteSpace(oReader["DELETE_DT"].ToString()))
                            {
                                lastMaintDate = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }

                            // The deletion time is stored in LST_MAINT_DT, so callers reading
                            // deleted codes find it there.
                            reasonCodes.Add(new ReasonCode
                            {
                                REAS_COD = oReader.HasColumn("REAS_COD") ? oReader["REAS_COD"].ToString() : null,
                                LST_MAINT_DT = lastMaintDate
                            });
                        }
                    }
                }
            }

            return reasonCodes;
        }
    }
}
