/*
 * Reads store locations from the IM_LOC table and keeps the event counter in SY_WRKGRP, using
 * plain ADO.NET with a new connection for each method. The connection string and database name
 * come from the shared ConfigurationHelper. CreateNewEventEntry reads a location's next event
 * number, records an SY_EVENT row under that number and returns it. UpdateEventNumber then stores
 * that number plus one. The two calls run on separate connections with no shared transaction, so
 * the caller must make them in that order. A returned zero means no event was recorded, and
 * UpdateEventNumber ignores zero.
 */
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public class NCRLocationDbHelper
    {
        /// <summary>
        /// Holds the connection string and database name that every query here reads.
        /// </summary>
        private ConfigurationHelper _configHelper;
        public NCRLocationDbHelper(ConfigurationHelper helper)
        {
            _configHelper = helper;
        }

        /// <summary>
        /// Reads every IM_LOC row and returns one NCRLocation per row, or an empty list when the
        /// table has no rows.
        /// </summary>
        public async Task<List<NCRLocation>> GetNCRLocationsAsync()
        {
            var ncrLocations = new List<NCRLocation>();
            // The database name goes inside brackets with any ']' doubled, so "a]b" becomes
            // [a]]b]. WITH (NOLOCK) reads without shared locks, so uncommitted rows can appear.
            string query = $"SELECT LOC_ID, DESCR FROM [{_configHelper.DATABASENAME?.Replace("]", "]]")}].[dbo].[IM_LOC] WITH (NOLOCK)";

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (var cmd = new SqlCommand(query, conn))
            {
                // The timeout is in seconds: 1200 is 20 minutes.
                cmd.CommandTimeout = 1200;
                await conn.OpenAsync().ConfigureAwait(false);
                using (SqlDataReader oReader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    while (await oReader.ReadAsync().ConfigureAwait(false))
                    {
                        // Unlike CreateNewEventEntry, this does not test for DBNull. A null column
                        // becomes DBNull.ToString(), not null.
                        ncrLocations.Add(new NCRLocation()
                        {
                            LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
                            DESCR = oReader.HasColumn("DESCR") ? oReader["DESCR"].ToString() : null
                        });
                    }
                }
            }

            return ncrLocations;
        }

        /// <summary>
        /// Returns the event number that was inserted into SY_EVENT for locId. It returns 0 and
        /// inserts nothing when no SY_WRKGRP row matches, or when NXT_EVENT_NO is null or 0.
        /// </summary>
        public int CreateNewEventEntry(string locId)
        {
            int eventNo = 0;
            string workGroupNumber = null;
            string userId = null;
            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                // This query has no database-name prefix, unlike the IM_LOC queries, so it runs
                // against the connection's default database.
                string query = "select WRKGRP_ID, LST_MAINT_USR_ID, NXT_EVENT_NO from [dbo].[SY_WRKGRP] where THIS_LOC_ID = @LOC_ID;";

                conn.Open();

                using (var cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@LOC_ID", locId);
                    cmd.CommandTimeout = 1200;

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        // When several workgroup rows share a location, each read overwrites the
                        // values. The last row returned supplies all three.
                        while (oReader.Read())
                        {
                            eventNo = oReader.HasColumn("NXT_EVENT_NO") && oReader["NXT_EVENT_NO"] != DBNull.Value ?
                                Convert.ToInt32(oReader["NXT_EVENT_NO"]) :
                                0;
                            workGroupNumber = oReader.HasColumn("WRKGRP_ID") && oReader["WRKGRP_ID"] != DBNull.Value ? oReader["WRKGRP_ID"].ToString() : null;
                            userId = oReader.HasColumn("LST_MAINT_USR_ID") && oReader["LST_MAINT_USR_ID"] != DBNull.Value ? oReader["LST_MAINT_USR_ID"].ToString() : null;
                        }
                    }

                    // Returning here disposes the connection through the using block. The insert
                    // is skipped.
                    if (eventNo == 0)
                    {
                        return eventNo;
                    }
                }

                // Reuses the connection that is already open rather than opening a second one.
                AddNewEventEntry(conn, eventNo, locId, workGroupNumber, userId);
                conn.Close();
            }

            return eventNo;

        }

        /// <summary>
        /// Stores eventNo + 1 as the next event number for every SY_WRKGRP row of the location, so
        /// 57 becomes 58. A zero from CreateNewEventEntry is skipped, so the counter is not set to
        /// 1.
        /// </summary>
        public void UpdateEventNumber(string inventoryLocationCode, int eventNo)
        {
            if(eventNo == 0)
            {
                return;
            }

            int nxtEventNo = eventNo + 1;

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            {
                conn.Open();
                using (var cmd = new SqlCommand("update [dbo].[SY_WRKGRP] set NXT_EVENT_NO = @NXT_EVENT_NO where THIS_LOC_ID = @LOC_ID;", conn))
                {
                    cmd.Parameters.AddWithValue("@NXT_EVENT_NO", nxtEventNo);
                    cmd.Parameters.AddWithValue("@LOC_ID", inventoryLocationCode);
                    cmd.ExecuteNonQuery();
                }


                conn.Close();
            }
        }

        /// <summary>
        /// Inserts one SY_EVENT row with literal package, type and batch codes and zero transaction
        /// and post counts. It runs on the caller's open connection, so the caller owns its
        /// lifetime.
        /// </summary>
        private void AddNewEventEntry(SqlConnection conn, int eventNo, string locId, string workGroupNumber, string userID)
        {
            DateTime now = DateTime.Now;
            // Stores the time of day as a datetime on the base date 1899-12-30. For example,
            // 14:05:09 becomes 1899-12-30 14:05:09, and milliseconds are dropped.
            DateTime time = new DateTime(1899, 12, 30, now.Hour, now.Minute, now.Second);

            using (var cmd = new SqlCommand("INSERT INTO [dbo].[SY_EVENT] (EVENT_NO, PKG_ID, EVENT_TYP, EVENT_DAT, EVENT_TIM, TRX_CNT, POST_CNT, BAT_ID, POST_DAT, WRKGRP_ID, LST_MAINT_DT, WKSTN_NAM, SERV_NAM, DB_NAM, SW_VER_INI, SW_VER_EXE, SW_VER_BUILD_DT, FST_POST_DAT, LST_POST_DAT, USR_ID, LST_MAINT_USR_ID) VALUES (@EVENT_NO, 'IM', 'ADJ', @EVENT_DAT, @EVENT_TIM, 0, 0, 'WEB', @POST_DAT, @WRKGRP_ID, @LST_MAINT_DT, 'lorlaVel', 'lorlaVel', @DB_NAM, NULL, NULL, NULL, @FST_POST_DAT, @LST_POST_DAT, @USR_ID, @LST_MAINT_USR_ID);", conn))
            {
                cmd.Parameters.AddWithValue("@EVENT_NO", eventNo);
                // The date-only fields get local midnight from now.Date. Only LST_MAINT_DT keeps
                // the full timestamp.
                cmd.Parameters.AddWithValue("@EVENT_DAT", now.Date);
                cmd.Parameters.AddWithValue("@EVENT_TIM", time);
                cmd.Parameters.AddWithValue("@POST_DAT", now.Date);
                // A parameter whose Value is C# null is not sent, so null is turned into DBNull to
                // write SQL NULL.
                cmd.Parameters.AddWithValue("@WRKGRP_ID", workGroupNumber == null ? (object)DBNull.Value : workGroupNumber);
                cmd.Parameters.AddWithValue("@LST_MAINT_DT", now);
                cmd.Parameters.AddWithValue("@FST_POST_DAT", now.Date);
                cmd.Parameters.AddWithValue("@LST_POST_DAT", now.Date);
                cmd.Parameters.AddWithValue("@USR_ID", userID == null ? (object)DBNull.Value : userID);
                cmd.Parameters.AddWithValue("@LST_MAINT_USR_ID", userID == null ? (object)DBNull.Value : userID);
                cmd.Parameters.AddWithValue("@DB_NAM", _configHelper.DATABASENAME);
                cmd.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Returns the IM_LOC row with this LOC_ID, or null when none matches. If several match,
        /// the last one read wins. SELECT * returns every column, but only LOC_ID and DESCR are
        /// copied.
        /// </summary>
        public NCRLocation GetNCRLocation(string inventoryLocationCode)
        {
            NCRLocation ncrLocation = null;

            using (var conn = new SqlConnection(_configHelper.DATABASE_CONNECTION_STR))
            using (var cmd = new SqlCommand($"SELECT * FROM [{_configHelper.DATABASENAME?.Replace("]", "]]")}].[dbo].[IM_LOC] where LOC_ID = @LOC_ID;", conn))
            {
                cmd.Parameters.AddWithValue("@LOC_ID", inventoryLocationCode);
                cmd.CommandTimeout = 1200;

                conn.Open();

                using (SqlDataReader oReader = cmd.ExecuteReader())
                {
                    while (oReader.Read())
                    {
                        ncrLocation = new NCRLocation()
                        {
                            LOC_ID = oReader.HasColumn("LOC_ID") ? oReader["LOC_ID"].ToString() : null,
                            DESCR = oReader.HasColumn("DESCR") ? oReader["DESCR"].ToString() : null
                        };
                    }
                }
            }

            return ncrLocation;
        }

    }
}
