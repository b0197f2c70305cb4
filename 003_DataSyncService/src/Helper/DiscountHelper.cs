/*
 * Makes sure the item-level and order-level discount rows exist in PS_DISC_COD and caches their
 * DISC_ID values in static properties. SetDiscountsSettings looks each row up by a fixed
 * description, inserts one with the next free id when nothing is found, and then looks it up
 * again. Only the lookups set the static ids, so they stay null until a lookup succeeds. Each
 * query opens its own connection and runs synchronously.
 */
using System;
using System.Data.SqlClient;

namespace DataSyncService.Helper
{
    public class DiscountHelper
    {
        /// <summary>
        /// Process-wide values shared by all callers; set only by a successful lookup below and
        /// null until then.
        /// </summary>
        public static string OrderLevelDiscountId { get; set; }
        public static string ItemLevelDiscountId { get; set; }

        /// <summary>
        /// Gets the order level discount rule.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <returns></returns>
        private static bool GetOrderTypeDiscountRule(ConfigurationHelper configurations)
        {
            // Starts true and turns false when no row or an empty DISC_ID comes back;
            // ExecuteScalar returns null when no row matches, and a NULL DISC_ID converts to an
            // empty string.
            var result = true;
            using (SqlConnection conn = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                string str = "SELECT DISC_ID FROM [" + configurations.DATABASENAME + "].[dbo].[PS_DISC_COD] where DISC_DESCR=@DISC_DESCR";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    // The lookup finds the row only when DISC_DESCR equals this fixed text under
                    // the column's comparison rules.
                    cmd.Parameters.AddWithValue("@DISC_DESCR", "lorlaVel Order Level Discount");
                    conn.Open();
                    var scalarValue = cmd.ExecuteScalar();
                    if (scalarValue != null && !string.IsNullOrEmpty(scalarValue.ToString()))
                    {
                        OrderLevelDiscountId = scalarValue.ToString();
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
        /// Gets the item level discount rule.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <returns></returns>
        private static bool GetItemTypeDiscountRule(ConfigurationHelper configurations)
        {
            // Same lookup as the order-level one but with a different fixed description; on
            // success it overwrites ItemLevelDiscountId.
            var result = true;
            using (SqlConnection conn = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                string str = "SELECT DISC_ID FROM [" + configurations.DATABASENAME + "].[dbo].[PS_DISC_COD] where DISC_DESCR=@DISC_DESCR";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    cmd.Parameters.AddWithValue("@DISC_DESCR", "lorlaVel Item Level Discount");
                    conn.Open();
                    var scalarValue = cmd.ExecuteScalar();
                    if (scalarValue != null && !string.IsNullOrEmpty(scalarValue.ToString()))
                    {
                        ItemLevelDiscountId = scalarValue.ToString();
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
        /// Sets the discounts settings.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        public static void SetDiscountsSettings(ConfigurationHelper configurations)
        {
            // The item-level row is handled before the order-level row, so when both are missing
            // the item row receives the lower new id.
            if (GetItemTypeDiscountRule(configurations) == false)
            {
                AddDiscountRule(Constants.ITEM_LEVEL_DISCOUNT_TYPE_CODE, Constants.ITEM_LEVEL_DISCOUNT_TYPE_NAME, "B", "L", configurations);
                // The second lookup fills the static id only if the name inserted above equals the
                // description the lookup searches for; its result is not checked.
                GetItemTypeDiscountRule(configurations);
            }

            if (GetOrderTypeDiscountRule(configurations) == false)
            {
                AddDiscountRule(Constants.ORDER_LEVEL_DISCOUNT_TYPE_CODE, Constants.ORDER_LEVEL_DISCOUNT_TYPE_NAME, "B", "H", configurations);
                GetOrderTypeDiscountRule(configurations);
            }
        }

        /// <summary>
        /// Adds the discount rule.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="applyType">Type of the apply.</param>
        /// <param name="configurations">The configurations.</param>
        public static void AddDiscountRule(string code, string name, string type, string applyType, ConfigurationHelper configurations)
        {
            // New ids are one above the current maximum, or 100000000000001 when the table is
            // empty or the maximum cannot be parsed; a maximum of 100000000000005 gives
            // 100000000000006. Doubles hold integers of this size exactly, since they stay far
            // below 2^53.
            double discountMaxId = GetDiscountMaxId(configurations);
            discountMaxId = discountMaxId == 0 ? 100000000000001 : discountMaxId + 1;

            using (SqlConnection conn = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                string str = "INSERT INTO [" + configurations.DATABASENAME + "].[dbo].[PS_DISC_COD] (DISC_ID, DISC_COD, DISC_DESCR, DISC_TYP, APPLY_TO, DISC_VAL_FOR, RS_STAT) VALUES (@DISC_ID, @DISC_COD, @DISC_DESCR, @DISC_TYP, @APPLY_TO, @DISC_VAL_FOR, @RS_STAT)";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    cmd.Parameters.AddWithValue("@DISC_ID", discountMaxId);
                    cmd.Parameters.AddWithValue("@DISC_COD", code);
                    cmd.Parameters.AddWithValue("@DISC_DESCR", name);
                    cmd.Parameters.AddWithValue("@DISC_TYP", type);
                    cmd.Parameters.AddWithValue("@APPLY_TO", applyType);
                    cmd.Parameters.AddWithValue("@DISC_VAL_FOR", "I");
                    cmd.Parameters.AddWithValue("@RS_STAT", "1");
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Gets the discount maximum identifier.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <returns></returns>
        private static double GetDiscountMaxId(ConfigurationHelper configurations)
        {
            var maxId = 0.0;
            using (SqlConnection conn = new SqlConnection(configurations.DATABASE_CONNECTION_STR))
            {
                string str = "SELECT MAX(DISC_ID) FROM [" + configurations.DATABASENAME + "].[dbo].[PS_DISC_COD]";
                using (SqlCommand cmd = new SqlCommand(str, conn))
                {
                    cmd.CommandTimeout = 1200; // 20 mins
                    conn.Open();
                    // MAX over an empty table yields NULL, which converts to an empty string,
                    // fails to parse and leaves 0 for the caller to replace with the starting id.
                    double.TryParse(cmd.ExecuteScalar().ToString(), out maxId);
                }
            }
            return maxId;
        }
    }
}
