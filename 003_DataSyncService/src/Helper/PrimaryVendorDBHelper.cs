/*
 * Pages through vendor records in PO_VEND and vendor deletions in RS_DEL_PO_VEND and turns the
 * rows into PrimaryVendor objects. Each call opens its own connection from ConfigurationHelper and
 * returns one page: rows are ordered by a change marker (ROW_TS for vendors, DELETE_DT for
 * deletions), rowCount rows are skipped and at most changeCount are returned. A caller resumes
 * either by passing the last marker it saw as filter or by supplying its own predicate as
 * whereClause, which takes precedence over filter. The ROW_TS written into each vendor uses the
 * hex form the filter branch parses, so the last row of one page can seed the next call.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class PrimaryVendorDBHelper
    {
        private ConfigurationHelper _configHelper;
        public PrimaryVendorDBHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }

        /// <summary>
        /// Primary Vendor-table :: used to Get Primary Vendors
        /// </summary>
        public async Task<List<PrimaryVendor>> GetPrimaryVendorsAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Paging example: rowCount 200 and changeCount 100 return the 201st to 300th
            // qualifying rows in ROW_TS order. Both integers are interpolated into the SQL text
            // rather than bound as parameters.
            var primaryVendors = new List<PrimaryVendor>();
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sSQL;
                bool useFilter = false;
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // With no whereClause and no filter, the query reads the whole table in ROW_TS
                    // order, the starting point before any marker exists.
                    sSQL = $"select * from [dbo].[PO_VEND] order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // CONVERT style 2 reads @filter as a hex string without a 0x prefix, e.g.
                        // "00000000000007D1", and keeps only rows whose rowversion is greater.
                        sSQL = $"select * from [dbo].[PO_VEND] Where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                        useFilter = true;
                    }
                }
                else
                {
                    // Caller supplies a complete ROW_TS predicate.
                    sSQL = $"select * from [dbo].[PO_VEND] Where {whereClause} order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                }
                using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                {
                    // The parameter is added only when the SQL text references @filter; when
                    // whereClause is given, filter is ignored entirely.
                    if (useFilter)
                    {
                        cmd.Parameters.Add("@filter", System.Data.SqlDbType.VarChar).Value = filter;
                    }
                    cmd.CommandTimeout = 1200;
                    // The connection opens and the reader executes synchronously; only the row
                    // reads are awaited.
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            string rowTs = string.Empty;
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                // BitConverter.ToString gives "00-00-00-00-00-00-07-D1", and
                                // removing the dashes yields "00000000000007D1", the form the
                                // filter branch converts back. A NULL or absent ROW_TS leaves an
                                // empty string.
                                rowTs = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }
                            // Text columns use ToString, so SQL NULL becomes an empty string, and
                            // a column that HasColumn does not report becomes null.
                            primaryVendors.Add(new PrimaryVendor
                            {
                                VEND_NO = oReader.HasColumn("VEND_NO") ? oReader["VEND_NO"].ToString() : null,
                                NAM = oReader.HasColumn("NAM") ? oReader["NAM"].ToString() : null,
                                FST_NAM = oReader.HasColumn("FST_NAM") ? oReader["FST_NAM"].ToString() : null,
                                LST_NAM = oReader.HasColumn("LST_NAM") ? oReader["LST_NAM"].ToString() : null,
                                SALUTATION = oReader.HasColumn("SALUTATION") ? oReader["SALUTATION"].ToString() : null,
                                ADRS_1 = oReader.HasColumn("ADRS_1") ? oReader["ADRS_1"].ToString() : null,
                                ADRS_2 = oReader.HasColumn("ADRS_2") ? oReader["ADRS_2"].ToString() : null,
                                CITY = oReader.HasColumn("CITY") ? oReader["CITY"].ToString() : null,
                                STATE = oReader.HasColumn("STATE") ? oReader["STATE"].ToString() : null,
                                ZIP_COD = oReader.HasColumn("ZIP_COD") ? oReader["ZIP_COD"].ToString() : null,
                                CNTRY = oReader.HasColumn("CNTRY") ? oReader["CNTRY"].ToString() : null,
                                PHONE_1 = oReader.HasColumn("PHONE_1") ? oReader["PHONE_1"].ToString() : null,
                                PHONE_2 = oReader.HasColumn("PHONE_2") ? oReader["PHONE_2"].ToString() : null,
                                FAX_1 = oReader.HasColumn("FAX_1") ? oReader["FAX_1"].ToString() : null,
                                FAX_2 = oReader.HasColumn("FAX_2") ? oReader["FAX_2"].ToString() : null,
                                CONTCT_1 = oReader.HasColumn("CONTCT_1") ? oReader["CONTCT_1"].ToString() : null,
                                CONTCT_2 = oReader.HasColumn("CONTCT_2") ? oReader["CONTCT_2"].ToString() : null,
                                EMAIL_ADRS_1 = oReader.HasColumn("EMAIL_ADRS_1") ? oReader["EMAIL_ADRS_1"].ToString() : null,
                                EMAIL_ADRS_2 = oReader.HasColumn("EMAIL_ADRS_2") ? oReader["EMAIL_ADRS_2"].ToString() : null,
                                ROW_TS = rowTs,
                                CATEG_COD = oReader.HasColumn("CATEG_COD") ? oReader["CATEG_COD"].ToString() : null,
                                VEND_ACCT_NO = oReader.HasColumn("VEND_ACCT_NO") ? oReader["VEND_ACCT_NO"].ToString() : null,
                                TERMS_COD = oReader.HasColumn("TERMS_COD") ? oReader["TERMS_COD"].ToString() : null,
                            });
                        }
                    }
                }
            }
            return primaryVendors;
        }
        /// <summary>
        /// Deleted Primary Vendor-table :: used to Get Deleted Primary Vendors
        /// </summary>
        public async Task<List<PrimaryVendor>> GetDeletedPrimaryVendorsAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            var primaryVendors = new List<PrimaryVendor>();
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sSQL;
                bool useFilter = false;
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // Deletions page by DELETE_DT instead of ROW_TS, so rowCount and changeCount
                    // here count deletion rows.
                    sSQL = $"select * from [dbo].[RS_DEL_PO_VEND] order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // @filter is bound as VarChar and compared with DELETE_DT, so SQL Server
                        // converts the text to the column's type. Passing back the yyyy-MM-dd
                        // HH:mm:ss.fff string produced below keeps paging consistent.
                        sSQL = $"select * from [dbo].[RS_DEL_PO_VEND] Where DELETE_DT > @filter order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                        useFilter = true;
                    }
                }
                else
                {
                    // Caller supplies a complete DELETE_DT predicate.
                    sSQL = $"select * from [dbo].[RS_DEL_PO_VEND] Where {whereClause} order by DELETE_DT offset {rowCount} rows fetch next {changeCount} rows only";
                }
                using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                {
                    if (useFilter)
                    {
                        cmd.Parameters.Add("@filter", System.Data.SqlDbType.VarChar).Value = filter;
                    }
                    cmd.CommandTimeout = 1200;
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            string deleteDate = string.Empty;
                            // A NULL DELETE_DT becomes an empty string through ToString, so this
                            // check skips it and deleteDate stays empty. A non-null value is cast
                            // to DateTime, which requires the column to hold a date/time type.
                            if (oReader.HasColumn("DELETE_DT") && !string.IsNullOrWhiteSpace(oReader["DELETE_DT"].ToString()))
                            {
                                // Keeping milliseconds lets the string go back in as filter
                                // without coarsening the DELETE_DT comparison to whole seconds.
                                deleteDate = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }
                            // Only VEND_NO and the deletion time are filled. The time goes into
                            // LST_MAINT_DT, so consumers read the deletion timestamp from that
                            // field, and every other property keeps its default.
                            primaryVendors.Add(new PrimaryVendor
                            {
                                VEND_NO = oReader.HasColumn("VEND_NO") ? oReader["VEND_NO"].ToString() : null,
                                LST_MAINT_DT = deleteDate
                            });
                        }
                    }
                }
            }
            // Returns an empty list when no deletion rows qualify.
            return primaryVendors;
        }
    }
}
