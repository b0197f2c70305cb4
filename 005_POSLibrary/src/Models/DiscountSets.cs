/*
 * Finds the discount-code rows "BLITDIS" (item level) and "BLORDIS" (order level) in the POS
 * database's PS_DISC_COD table and can create either one when it is missing. Their DISC_ID values
 * are cached in the static ItemLevelDiscountId and OrderLevelDiscountId properties. IsDiscountSets
 * fills any empty cache entry by querying and reports false when a row is absent or an error
 * occurs. SetDiscountsSettings inserts whichever row is missing and takes the new ID from the
 * table's current maximum. Each query opens its own connection.
 */
using POSLibrary.Helpers;
using System;
using System.Data.SqlClient;

namespace POSLibrary.Models
{
    public static class DiscountSets 
    {
        /// <summary>
        /// Returns true only when both IDs end up known. A cached ID skips its query, so once both
        /// are set this makes no database calls. A missing item row returns false before the order
        /// row is checked. Exceptions are logged and reported as false.
        /// </summary>
        public static bool IsDiscountSets()
        {
            var result = true;
            try
            {

                if (string.IsNullOrEmpty(ItemLevelDiscountId))
                {
                    result = GetItemTypeDiscountRule(Configurations.Instance);
                    if (!result)
                    {
                        return result;
                    }
                }
                if (string.IsNullOrEmpty(OrderLevelDiscountId))
                {
                    result = GetOrderTypeDiscountRule(Configurations.Instance);
                    if (!result)
                    {
                        return result;
                    }

                }
            }
            catch (Exception ex)
            {

                LoggerHelper.Instance.WriteLogError(ex, "DiscountSets - IsDiscountSets");
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside its [ ] in SQL text; for example,
        /// "a]b" becomes [a]]b]. A null name becomes empty.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return (name ?? string.Empty).Replace("]", "]]");
        }

        private static bool GetOrderTypeDiscountRule(Configurations configurations)
        {
            bool result = true;
            using (SqlConnection con = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                // A database name cannot be passed as a parameter, so it is put into the text
                // escaped, while the code value goes in as a parameter.
                using (SqlCommand selectcmd = new SqlCommand("SELECT DISC_ID FROM [" + EscapeIdentifier(configurations.DATABASENAME) + "].[dbo].[PS_DISC_COD] where DISC_COD=@DISC_COD", con))
                {
                    selectcmd.Parameters.AddWithValue("@DISC_COD", "BLORDIS");

                    con.Open();
                    // Each ExecuteScalar call runs the query again. A null result means no row
                    // matched, and a NULL DISC_ID turns into an empty string, so both count as not
                    // found.
                    if (selectcmd.ExecuteScalar() != null && !string.IsNullOrEmpty(selectcmd.ExecuteScalar().ToString()))
                    {
                        OrderLevelDiscountId = selectcmd.ExecuteScalar().ToString();
                    }
                    else
                    {
                        // The cached ID is left as it was.
                        result = false;
                    }
                }
            }
            return result;
        }

        private static bool GetItemTypeDiscountRule(Configurations configurations)
        {
            bool result = true;
            
            using (SqlConnection con = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                using (SqlCommand selectcmd = new SqlCommand("SELECT DISC_ID FROM [" + EscapeIdentifier(configurations.DATABASENAME) + "].[dbo].[PS_DISC_COD] where DISC_COD=@DISC_COD", con))
                {
                    selectcmd.Parameters.AddWithValue("@DISC_COD", "BLITDIS");

                    con.Open();
                    if(selectcmd.ExecuteScalar()!=null && !string.IsNullOrEmpty(selectcmd.ExecuteScalar().ToString()))
                    {
                        ItemLevelDiscountId = selectcmd.ExecuteScalar().ToString();
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Shared by the whole process; each stays null until a lookup finds its row.
        /// </summary>
        public static string OrderLevelDiscountId { get; set; }
        public static string ItemLevelDiscountId { get; set; }

        /// <summary>
        /// Unlike IsDiscountSets, this always queries and lets exceptions reach the caller. It
        /// refreshes the cache for rows that already exist. A row it inserts is not cached here; a
        /// later IsDiscountSets call reads it.
        /// </summary>
        public static void SetDiscountsSettings(Configurations configurations)
        {
            try
            {
                if (!GetItemTypeDiscountRule(configurations))
                {
                    // The item and order rules differ only in code, description and the apply-to
                    // letter ("L" versus "H").
                    AddDiscountRule("BLITDIS", "lorlaVel Item Level Discount", "B", "L", configurations);
                }

                if (!GetOrderTypeDiscountRule(configurations))
                {
                    AddDiscountRule("BLORDIS", "lorlaVel Order Level Discount", "B", "H", configurations);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Inserts one PS_DISC_COD row whose DISC_ID is one more than the table's current maximum.
        /// </summary>
        public static void AddDiscountRule(string code, string name, string type, string applyType, Configurations configurations)
        {
            double nextIdCounter = GetDiscountMaxId(configurations);

            // For example, a maximum of 100000000000005 gives 100000000000006. An empty table
            // gives 0 from GetDiscountMaxId, so the first ID is 100000000000001.
            var discountId = nextIdCounter == 0 ? 100000000000001.0 : nextIdCounter + 1;
            using (SqlConnection con = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                using (SqlCommand cmd = new SqlCommand("INSERT INTO [" + EscapeIdentifier(configurations.DATABASENAME) + "].[dbo].[PS_DISC_COD] (DISC_ID, DISC_COD, DISC_DESCR, DISC_TYP, APPLY_TO, DISC_VAL_FOR, RS_STAT) VALUES (@DISC_ID, @DISC_COD, @DISC_DESCR, @DISC_TYP, @APPLY_TO, @DISC_VAL_FOR, @RS_STAT)", con))
                {
                    cmd.Parameters.AddWithValue("@DISC_ID", discountId);
                    cmd.Parameters.AddWithValue("@DISC_COD", code);
                    cmd.Parameters.AddWithValue("@DISC_DESCR", name);
                    cmd.Parameters.AddWithValue("@DISC_TYP", type);
                    cmd.Parameters.AddWithValue("@APPLY_TO", applyType);
                    // Every inserted row gets "I" for DISC_VAL_FOR and "1" for RS_STAT.
                    cmd.Parameters.AddWithValue("@DISC_VAL_FOR", "I");
                    cmd.Parameters.AddWithValue("@RS_STAT", "1");

                    con.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        
        private static double GetDiscountMaxId(Configurations configurations)
        {
            double nextIdCounter = 0;
            try
            {
                using (SqlConnection con = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
                {
                    using (SqlCommand selectcmd = new SqlCommand("SELECT MAX(DISC_ID) FROM [" + EscapeIdentifier(configurations.DATABASENAME) + "].[dbo].[PS_DISC_COD]", con))
                    {
                        con.Open();
                        // On an empty table MAX returns NULL, which becomes an empty string.
                        // TryParse then fails and leaves 0.
                        double.TryParse(selectcmd.ExecuteScalar().ToString(), out nextIdCounter);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return nextIdCounter;
        }
        
    }
}
