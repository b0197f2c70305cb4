/*
 * Reads ticket history from the SQL Server database named by DATABASENAME, through
 * DATABASE_CONNECTION_STR from ConfigurationHelper, into string-typed objects and decimal totals.
 * GetOrders returns ticket headers, and each header's DOC_ID can then be passed to GetLines,
 * GetPayments, GetMiscCharge and GetHoldTicketNumber, or, together with a line's LIN_SEQ_NO, to
 * the two discount methods. Every method opens, uses and disposes its own connection, so calls
 * share no state and can come in any order. NULL columns come back as empty strings, since
 * DBNull.ToString() yields an empty string.
 */
using DataSyncService.Helper;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DataSyncService.Model
{
    /// <summary>
    /// One PS_TKT_HIST row as text: every column, amounts included, holds the string that ToString
    /// gives for the reader value, so a NULL becomes an empty string and numbers carry the current
    /// culture's formatting.
    /// </summary>
    public class OrderHelper
    {
        public string DOC_ID { get; set; }
        public string STR_ID { get; set; }
        public string EVENT_NO { get; set; }
        public string STA_ID { get; set; }
        public string TKT_NO { get; set; }
        public string DOC_GUID { get; set; }
        public string TKT_DT { get; set; }
        public string TKT_TYP { get; set; }
        public string DRW_ID { get; set; }
        public string USR_ID { get; set; }
        public string STK_LOC_ID { get; set; }
        public string CUST_NO { get; set; }
        public string SAL_LIN_TOT { get; set; }
        public string SUB_TOT { get; set; }
        public string TOT_EXT_COST { get; set; }
        public string TAX_AMT { get; set; }
        public string TOT_TND { get; set; }
        public string TOT { get; set; }
        public string TOT_LIN_DISC { get; set; }

    }

    public class NCROrderHelper : ConfigurationHelper
    {
        /// <summary>
        /// Returns every ticket header, or, when filter is non-empty, only those whose TKT_DT is
        /// later than filter; the filter goes in as a string parameter, so the comparison depends
        /// on how SQL Server converts that text against the TKT_DT column.
        /// </summary>
        public List<OrderHelper> GetOrders(string filter)
        {
            var result = new List<OrderHelper>();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                // The database name is formatted into the text because an identifier cannot be
                // sent as a SQL parameter; only values such as TKT_DT and DOC_ID are
                // parameterised.
                string query = string.Format(@"SELECT * FROM [{0}].[dbo].[PS_TKT_HIST]", DATABASENAME);

                // This check must match the one before the parameter is added: a WHERE clause
                // naming @TKT_DT with no such parameter defined fails when the command runs.
                if (!string.IsNullOrEmpty(filter))
                {
                    query += @"WHERE TKT_DT > @TKT_DT";
                }

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    if (!string.IsNullOrEmpty(filter))
                    {
                        cmd.Parameters.AddWithValue("@TKT_DT", filter);
                    }

                    // The connection is opened only after the command and its parameter are set
                    // up, and ExecuteReader needs it open.
                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by name, so their order under SELECT * does not
                            // matter, but a column missing from the table makes the indexer throw
                            // IndexOutOfRangeException.
                            var row = new OrderHelper
                            {
                                DOC_ID = reader["DOC_ID"].ToString(),
                                STR_ID = reader["STR_ID"].ToString(),
                                EVENT_NO = reader["EVENT_NO"].ToString(),                                
                                TKT_NO = reader["TKT_NO"].ToString(),                                
                                DOC_GUID = reader["DOC_GUID"].ToString(),
                                TKT_DT = reader["TKT_DT"].ToString(),
                                TKT_TYP = reader["TKT_TYP"].ToString(),
                                DRW_ID = reader["DRW_ID"].ToString(),
                                USR_ID = reader["USR_ID"].ToString(),
                                STK_LOC_ID = reader["STK_LOC_ID"].ToString(),
                                CUST_NO = reader["CUST_NO"].ToString(),
                                SAL_LIN_TOT = reader["SAL_LIN_TOT"].ToString(),
                                SUB_TOT = reader["SUB_TOT"].ToString(),
                                TOT_EXT_COST = reader["TOT_EXT_COST"].ToString(),
                                TAX_AMT = reader["TAX_AMT"].ToString(),
                                TOT_TND = reader["TOT_TND"].ToString(),
                                TOT = reader["TOT"].ToString(),
                                TOT_LIN_DISC = reader["TOT_LIN_DISC"].ToString(),
                                STA_ID = reader["STA_ID"].ToString()
                            };
                            result.Add(row);
                        }
                    }
                }
            }

            // An empty list, not null, is returned when no ticket matches.
            return result;
        }

        /// <summary>
        /// Returns the PS_TKT_HIST_LIN rows of one DOC_ID in whatever order the database yields
        /// them, since the query has no ORDER BY; an unknown DOC_ID gives an empty list.
        /// </summary>
        public List<OrderLine> GetLines(string docId)
        {
            var result = new List<OrderLine>();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT * FROM [{0}].[dbo].[PS_TKT_HIST_LIN] WHERE DOC_ID=@DOC_ID", DATABASENAME);

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DOC_ID", docId);

                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // LIN_SEQ_NO is kept as text and, with this DOC_ID, is the pair the
                            // two discount methods filter on.
                            var row = new OrderLine
                            {
                                DOC_ID = reader["DOC_ID"].ToString(),
                                LIN_SEQ_NO = reader["LIN_SEQ_NO"].ToString(),
                                EVENT_NO = reader["EVENT_NO"].ToString(),
                                STR_ID = reader["STR_ID"].ToString(),
                                TKT_NO = reader["TKT_NO"].ToString(),
                                LIN_TYP = reader["LIN_TYP"].ToString(),
                                ITEM_NO = reader["ITEM_NO"].ToString(),
                                STK_LOC_ID = reader["STK_LOC_ID"].ToString(),                                
                                DESCR = reader["DESCR"].ToString(),
                                CATEG_COD = reader["CATEG_COD"].ToString(),
                                SUBCAT_COD = reader["SUBCAT_COD"].ToString(),
                                ITEM_TYP = reader["ITEM_TYP"].ToString(),                                
                                IS_TXBL = reader["IS_TXBL"].ToString(),                                
                                TAX_AMT_ALLOC = reader["TAX_AMT_ALLOC"].ToString(),
                                NORM_TAX_AMT_ALLOC = reader["NORM_TAX_AMT_ALLOC"].ToString(),                                
                                QTY_SOLD = reader["QTY_SOLD"].ToString(),
                                PRC = reader["PRC"].ToString(),                                
                                EXT_PRC = reader["EXT_PRC"].ToString(),
                                IS_DISCNTBL = reader["IS_DISCNTBL"].ToString(),
                                CALC_EXT_PRC = reader["CALC_EXT_PRC"].ToString()
                            };
                            result.Add(row);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the PS_TKT_HIST_PMT rows of one DOC_ID; a ticket with several payment rows
        /// yields several entries, with AMT and HOME_CURNCY_AMT kept as text.
        /// </summary>
        public List<OrderPayment> GetPayments(string docId)
        {
            var result = new List<OrderPayment>();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT * FROM [{0}].[dbo].[PS_TKT_HIST_PMT] WHERE DOC_ID =@DOC_ID", DATABASENAME);                

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DOC_ID", docId);

                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new OrderPayment
                            {
                                DOC_ID = reader["DOC_ID"].ToString(),
                                TKT_NO = reader["TKT_NO"].ToString(),
                                PMT_LIN_TYP= reader["PMT_LIN_TYP"].ToString(),
                                PAY_COD = reader["PAY_COD"].ToString(),
                                DESCR = reader["DESCR"].ToString(),
                                AMT = reader["AMT"].ToString(),
                                HOME_CURNCY_AMT = reader["HOME_CURNCY_AMT"].ToString(),
                                CARD_NO = reader["CARD_NO"].ToString()
                            };
                            result.Add(row);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Adds up DISC_AMT over the PS_TKT_HIST_DISC rows for one ticket line whose APPLY_TO is
        /// 'L'; GetLineOrderDiscount runs the same sum over 'H' rows, so the two totals never count
        /// the same row. Example: two matching rows of 1.50 and 2.25 return 3.75, and no matching
        /// rows return 0.
        /// </summary>
        public decimal GetLineItemDiscount(string docId, string lineNumber)
        {
            var result = new decimal();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT *FROM [{0}].[dbo].[PS_TKT_HIST_DISC] WHERE DOC_ID =@DOC_ID AND LIN_SEQ_NO=@LIN_SEQ_NO AND APPLY_TO='L'", DATABASENAME);

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DOC_ID", docId);
                    cmd.Parameters.AddWithValue("@LIN_SEQ_NO", lineNumber);

                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            decimal amt;
                            amt = 0;
                            // A NULL DISC_AMT (empty text) or one that does not parse leaves amt
                            // at 0, so that row adds nothing instead of throwing.
                            decimal.TryParse(reader["DISC_AMT"].ToString(), out amt);
                            result = result + amt;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same sum as GetLineItemDiscount, for the same DOC_ID and line number, but over rows
        /// whose APPLY_TO is 'H'.
        /// </summary>
        public decimal GetLineOrderDiscount(string docId, string lineNumber)
        {
            var result = new decimal();

            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT *FROM [{0}].[dbo].[PS_TKT_HIST_DISC] WHERE DOC_ID =@DOC_ID AND LIN_SEQ_NO=@LIN_SEQ_NO AND APPLY_TO='H'", DATABASENAME);

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DOC_ID", docId);
                    cmd.Parameters.AddWithValue("@LIN_SEQ_NO", lineNumber);

                    conn.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            decimal amt;
                            amt = 0;
                            decimal.TryParse(reader["DISC_AMT"].ToString(), out amt);
                            result = result + amt;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the ticket's miscellaneous charges (PS_TKT_HIST_MISC_CHRG.AMT); 0 when it has none.
        /// </summary>
        public decimal GetMiscCharge(string docId)
        {
            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(string.Format(@"SELECT SUM(AMT) FROM [{0}].[dbo].[PS_TKT_HIST_MISC_CHRG] WHERE DOC_ID=@DOC_ID", DATABASENAME), conn))
            {
                cmd.Parameters.AddWithValue("@DOC_ID", docId);
                conn.Open();
                // SUM over no matching rows returns one row holding NULL, whose text is empty, so
                // TryParse fails and amt stays 0; the null-conditional covers ExecuteScalar
                // returning null when there is no row at all.
                decimal.TryParse(cmd.ExecuteScalar()?.ToString(), out var amt);
                return amt;
            }
        }

        /// <summary>
        /// The store's default (cash) customer, PS_STR_CFG_PS.DFLT_CUST_NO; empty when not set.
        /// </summary>
        public string GetDefaultCustomerCode(string strId)
        {
            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(string.Format(@"SELECT DFLT_CUST_NO FROM [{0}].[dbo].[PS_STR_CFG_PS] WHERE STR_ID=@STR_ID", DATABASENAME), conn))
            {
                cmd.Parameters.AddWithValue("@STR_ID", strId);
                conn.Open();
                // A missing store makes ExecuteScalar return null and a NULL DFLT_CUST_NO returns
                // DBNull, whose text is empty, so both end as string.Empty; with several rows for
                // the store only the first row's value is used.
                return cmd.ExecuteScalar()?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns ORIG_HOLD_NO for the ticket, or an empty string when PS_TKT_HIST_HOLD_QUOT has
        /// no row for it or the value is NULL; with several rows only the first row's value is
        /// used.
        /// </summary>
        public string GetHoldTicketNumber(string docId)
        {
            var result = string.Empty;
            using (SqlConnection conn = new SqlConnection(DATABASE_CONNECTION_STR))
            {
                string query = string.Format(@"SELECT ORIG_HOLD_NO FROM [{0}].[dbo].[PS_TKT_HIST_HOLD_QUOT] where DOC_ID =@DOC_ID", DATABASENAME);

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DOC_ID", docId);
                    conn.Open();
                    result = cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : string.Empty;
                }
            }
            return result;

        }
    }
}
