/*
 * Reads category codes from IM_CATEG_COD, and their deletion records from RS_DEL_IM_CATEG_COD, in
 * pages, using the same paging and filter scheme as the customer reads. Each call opens its own
 * connection from the configuration helper, skips rowCount rows and returns at most changeCount.
 * Columns are mapped through the HasColumn extension, so a missing column gives a null property.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class DepartmentDBHelper
    {
        /// <summary>
        /// Supplies the connection string; the queries use unqualified dbo table names, so they run
        /// against the connection's default database.
        /// </summary>
        private ConfigurationHelper _configHelper;
        public DepartmentDBHelper(ConfigurationHelper helper)
        {
            this._configHelper = helper;
        }

        /// <summary>
        /// Gets the categories asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="changeCount">The change count.</param>
        /// <param name="rowCount">The row count.</param>
        /// <returns></returns>
        public async Task<List<IM_CATEG_COD>> GetCategoriesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Returns a page of categories ordered by ROW_TS, skipping rowCount rows and taking up
            // to changeCount; with rowCount 0 and changeCount 50 it returns the first 50. Each
            // item's ROW_TS is the hex text that the filter branch accepts back.
            var categories = new List<IM_CATEG_COD>();
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                var str = string.Empty;
                // A non-blank whereClause replaces both the unfiltered and the filtered query, and
                // its text is placed into the SQL as it stands.
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    str = string.Format("select * from [dbo].[IM_CATEG_COD] order by ROW_TS offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // CONVERT style 2 parses hex digits without a 0x prefix, matching the
                        // string built from ROW_TS below.
                        str = string.Format("select * from [dbo].[IM_CATEG_COD] Where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    }
                }
                else
                {
                    str = string.Format("select * from [dbo].[IM_CATEG_COD] Where {0} order by ROW_TS offset {1} rows fetch next {2} rows only", whereClause, rowCount, changeCount);
                }

                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    // Adds the parameter exactly when the chosen query names @filter; when a
                    // whereClause is given, the filter is dropped.
                    if (string.IsNullOrWhiteSpace(whereClause) && !string.IsNullOrWhiteSpace(filter))
                        cmd.Parameters.AddWithValue("@filter", filter);
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var rowTS = string.Empty;
                            // A NULL or missing stamp leaves ROW_TS as an empty string, while NULL
                            // codes or descriptions come back as empty strings.
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                // The eight stamp bytes become sixteen hex digits once the dashes
                                // are removed.
                                rowTS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }
                            categories.Add(new IM_CATEG_COD
                            {
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? (oReader["CATEG_COD"].ToString()) : (null),
                                DESCR = oReader.HasColumn("DESCR") ? (oReader["DESCR"].ToString()) : (null),
                                ROW_TS = rowTS
                            }); ;
                        }
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Gets the deleted categories asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="changeCount">The change count.</param>
        /// <param name="rowCount">The row count.</param>
        /// <returns></returns>
        public async Task<List<IM_CATEG_COD>> GetDeletedCategoriesAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Returns deletion records holding CATEG_COD and the deletion time, the latter placed
            // in LST_MAINT_DT, in DELETE_DT order.
            var categories = new List<IM_CATEG_COD>();
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                string str = string.Empty;
                if(string.IsNullOrWhiteSpace(whereClause))
                {
                    // Unlike the deleted-customer read, these queries use a plain fetch next with
                    // no ties, so a page holds at most changeCount rows.
                    str = string.Format("select * from [dbo].[RS_DEL_IM_CATEG_COD] order by DELETE_DT offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // The filter is text that SQL Server converts when comparing it with
                        // DELETE_DT; the string format produced below can be passed back.
                        str = string.Format("select * from [dbo].[RS_DEL_IM_CATEG_COD] Where DELETE_DT > @filter order by DELETE_DT offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    }
                }
                else
                {
                    str = string.Format("select * from [dbo].[RS_DEL_IM_CATEG_COD] Where {0} order by DELETE_DT offset {1} rows fetch next {2} rows only", whereClause, rowCount, changeCount);
                }
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    if (string.IsNullOrWhiteSpace(whereClause) && !string.IsNullOrWhiteSpace(filter))
                        cmd.Parameters.AddWithValue("@filter", filter);
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var lastMainDate = string.Empty;
                            // A NULL DELETE_DT converts to an empty string and leaves LST_MAINT_DT
                            // empty; a non-NULL value must hold a date and time for the cast to
                            // succeed.
                            if (oReader.HasColumn("DELETE_DT") && !string.IsNullOrWhiteSpace(oReader["DELETE_DT"].ToString()))
                            {
                                lastMainDate = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }
                            categories.Add(new IM_CATEG_COD
                            {
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? (oReader["CATEG_COD"].ToString()) : (null),
                                LST_MAINT_DT = lastMainDate
                            }); ;
                        }
                    }
                }
            }
            return categories;
        }
    }
}
