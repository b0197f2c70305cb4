/*
 * Reads subcategory rows from IM_SUBCAT_COD and deleted-subcategory rows from
 * RS_DEL_IM_SUBCAT_COD, one page at a time, using the connection string from the injected
 * configuration helper. Live rows are paged in ROW_TS order and keep that value as a hex string;
 * deleted rows are paged by DELETE_DT and keep the deletion time as a formatted string in
 * LST_MAINT_DT. In both methods a non-blank whereClause replaces the filter, and each call opens
 * and disposes its own connection.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class CategoryDBHelper
    {
        private ConfigurationHelper _configHelper;

        public CategoryDBHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }

        /// <summary>
        /// Skips rowCount rows and returns at most changeCount more, ordered by ROW_TS; rowCount 0
        /// with changeCount 50 gives the first 50 rows.
        /// </summary>
        public async Task<List<IM_SUBCAT_COD>> GetSubCategoriesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            var subCategories = new List<IM_SUBCAT_COD>();
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sql;
                bool useFilter = false;
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    sql = $"select * from [dbo].[IM_SUBCAT_COD] order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // Style 2 parses @filter as hex digits without a 0x prefix, the same form
                        // as the rowTS strings built below, so a returned ROW_TS can serve as the
                        // next filter.
                        sql = $"select * from [dbo].[IM_SUBCAT_COD] where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                        useFilter = true;
                    }
                }
                else
                {
                    sql = $"select * from [dbo].[IM_SUBCAT_COD] Where {whereClause} order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandTimeout = 1200;
                    if (useFilter)
                    {
                        cmd.Parameters.AddWithValue("@filter", filter);
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            string rowTS = string.Empty;
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                rowTS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }

                            subCategories.Add(new IM_SUBCAT_COD
                            {
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? oReader["CATEG_COD"].ToString() : null,
                                SUBCAT_COD = oReader.HasColumn("SUBCAT_COD") ? oReader["SUBCAT_COD"].ToString() : null,
                                DESCR = oReader.HasColumn("DESCR") ? oReader["DESCR"].ToString() : null,
                                ROW_TS = rowTS
                            });
                        }
                    }
                }
            }
            return subCategories;
        }

        /// <summary>
        /// Returns deleted subcategories as IM_SUBCAT_COD objects, with only CATEG_COD, SUBCAT_COD
        /// and LST_MAINT_DT filled in; the paging and the whereClause precedence work the same way
        /// as in GetSubCategoriesAsync, but rows are ordered by DELETE_DT.
        /// </summary>
        public async Task<List<IM_SUBCAT_COD>> GetDeletedSubCategoriesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            var subCategories = new List<IM_SUBCAT_COD>();
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sql;
                bool useFilter = false;
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    sql = $"select * from [dbo].[RS_DEL_IM_SUBCAT_COD] order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // @filter is sent as a string and compared with DELETE_DT, so SQL Server
                        // has to convert it to a date and time; a string in the LST_MAINT_DT
                        // format produced below fits this comparison.
                        sql = $"select * from [dbo].[RS_DEL_IM_SUBCAT_COD] Where DELETE_DT > @filter order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                        useFilter = true;
                    }
                }
                else
                {
                    sql = $"select * from [dbo].[RS_DEL_IM_SUBCAT_COD] Where {whereClause} order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandTimeout = 1200;
                    if (useFilter)
                    {
                        cmd.Parameters.AddWithValue("@filter", filter);
                    }
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            string lstMaintDt = string.Empty;
                            // A NULL DELETE_DT reads as DBNull, whose ToString() is empty, so this
                            // check stops the DateTime cast from being attempted on it.
                            if (oReader.HasColumn("DELETE_DT") && !string.IsNullOrWhiteSpace(oReader["DELETE_DT"].ToString()))
                            {
                                // Millisecond precision keeps the full time part of the value, so
                                // a stored time is not rounded down to the second when it is
                                // passed back as the filter.
                                lstMaintDt = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }

                            subCategories.Add(new IM_SUBCAT_COD
                            {
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? oReader["CATEG_COD"].ToString() : null,
                                SUBCAT_COD = oReader.HasColumn("SUBCAT_COD") ? oReader["SUBCAT_COD"].ToString() : null,
                                LST_MAINT_DT = lstMaintDt
                            });
                        }
                    }
                }
            }
            return subCategories;
        }
    }
}
