/*
 * Looks up a customer's two email addresses in the AR_CUST table of the configured database, using
 * the connection string held by a ConfigurationHelper.
 */
using DataSyncService.Model;
using System;
using System.Data.SqlClient;

namespace DataSyncService.Helper
{
    public class CustomerEmailHelper
    {
        ConfigurationHelper _configHelper;
        public CustomerEmailHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }
        /// <summary>
        /// Returns null when no row matches the customer number; if several match, the last one
        /// read wins. A NULL address column becomes an empty string. The command may run for up to
        /// 1200 seconds.
        /// </summary>
        public CustomerEmail GetCustomerEmail(string customerNumber)
        {
            CustomerEmail email = null;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // Doubling ] keeps the database name inside its brackets.
                using (var cmd = new SqlCommand("SELECT * FROM [" + (_configHelper.DATABASENAME ?? string.Empty).Replace("]", "]]") + "].[dbo].[AR_CUST] WHERE CUST_NO=@CUST_NO", conn))
                {
                    cmd.CommandTimeout = 1200;
                    cmd.Parameters.AddWithValue("@CUST_NO", customerNumber);
                    //Execute the query
                    conn.Open();
                    using (var oReader = cmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // Create new row
                            email = new CustomerEmail()
                            {
                                EMAIL_ADRS_1 = oReader["EMAIL_ADRS_1"].ToString(),
                                EMAIL_ADRS_2 = oReader["EMAIL_ADRS_2"].ToString()
                            };
                        }

                    }
                }
            }
            return email;
        }
    }
}
