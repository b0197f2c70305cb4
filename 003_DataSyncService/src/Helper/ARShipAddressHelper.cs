/*
 * Reads, checks and writes rows of the AR_SHIP_ADRS table in SQL Server, using a connection string
 * and database name taken from the injected configuration helper. The read method pages through
 * rows in ROW_TS order and turns each row's ROW_TS bytes into a hex string; a later call can pass
 * that string back as the filter to fetch only newer rows. The existence check, insert and update
 * all key on SHIP_ADRS_ID, so the check can be used to choose between inserting and updating a
 * given address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.SqlClient;
using DataSyncService.Model;
using lorlaVel.Connectors.Grid.Customers;

namespace DataSyncService.Helper
{
    /// <summary>
    /// The configuration helper is the only state kept; each method opens and disposes its own
    /// SqlConnection, so no connection or transaction carries over between calls.
    /// </summary>
    public class ARShipAddressHelper
    {
        private ConfigurationHelper _configHelper;

        public ARShipAddressHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }

        /// <summary>
        /// Returns one page of rows: rowCount rows are skipped and at most changeCount are
        /// returned, in ROW_TS order. For example, rowCount 200 and changeCount 100 give rows 201
        /// to 300 of the ordered set. An empty result means the page lies past the last matching
        /// row.
        /// </summary>
        public async Task<List<ARShipAddress>> GetShippingAddressAsync(string filter, int changeCount, int rowCount, string whereClause = null)
        {
            var addresses = new List<ARShipAddress>();
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                string sql = null;
                bool useFilter = false;
                // A non-blank whereClause takes precedence, and filter is then ignored even if it
                // is set; whereClause is placed into the SQL text as it is, while filter is always
                // sent as a parameter.
                if (string.IsNullOrWhiteSpace(whereClause))
                {
                    // This query names only [dbo], so it runs against the default database of the
                    // connection string rather than the DATABASENAME used by the other three
                    // methods.
                    sql = $"select * from [dbo].[AR_SHIP_ADRS] order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        // CONVERT with style 2 reads @filter as hex digits with no 0x prefix,
                        // which is the shape of the rowTS strings built below, so the last ROW_TS
                        // of one page can serve as the filter for the next call.
                        sql = $"select * from [dbo].[AR_SHIP_ADRS] where ROW_TS > CONVERT(VARBINARY(8), @filter, 2) order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                        useFilter = true;
                    }
                }
                else
                {
                    sql = $"select * from [dbo].[AR_SHIP_ADRS] where {whereClause} order by ROW_TS offset {rowCount} rows fetch next {changeCount} rows only";
                }

                using (var cmd = new SqlCommand(sql, conn))
                {
                    // CommandTimeout is in seconds, so each command in this class may run for up
                    // to 20 minutes before it fails.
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
                            // BitConverter gives dash-separated hex pairs and the Replace call
                            // drops the dashes; bytes 00 00 00 00 00 01 2A 3F become
                            // "0000000000012A3F". A missing or NULL ROW_TS leaves an empty string.
                            if (oReader.HasColumn("ROW_TS") && oReader["ROW_TS"] != DBNull.Value)
                            {
                                rowTS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty);
                            }

                            // A column absent from the result set maps to null, while a present
                            // column holding NULL maps to an empty string, because
                            // DBNull.Value.ToString() returns "".
                            addresses.Add(new ARShipAddress
                            {
                                NAM = oReader.HasColumn("NAM") ? oReader["NAM"].ToString() : null,
                                CUST_NO = oReader.HasColumn("CUST_NO") ? oReader["CUST_NO"].ToString() : null,
                                SHIP_ADRS_ID = oReader.HasColumn("SHIP_ADRS_ID") ? oReader["SHIP_ADRS_ID"].ToString() : null,
                                FST_NAM = oReader.HasColumn("FST_NAM") ? oReader["FST_NAM"].ToString() : null,
                                LST_NAM = oReader.HasColumn("LST_NAM") ? oReader["LST_NAM"].ToString() : null,
                                SALUTATION = oReader.HasColumn("SALUTATION") ? oReader["SALUTATION"].ToString() : null,
                                ADRS_1 = oReader.HasColumn("ADRS_1") ? oReader["ADRS_1"].ToString() : null,
                                ADRS_2 = oReader.HasColumn("ADRS_2") ? oReader["ADRS_2"].ToString() : null,
                                ADRS_3 = oReader.HasColumn("ADRS_3") ? oReader["ADRS_3"].ToString() : null,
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
                                SHIP_ZONE_COD = oReader.HasColumn("SHIP_ZONE_COD") ? oReader["SHIP_ZONE_COD"].ToString() : null,
                                SHIP_VIA_COD = oReader.HasColumn("SHIP_VIA_COD") ? oReader["SHIP_VIA_COD"].ToString() : null,
                                TAX_COD = oReader.HasColumn("TAX_COD") ? oReader["TAX_COD"].ToString() : null,
                                COMMNT = oReader.HasColumn("COMMNT") ? oReader["COMMNT"].ToString() : null,
                                SHIP_NAM_TYP = oReader.HasColumn("SHIP_NAM_TYP") ? oReader["SHIP_NAM_TYP"].ToString() : null,
                                SHIP_FST_LST_NAM = oReader.HasColumn("SHIP_FST_LST_NAM") ? oReader["SHIP_FST_LST_NAM"].ToString() : null,
                                ROW_TS = rowTS
                            });
                        }
                    }
                }
            }
            return addresses;
        }

        /// <summary>
        /// ExecuteScalar returns null only when no row matches; a matching row whose CUST_NO is
        /// NULL yields DBNull.Value, which is not null, so the method still returns true.
        /// </summary>
        public bool ShippingAddressExists(int shippingAddressId)
        {
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                using (var cmd = new SqlCommand("SELECT CUST_NO FROM [" + _configHelper.DATABASENAME + "].[dbo].[AR_SHIP_ADRS] WHERE SHIP_ADRS_ID =@SHIP_ADRS_ID", conn))
                {
                    cmd.CommandTimeout = 1200;
                    // The integer id is sent as a string, so the comparison with SHIP_ADRS_ID
                    // follows SQL Server's conversion rules for that column's type.
                    cmd.Parameters.AddWithValue("@SHIP_ADRS_ID", shippingAddressId.ToString());
                    conn.Open();

                    return cmd.ExecuteScalar() != null;
                }
            }
        }

        public async Task SaveShippingAddressAsync(ShippingAddress shippingAddress)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Writes 16 columns; Title goes into NAM and Instructions into COMMNT. Columns
                // that the read method maps but this insert leaves out, such as ADRS_3 or
                // SHIP_VIA_COD, receive whatever the table supplies by default.
                string sql = "INSERT INTO [" + _configHelper.DATABASENAME + "].[dbo].[AR_SHIP_ADRS] (ADRS_1, ADRS_2, CITY, FST_NAM, LST_NAM, NAM, CNTRY, STATE, EMAIL_ADRS_1, FAX_1, PHONE_1, PHONE_2, ZIP_COD, CUST_NO, COMMNT, SHIP_ADRS_ID) VALUES " +
                " (@ADRS_1, @ADRS_2, @CITY , @FST_NAM, @LST_NAM, @NAM, @CNTRY, @STATE, @EMAIL_ADRS_1, @FAX_1, @PHONE_1, @PHONE_2, @ZIP_COD, @CUST_NO, @COMMNT, @SHIP_ADRS_ID)";

                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandTimeout = 1200;
                    // A parameter whose value is a plain null is treated by ADO.NET as not
                    // supplied and makes the command fail, so each null property is sent as
                    // DBNull.Value and stored as SQL NULL.
                    cmd.Parameters.AddWithValue("@ADRS_1", shippingAddress.Address1 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ADRS_2", shippingAddress.Address2 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CITY", shippingAddress.City ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@FST_NAM", shippingAddress.FirstName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@LST_NAM", shippingAddress.LastName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@NAM", shippingAddress.Title ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CNTRY", shippingAddress.Country ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@STATE", shippingAddress.State ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@EMAIL_ADRS_1", shippingAddress.EmailAddress ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@FAX_1", shippingAddress.FaxNumber ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@PHONE_1", shippingAddress.Phone1 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@PHONE_2", shippingAddress.Phone2 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ZIP_COD", shippingAddress.PostalCode ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CUST_NO", shippingAddress.CustomerCode ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@COMMNT", shippingAddress.Instructions ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@SHIP_ADRS_ID", shippingAddress.Id.ToString());

                    conn.Open();
                    // The affected-row count is discarded; a failed insert, such as one violating
                    // a key or constraint, surfaces only as an exception.
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }

        public async Task UpdateShippingAddressAsync(ShippingAddress shippingAddress)
        {
            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Updates the same 15 data columns that the insert writes, matched on
                // SHIP_ADRS_ID, which is not itself changed. If no row has that id, nothing
                // changes and no error is raised, since the affected-row count is not checked.
                string sql = "UPDATE [" + _configHelper.DATABASENAME + "].[dbo].[AR_SHIP_ADRS] SET ADRS_1=@ADRS_1, " +
                    "ADRS_2=@ADRS_2, CITY=@CITY, FST_NAM=@FST_NAM, LST_NAM=@LST_NAM, NAM=@NAM, CNTRY=@CNTRY, STATE=@STATE, EMAIL_ADRS_1=@EMAIL_ADRS_1, " +
                    "FAX_1=@FAX_1, PHONE_1=@PHONE_1, PHONE_2=@PHONE_2, ZIP_COD=@ZIP_COD, CUST_NO=@CUST_NO, COMMNT=@COMMNT WHERE SHIP_ADRS_ID=@SHIP_ADRS_ID";

                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@ADRS_1", shippingAddress.Address1 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ADRS_2", shippingAddress.Address2 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CITY", shippingAddress.City ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@FST_NAM", shippingAddress.FirstName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@LST_NAM", shippingAddress.LastName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@NAM", shippingAddress.Title ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CNTRY", shippingAddress.Country ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@STATE", shippingAddress.State ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@EMAIL_ADRS_1", shippingAddress.EmailAddress ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@FAX_1", shippingAddress.FaxNumber ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@PHONE_1", shippingAddress.Phone1 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@PHONE_2", shippingAddress.Phone2 ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@ZIP_COD", shippingAddress.PostalCode ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@CUST_NO", shippingAddress.CustomerCode ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@COMMNT", shippingAddress.Instructions ?? (object)DBNull.Value);
                    // The id is sent as a string, just as in the insert and the existence check,
                    // so all three match rows by the same value.
                    cmd.Parameters.AddWithValue("@SHIP_ADRS_ID", shippingAddress.Id.ToString());

                    conn.Open();
                    await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                }
            }
        }
    }
}
