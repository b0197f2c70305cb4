/*
 * Checks that DiscountSets.IsDiscountSets is true only once both the item-level and the
 * order-level discount codes exist in PS_DISC_COD. Each DISC_ID it finds is kept as a string in
 * the static ItemLevelDiscountId or OrderLevelDiscountId. The settings file is pointed at a fresh
 * server from StandIn before the first lookup.
 */
using POSLibrary.Helpers;
using POSLibrary.Models;
using Xunit;

namespace Tests
{
    /// <summary>005's discount-code lookup through the SQL Server stand-in.</summary>
    public class DiscountSetsTests
    {
        [Fact]
        public void FindsBothCodesOnlyWhenPresent()
        {
            using (var sql = StandIn.StartSqlServer())
            {
                new ConfigurationRepository().Save(new Configurations { DATABASE_CONNECTION_STR = sql.ConnectionString, DATABASENAME = "CPSQL" });
                Configurations.Instance = null; // the next read reloads the settings file
                // Both ids are static and outlive a test, so they are cleared to start the lookups
                // from null.
                DiscountSets.ItemLevelDiscountId = DiscountSets.OrderLevelDiscountId = null;

                Assert.False(DiscountSets.IsDiscountSets());
                Assert.Null(DiscountSets.ItemLevelDiscountId);

                sql.Sql("INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD) VALUES (100000000000001, 'BLITDIS')");
                // With only the item-level code present the result is still false, but the item id
                // is already filled in.
                Assert.False(DiscountSets.IsDiscountSets());
                Assert.Equal("100000000000001", DiscountSets.ItemLevelDiscountId);

                sql.Sql("INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD) VALUES (100000000000002, 'BLORDIS')");
                Assert.True(DiscountSets.IsDiscountSets());
                Assert.Equal("100000000000002", DiscountSets.OrderLevelDiscountId);
            }
            // The register's database is gone: the lookup's error is no setup.
            DiscountSets.ItemLevelDiscountId = DiscountSets.OrderLevelDiscountId = null;
            // Once the server is disposed the lookup fails, and that failure reads as false rather
            // than throwing.
            Assert.False(DiscountSets.IsDiscountSets());
        }
    }
}
