/*
 * Reads customer rows from a SQL Server database into NCRCustomer objects: as pages ordered by a
 * change stamp, as pages of deletion records, singly by customer number, or as a batch keyed by
 * customer number. Each method opens its own connection from the shared ConfigurationHelper and
 * builds one SELECT. It maps columns through the HasColumn extension, so a column missing from the
 * result leaves its property null instead of throwing. The paging methods return each row's ROW_TS
 * or DELETE_DT as text in the same form their filter accepts. The last value of one page can
 * therefore be passed in to fetch the rows after it.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    /// <summary>
    /// Holds only the configuration reference; every call creates and disposes its own connection,
    /// so an instance keeps no open resources between calls.
    /// </summary>
    public class CustomerDBHelper
    {
        /// <summary>
        /// Supplies the connection string for every query and the database name used by the single
        /// and batch lookups.
        /// </summary>
        private ConfigurationHelper _configHelper;

        public CustomerDBHelper(ConfigurationHelper helper)
        {
            this._configHelper = helper;
        }

        /// <summary>
        /// Gets the NCR customers.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="changeCount">The change count.</param>
        /// <param name="rowCount">The row count.</param>
        /// <returns></returns>
        public async Task<List<NCRCustomer>> GetNCRCustomersAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Returns one page of AR_CUST ordered by ROW_TS, where rowCount is the number of rows
            // skipped and changeCount the page size. With rowCount 200 and changeCount 100 it
            // yields the 201st to 300th rows in stamp order; an empty list means the page lies
            // past the end.
            var customers = new List<NCRCustomer>();
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                string str = null;
                // A non-blank whereClause takes precedence: the filter is then ignored, no @filter
                // parameter is added, and the clause text is placed into the query as it stands.
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    str = string.Format("select * from [dbo].[AR_CUST] order by ROW_TS offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // Style 2 of CONVERT reads the filter as hex digits without a 0x prefix,
                        // the same form produced from ROW_TS below, so the stamp of the last row
                        // returned can be passed back as the next filter; the offset then counts
                        // from the first row after that stamp.
                        str = string.Format("select * from [dbo].[AR_CUST] Where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {0} rows fetch next {1} rows only", rowCount, changeCount);
                    }
                }
                else
                {
                    str = string.Format("select * from [dbo].[AR_CUST] Where {0} order by ROW_TS offset {1} rows fetch next {2} rows only", whereClause, rowCount, changeCount);
                }
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    // Same condition that chose the filtered query text, so the parameter is added
                    // exactly when the query names @filter.
                    if (string.IsNullOrWhiteSpace(whereClause) && !string.IsNullOrWhiteSpace(filter))
                        cmd.Parameters.AddWithValue("@filter", filter);
                    // Opening the connection and ExecuteReader run synchronously; only the row
                    // reads are awaited.
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            var rowTS = string.Empty;
                            // A NULL or missing stamp leaves ROW_TS as an empty string.
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                // BitConverter gives dash-separated uppercase hex pairs in byte
                                // order; removing the dashes turns the eight bytes 00 00 00 00 00
                                // 00 07 D1 into 00000000000007D1.
                                rowTS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }
                            // Each property is read only when its column exists; a column that
                            // exists but holds NULL comes back as an empty string, because DBNull
                            // converts to an empty string rather than null.
                            customers.Add(new NCRCustomer
                            {
                                SALUTATION = oReader.HasColumn("SALUTATION") ? (oReader["SALUTATION"].ToString()) : (null),
                                CUST_NO = oReader.HasColumn("CUST_NO") ? (oReader["CUST_NO"].ToString()) : (null),
                                NAM = oReader.HasColumn("NAM") ? (oReader["NAM"].ToString()) : (null),
                                FST_NAM = oReader.HasColumn("FST_NAM") ? (oReader["FST_NAM"].ToString()) : (null),
                                LST_NAM = oReader.HasColumn("LST_NAM") ? (oReader["LST_NAM"].ToString()) : (null),
                                ADRS_1 = oReader.HasColumn("ADRS_1") ? (oReader["ADRS_1"].ToString()) : (null),
                                ADRS_2 = oReader.HasColumn("ADRS_2") ? (oReader["ADRS_2"].ToString()) : (null),
                                STATE = oReader.HasColumn("STATE") ? (oReader["STATE"].ToString()) : (null),
                                CITY = oReader.HasColumn("CITY") ? (oReader["CITY"].ToString()) : (null),
                                ZIP_COD = oReader.HasColumn("ZIP_COD") ? (oReader["ZIP_COD"].ToString()) : (null),
                                PHONE_1 = oReader.HasColumn("PHONE_1") ? (oReader["PHONE_1"].ToString()) : (null),
                                PHONE_2 = oReader.HasColumn("PHONE_2") ? (oReader["PHONE_2"].ToString()) : (null),
                                STR_ID = oReader.HasColumn("STR_ID") ? (oReader["STR_ID"].ToString()) : (null),
                                CNTRY = oReader.HasColumn("CNTRY") ? (oReader["CNTRY"].ToString()) : (null),
                                LOY_CARD_NO = oReader.HasColumn("LOY_CARD_NO") ? (oReader["LOY_CARD_NO"].ToString()) : (null),
                                EMAIL_ADRS_1 = oReader.HasColumn("EMAIL_ADRS_1") ? (oReader["EMAIL_ADRS_1"].ToString()) : (null),
                                EMAIL_ADRS_2 = oReader.HasColumn("EMAIL_ADRS_2") ? (oReader["EMAIL_ADRS_2"].ToString()) : (null),
                                ROW_TS = rowTS,
                                MBL_PHONE_1 = oReader.HasColumn("MBL_PHONE_1") ? (oReader["MBL_PHONE_1"].ToString()) : (null),
                                MBL_PHONE_2 = oReader.HasColumn("MBL_PHONE_2") ? (oReader["MBL_PHONE_2"].ToString()) : (null),
                                FAX_1 = oReader.HasColumn("FAX_1") ? (oReader["FAX_1"].ToString()) : (null),
                                FAX_2 = oReader.HasColumn("FAX_2") ? (oReader["FAX_2"].ToString()) : (null),
                                CUST_NAM_TYP = oReader.HasColumn("CUST_NAM_TYP") ? (oReader["CUST_NAM_TYP"].ToString()) : (null),
                                COMMNT = oReader.HasColumn("COMMNT") ? (oReader["COMMNT"].ToString()) : (null),
                                IS_ECOMM_CUST = oReader.HasColumn("IS_ECOMM_CUST") ? (oReader["IS_ECOMM_CUST"].ToString()) : (null)
                            }); ;
                        }
                    }
                }
            }
            // The list holds every row read, in ROW_TS order, and is returned after the reader and
            // connection are disposed.
            return customers;
        }

        /// <summary>
        /// Gets the NCR deleted customers.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="changeCount">The change count.</param>
        /// <param name="rowCount">The row count.</param>
        /// <returns></returns>
        public async Task<List<NCRCustomer>> GetNCRDeletedCustomersAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            // Returns deletion records from RS_DEL_AR_CUST carrying only CUST_NO and the deletion
            // time, the latter in RS_UTC_DT; rowCount and changeCount act as skip count and page
            // size, as in the active-customer read.
            var customers = new List<NCRCustomer>();
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                string str = null;
                // With ties, a page can exceed changeCount: for rowCount 0 and changeCount 100, if
                // the 100th to 103rd rows share one DELETE_DT, 103 rows come back, and a following
                // filter of DELETE_DT greater than that time does not pass over rows that share
                // it.
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // Deleted customers are paged by DELETE_DT in the same way active customers
                    // are paged by ROW_TS, except that a page also takes every further row that
                    // shares the DELETE_DT of its last row.
                    str = string.Format("select top ({1}) with ties * from (select * from [dbo].[RS_DEL_AR_CUST] order by DELETE_DT offset {0} rows) t order by DELETE_DT", rowCount, changeCount);
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // The filter is text that SQL Server converts when comparing it with
                        // DELETE_DT; the yyyy-MM-dd HH:mm:ss.fff form written below can be passed
                        // back as this filter.
                        str = string.Format("select top ({1}) with ties * from (select * from [dbo].[RS_DEL_AR_CUST] Where DELETE_DT > @filter order by DELETE_DT offset {0} rows) t order by DELETE_DT", rowCount, changeCount);
                    }
                }
                else
                {
                    // This branch pages with a plain fetch next, so it returns at most changeCount
                    // rows with no ties added.
                    str = string.Format("select * from [dbo].[RS_DEL_AR_CUST] Where {0} order by DELETE_DT offset {1} rows fetch next {2} rows only", whereClause, rowCount, changeCount);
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
                            var deleteDate = string.Empty;
                            // A NULL DELETE_DT converts to an empty string and fails this test,
                            // leaving RS_UTC_DT empty; a non-NULL value must hold a date and time
                            // for the cast below to succeed.
                            if (oReader.HasColumn("DELETE_DT") && !string.IsNullOrWhiteSpace(oReader["DELETE_DT"].ToString()))
                            {
                                // Uses a fixed year-month-day, 24-hour, millisecond pattern for
                                // the returned text.
                                deleteDate = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }
                            customers.Add(new NCRCustomer
                            {
                                CUST_NO = oReader.HasColumn("CUST_NO") ? (oReader["CUST_NO"].ToString()) : (null),
                                RS_UTC_DT = deleteDate
                            }); ;
                        }
                    }
                }
            }
            // Rows appear in DELETE_DT order.
            return customers;
        }

        public async Task<NCRCustomer> GetNCRCustomerAsync(string code)
        {
            // Looks up one customer by CUST_NO and returns the first matching row, or null when
            // none matches.
            NCRCustomer customer = null;
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                // Unlike the paged reads, this qualifies the table with the configured database
                // name instead of relying on the connection's default database.
                string str = "select * from [" + this._configHelper.DATABASENAME + "].[dbo].[AR_CUST] WHERE CUST_NO = @CUST_NO";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    cmd.Parameters.AddWithValue("@CUST_NO", code);
                    conn.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (await oReader.ReadAsync().ConfigureAwait(false))
                        {
                            // Fills fewer fields than the paged read: NAM, ROW_TS and CUST_NAM_TYP
                            // keep their defaults.
                            customer = new NCRCustomer
                            {
                                SALUTATION = oReader.HasColumn("SALUTATION") ? (oReader["SALUTATION"].ToString()) : (null),
                                CUST_NO = oReader.HasColumn("CUST_NO") ? (oReader["CUST_NO"].ToString()) : (null),
                                FST_NAM = oReader.HasColumn("FST_NAM") ? (oReader["FST_NAM"].ToString()) : (null),
                                LST_NAM = oReader.HasColumn("LST_NAM") ? (oReader["LST_NAM"].ToString()) : (null),
                                ADRS_1 = oReader.HasColumn("ADRS_1") ? (oReader["ADRS_1"].ToString()) : (null),
                                ADRS_2 = oReader.HasColumn("ADRS_2") ? (oReader["ADRS_2"].ToString()) : (null),
                                STATE = oReader.HasColumn("STATE") ? (oReader["STATE"].ToString()) : (null),
                                CITY = oReader.HasColumn("CITY") ? (oReader["CITY"].ToString()) : (null),
                                ZIP_COD = oReader.HasColumn("ZIP_COD") ? (oReader["ZIP_COD"].ToString()) : (null),
                                PHONE_1 = oReader.HasColumn("PHONE_1") ? (oReader["PHONE_1"].ToString()) : (null),
                                PHONE_2 = oReader.HasColumn("PHONE_2") ? (oReader["PHONE_2"].ToString()) : (null),
                                STR_ID = oReader.HasColumn("STR_ID") ? (oReader["STR_ID"].ToString()) : (null),
                                CNTRY = oReader.HasColumn("CNTRY") ? (oReader["CNTRY"].ToString()) : (null),
                                LOY_CARD_NO = oReader.HasColumn("LOY_CARD_NO") ? (oReader["LOY_CARD_NO"].ToString()) : (null),
                                EMAIL_ADRS_1 = oReader.HasColumn("EMAIL_ADRS_1") ? (oReader["EMAIL_ADRS_1"].ToString()) : (null),
                                EMAIL_ADRS_2 = oReader.HasColumn("EMAIL_ADRS_2") ? (oReader["EMAIL_ADRS_2"].ToString()) : (null),
                                MBL_PHONE_1 = oReader.HasColumn("MBL_PHONE_1") ? (oReader["MBL_PHONE_1"].ToString()) : (null),
                                MBL_PHONE_2 = oReader.HasColumn("MBL_PHONE_2") ? (oReader["MBL_PHONE_2"].ToString()) : (null),
                                FAX_1 = oReader.HasColumn("FAX_1") ? (oReader["FAX_1"].ToString()) : (null),
                                FAX_2 = oReader.HasColumn("FAX_2") ? (oReader["FAX_2"].ToString()) : (null),
                                COMMNT = oReader.HasColumn("COMMNT") ? (oReader["COMMNT"].ToString()) : (null),
                                IS_ECOMM_CUST = oReader.HasColumn("IS_ECOMM_CUST") ? (oReader["IS_ECOMM_CUST"].ToString()) : (null)
                            };
                            // Only the first row is kept; if several rows share the customer
                            // number, the rest are not read.
                            break;
                        }
                    }
                }
            }
            return customer;
        }

        /// <summary>
        /// Batch fetch NCR customers by CUST_NO list (one round-trip).
        /// </summary>
        public async Task<Dictionary<string, NCRCustomer>> GetNCRCustomersBatchAsync(List<string> custNos)
        {
            // Keys compare ordinally and case-insensitively, so a row for ab12 is found under
            // AB12; a null or empty list returns this empty dictionary without connecting.
            var result = new Dictionary<string, NCRCustomer>(StringComparer.OrdinalIgnoreCase);
            if (custNos == null || !custNos.Any())
                return result;
            // Builds one placeholder per list entry, so three numbers give @c0,@c1,@c2, and the
            // parameter loop below must use the same names in the same order. SQL Server allows at
            // most 2,100 parameters per command, which bounds the list length.
            var paramNames = string.Join(",", custNos.Select((_, i) => "@c" + i));
            using (SqlConnection conn = new SqlConnection(this._configHelper.DATABASE_CONNECTION_STR))
            {
                string str = "select * from [" + this._configHelper.DATABASENAME + "].[dbo].[AR_CUST] WHERE CUST_NO IN (" + paramNames + ")";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200;
                    for (int i = 0; i < custNos.Count; i++)
                        cmd.Parameters.AddWithValue("@c" + i, custNos[i]);
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (await reader.ReadAsync().ConfigureAwait(false))
                        {
                            // Rows whose CUST_NO column is missing or NULL are skipped, since NULL
                            // converts to an empty string.
                            var custNo = reader.HasColumn("CUST_NO") ? reader["CUST_NO"].ToString() : null;
                            if (string.IsNullOrEmpty(custNo)) continue;
                            // Indexer assignment means a later row with the same number, in any
                            // letter case, replaces the earlier one instead of throwing; requested
                            // numbers with no row are simply absent from the result.
                            result[custNo] = new NCRCustomer
                            {
                                SALUTATION = reader.HasColumn("SALUTATION") ? reader["SALUTATION"].ToString() : null,
                                CUST_NO = custNo,
                                NAM = reader.HasColumn("NAM") ? reader["NAM"].ToString() : null,
                                FST_NAM = reader.HasColumn("FST_NAM") ? reader["FST_NAM"].ToString() : null,
                                LST_NAM = reader.HasColumn("LST_NAM") ? reader["LST_NAM"].ToString() : null,
                                ADRS_1 = reader.HasColumn("ADRS_1") ? reader["ADRS_1"].ToString() : null,
                                ADRS_2 = reader.HasColumn("ADRS_2") ? reader["ADRS_2"].ToString() : null,
                                STATE = reader.HasColumn("STATE") ? reader["STATE"].ToString() : null,
                                CITY = reader.HasColumn("CITY") ? reader["CITY"].ToString() : null,
                                ZIP_COD = reader.HasColumn("ZIP_COD") ? reader["ZIP_COD"].ToString() : null,
                                PHONE_1 = reader.HasColumn("PHONE_1") ? reader["PHONE_1"].ToString() : null,
                                PHONE_2 = reader.HasColumn("PHONE_2") ? reader["PHONE_2"].ToString() : null,
                                STR_ID = reader.HasColumn("STR_ID") ? reader["STR_ID"].ToString() : null,
                                CNTRY = reader.HasColumn("CNTRY") ? reader["CNTRY"].ToString() : null,
                                LOY_CARD_NO = reader.HasColumn("LOY_CARD_NO") ? reader["LOY_CARD_NO"].ToString() : null,
                                EMAIL_ADRS_1 = reader.HasColumn("EMAIL_ADRS_1") ? reader["EMAIL_ADRS_1"].ToString() : null,
                                EMAIL_ADRS_2 = reader.HasColumn("EMAIL_ADRS_2") ? reader["EMAIL_ADRS_2"].ToString() : null,
                                MBL_PHONE_1 = reader.HasColumn("MBL_PHONE_1") ? reader["MBL_PHONE_1"].ToString() : null,
                                MBL_PHONE_2 = reader.HasColumn("MBL_PHONE_2") ? reader["MBL_PHONE_2"].ToString() : null,
                                FAX_1 = reader.HasColumn("FAX_1") ? reader["FAX_1"].ToString() : null,
                                FAX_2 = reader.HasColumn("FAX_2") ? reader["FAX_2"].ToString() : null,
                                COMMNT = reader.HasColumn("COMMNT") ? reader["COMMNT"].ToString() : null,
                                IS_ECOMM_CUST = reader.HasColumn("IS_ECOMM_CUST") ? reader["IS_ECOMM_CUST"].ToString() : null
                            };
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Lets every mapper in this namespace tolerate result sets that lack a column.
    /// </summary>
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Checks for the existence of a column in a data record.
        /// </summary>
        /// <param name="dr">The data record.</param>
        /// <param name="columnName">The column name.</param>
        /// <returns></returns>
        public static bool HasColumn(this IDataRecord dr, string columnName)
        {
            // Scans the column names on every call and compares case-insensitively, so HasColumn
            // with cust_no matches a column named CUST_NO. Any exception while reading names, such
            // as from a closed reader, is swallowed and reported as false.
            try
            {
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }
            }
            catch
            {
            }

            // Reached when no column name matches or when an exception was swallowed.
            return false;
        }
    }
}
