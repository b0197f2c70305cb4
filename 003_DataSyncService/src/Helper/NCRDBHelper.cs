/*
 * Loads every IM_LOC row into an NCRLocation that keeps only LOC_ID and DESCR as text, using the
 * connection string and database name from ConfigurationHelper; a NULL column becomes an empty
 * string because DBNull.ToString() returns one.
 */
using DataSyncService.Model;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DataSyncService.Helper
{
    public class NCRDBHelper : ConfigurationHelper
    {        
        public List<NCRLocation> GetNCRLocations()
        {
            var result = new  List<NCRLocation> ();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT * FROM [{0}].[dbo].[IM_LOC]", DATABASENAME);

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new NCRLocation
                            {
                                LOC_ID = reader["LOC_ID"].ToString(),
                                DESCR = reader["DESCR"].ToString()
                            };
                            result.Add(row);
                        }                        
                    }
                    // Returning inside the using blocks still disposes the reader, command and
                    // connection before the caller gets the list, which is empty when the table
                    // has no rows.
                    return result;
                }
            }
        }    
    } 
}
