/*
 * Reads the attribute and profile code tables and their deletion logs with plain SQL over
 * SqlClient, one short-lived connection per query. Changed codes come from a union of both tables
 * ordered by ROW_TS and limited with TOP, deleted codes from a union of both deletion logs paged
 * with OFFSET/FETCH, and the full code lists are read one table at a time. Every query maps each
 * row into an NCRCodeSlots with a slot flag array sized by SlotCount. Text turns database nulls
 * into null and trims all other values.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    /// <summary>
    /// Reads the NCR Counterpoint attribute/profile code tables.  Each table
    /// holds a row per code with up to six VAL_# flags that pick which of the
    /// client's Attribute1-Attribute6 / ProfileCode1-5 lists the code belongs
    /// to.  Used by the CustomFieldProcessor to sync the codes and to build
    /// the value lists for the grid lookups.
    /// </summary>
    public class CustomFieldDBHelper
    {
        public const int AttributeSlotCount = 6;
        public const int ProfileCodeSlotCount = 5;
        public const string AttributeFieldPrefix = "Attribute";
        public const string ProfileCodeFieldPrefix = "ProfileCode";

        private ConfigurationHelper _configHelper;

        public CustomFieldDBHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }

        /// <summary>
        /// The match is exact and case-sensitive; any prefix other than "Attribute" gets the
        /// profile count of five.
        /// </summary>
        public static int SlotCount(string fieldPrefix)
        {
            return fieldPrefix == AttributeFieldPrefix ? AttributeSlotCount : ProfileCodeSlotCount;
        }

        /// <summary>
        /// Both code tables in one query, ordered by ROW_TS, so the sync can
        /// step through the changed codes a page at a time.
        /// </summary>
        /// <param name="rowTs">Return codes changed after this ROW_TS, exclusive of the ROW_TS</param>
        /// <param name="rowCount">The number of codes to return</param>
        /// <returns>The changed codes</returns>
        public async Task<List<NCRCodeSlots>> GetChangedCodesAsync(string rowTs, int rowCount)
        {
            // A blank rowTs drops the filter and starts from the oldest row; style 2 of CONVERT
            // parses a hex string without a 0x prefix back into the eight-byte row version.
            string rowTsFilter = string.IsNullOrWhiteSpace(rowTs) ? "" : "where ROW_TS > CONVERT(VARBINARY(8), @rowTs, 2)";

            // TOP and ORDER BY act on the combined union, so one page can mix attribute and
            // profile codes in ROW_TS order. The profile branch selects null for VAL_6 to match
            // the attribute branch's column count.
            string queryString = $"select top ({rowCount}) * from (" +
                "  select 'Attribute' as FIELD_PREFIX, ATTR_COD as COD, DESCR, VAL_1, VAL_2, VAL_3, VAL_4, VAL_5, VAL_6, ROW_TS from [dbo].[IM_ATTR_COD] " + rowTsFilter + "  " +
                "  union all  " +
                "  select 'ProfileCode', PROF_COD, DESCR, VAL_1, VAL_2, VAL_3, VAL_4, VAL_5, null, ROW_TS from [dbo].[IM_ITEM_PROF_COD] " + rowTsFilter + "  " +
                ") codes order by ROW_TS";

            List<NCRCodeSlots> rows = new List<NCRCodeSlots>();

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(queryString, conn))
            {
                // Allows up to 1200 seconds per query.
                cmd.CommandTimeout = 1200;

                // The parameter is added only when the filter that uses it is in the query text.
                if (!string.IsNullOrWhiteSpace(rowTs))
                {
                    cmd.Parameters.AddWithValue("@rowTs", rowTs);
                }

                conn.Open();

                using (SqlDataReader oReader = cmd.ExecuteReader())
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        string fieldPrefix = oReader["FIELD_PREFIX"].ToString();
                        // Sized by family, so profile rows never read the null VAL_6 column.
                        string[] vals = new string[SlotCount(fieldPrefix)];

                        for (int slot = 0; slot < vals.Length; slot++)
                        {
                            vals[slot] = Text(oReader[$"VAL_{slot + 1}"]);
                        }

                        rows.Add(new NCRCodeSlots()
                        {
                            FIELD_PREFIX = fieldPrefix,
                            COD = Text(oReader["COD"]),
                            DESCR = Text(oReader["DESCR"]),
                            VAL = vals,
                            ROW_TS = BitConverter.ToString((byte[])oReader["ROW_TS"]).Replace("-", string.Empty)
                        });
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Attribute and profile code delete rows in one query ordered by
        /// DELETE_DT, stepped through a page at a time.  Codes still present
        /// in the code table are left out.
        /// </summary>
        /// <param name="deleteDt">Return rows deleted after this DELETE_DT, exclusive of the DELETE_DT</param>
        /// <param name="rowCount">The number of rows to return</param>
        /// <param name="offset">The number of rows to skip for the next page</param>
        /// <returns>The deleted codes</returns>
        public async Task<List<NCRCodeSlots>> GetDeletedCodesAsync(string deleteDt, int rowCount, int offset)
        {
            // The date filter is applied to both branches of the union.
            string dateFilter = string.IsNullOrWhiteSpace(deleteDt) ? "" : "and d.DELETE_DT > @deleteDt";

            // Ordering by DELETE_DT, FIELD_PREFIX and DEL_ID gives a fixed order for OFFSET
            // paging. The NOT EXISTS clauses leave out codes that are in their code table again.
            string queryString = "select * from (" +
                "  select 'Attribute' as FIELD_PREFIX, d.ATTR_COD as COD, d.DELETE_DT, d.DEL_ID from [dbo].[RS_DEL_IM_ATTR_COD] d " +
                "  where not exists (select 1 from [dbo].[IM_ATTR_COD] c where c.ATTR_COD = d.ATTR_COD) " + dateFilter + "  " +
                "  union all  " +
                "  select 'ProfileCode', d.PROF_COD, d.DELETE_DT, d.DEL_ID from [dbo].[RS_DEL_IM_ITEM_PROF_COD] d " +
                "  where not exists (select 1 from [dbo].[IM_ITEM_PROF_COD] c where c.PROF_COD = d.PROF_COD) " + dateFilter + "  " +
                $") deleted order by DELETE_DT, FIELD_PREFIX, DEL_ID offset {offset} rows fetch next {rowCount} rows only";

            List<NCRCodeSlots> rows = new List<NCRCodeSlots>();

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(queryString, conn))
            {
                cmd.CommandTimeout = 1200;

                if (!string.IsNullOrWhiteSpace(deleteDt))
                {
                    cmd.Parameters.AddWithValue("@deleteDt", deleteDt);
                }

                conn.Open();

                using (SqlDataReader oReader = cmd.ExecuteReader())
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        rows.Add(new NCRCodeSlots()
                        {
                            FIELD_PREFIX = oReader["FIELD_PREFIX"].ToString(),
                            COD = Text(oReader["COD"]),
                            DELETE_DT = ((DateTime)oReader["DELETE_DT"]).ToString("yyyy-MM-dd HH:mm:ss.fff")
                        });
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Gets all codes from the IM_ATTR_COD table.
        /// </summary>
        /// <returns>The attribute codes</returns>
        public Task<List<NCRCodeSlots>> GetAttributeCodesAsync()
        {
            return GetCodeSlotsAsync("IM_ATTR_COD", "ATTR_COD", AttributeFieldPrefix);
        }

        /// <summary>
        /// Gets all codes from the IM_ITEM_PROF_COD table.
        /// </summary>
        /// <returns>The profile codes</returns>
        public Task<List<NCRCodeSlots>> GetProfileCodesAsync()
        {
            return GetCodeSlotsAsync("IM_ITEM_PROF_COD", "PROF_COD", ProfileCodeFieldPrefix);
        }

        /// <summary>
        /// Reads a code table's code, description and slot flag columns VAL_#
        /// for the values used to (re)build the grid lookups.
        /// </summary>
        private async Task<List<NCRCodeSlots>> GetCodeSlotsAsync(string table, string codeColumn, string fieldPrefix)
        {
            List<NCRCodeSlots> rows = new List<NCRCodeSlots>();
            // The VAL_# column list follows the family's slot count, VAL_1-VAL_6 for attributes
            // and VAL_1-VAL_5 for profile codes.
            int slotCount = SlotCount(fieldPrefix);
            List<string> valColumns = new List<string>();

            for (int slot = 1; slot <= slotCount; slot++)
            {
                valColumns.Add($"VAL_{slot}");
            }

            // The table and column names come only from the two callers above, and each code list
            // is read whole, ordered by code.
            string queryString = $"select {codeColumn}, DESCR, {string.Join(", ", valColumns)} from [dbo].[{table}] order by {codeColumn}";

            using (SqlConnection conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (SqlCommand cmd = new SqlCommand(queryString, conn))
            {
                cmd.CommandTimeout = 1200;
                conn.Open();

                using (SqlDataReader oReader = cmd.ExecuteReader())
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        string code = Text(oReader[codeColumn]);

                        // Rows whose code is null or blank after trimming are skipped.
                        if (!string.IsNullOrWhiteSpace(code))
                        {
                            rows.Add(new NCRCodeSlots()
                            {
                                FIELD_PREFIX = fieldPrefix,
                                COD = code,
                                DESCR = Text(oReader["DESCR"]),
                                VAL = valColumns.Select(c => Text(oReader[c])).ToArray()
                            });
                        }
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Database nulls become null; all other values are converted to text and trimmed, so
        /// padded codes compare cleanly.
        /// </summary>
        private static string Text(object value)
        {
            return value == DBNull.Value ? null : value.ToString().Trim();
        }
    }
}
