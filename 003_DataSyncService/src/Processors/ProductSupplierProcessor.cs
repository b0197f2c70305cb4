/*
 * Turns Counterpoint primary-vendor rows into Supplier add and delete changes, one page per call.
 * GetEntityChangesAsync reads vendors newer than the stored row-timestamp marker and maps each one
 * through LoadProductSupplier. GetEntityDeletesAsync reads vendors deleted since the stored date
 * and emits a delete keyed by vendor number. Each path keeps its own running row offset in the
 * instance and returns a marker key and value with the page.
 */
using lorlaVel;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Common.DM;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.ConnectorFramework;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Processors
{
    public class ProductSupplierProcessor : CounterpointEntitySyncProcessor<Supplier>
    {
        /// <summary>
        /// PrimaryVendorDBHelper supplies both the change and delete queries.
        /// </summary>
        PrimaryVendorDBHelper _helper;
        /// <summary>
        /// Offsets into the vendor and deleted-vendor queries. Each grows by the full fetched page,
        /// so the empty last page adds zero.
        /// </summary>
        private int _rowCount = 0;
        private int _deletedRowCount = 0;
        /// <summary>
        /// Key names for the stored row-timestamp marker and deletion date.
        /// </summary>
        public readonly string _productSupplierSyncDate = "LastSyncProductsSupplier";
        public readonly string _deletedProductSupplierSyncDate = "LastSyncDeletedProductsSupplier";

        public ProductSupplierProcessor(IConnectorContext context) : base(context)
        {
            _helper = new PrimaryVendorDBHelper(_configuration);
        }
        protected override async Task<(bool, IEnumerable<EntityChange<Supplier>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            var nSynced = 0;
            var syncRowTs = GetSyncMarker(_productSupplierSyncDate);
            List<EntityChange<Supplier>> supplierChanges = new List<EntityChange<Supplier>>();
            List<PrimaryVendor> primaryVendors = null;
            primaryVendors = await _helper.GetPrimaryVendorsAsync(syncRowTs, changeCount, _rowCount).ConfigureAwait(false);
            // Every fetched row becomes a change, so the offset grows by the whole page before the
            // empty check.
            _rowCount += primaryVendors.Count;
            if (primaryVendors.Count == 0)
                return (false, null, (null, null));

            Context.Logger.LogInfo($"Importing {primaryVendors.Count} Product Suppliers from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {primaryVendors.Count} Product Suppliers from NCR Counterpoint...");

            foreach (PrimaryVendor primaryVendor in primaryVendors)
            {
                supplierChanges.Add(LoadProductSupplier(primaryVendor));
                // No vendor is skipped, so nSynced always ends equal to the page size.
                nSynced++;

                // Row timestamps compare as text by ordinal order, ignoring case; a blank ROW_TS
                // leaves the marker unchanged.
                if (!string.IsNullOrWhiteSpace(primaryVendor.ROW_TS) && String.Compare(primaryVendor.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                    syncRowTs = primaryVendor.ROW_TS;
            }

            Context.Logger.LogInfo($"Product Suppliers import completed. {nSynced} out of {primaryVendors.Count()} Product Suppliers Imported.");
            _localLogger.LogInfo($"Product Suppliers import completed. {nSynced} out of {primaryVendors.Count()} Product Suppliers Imported.");
            return (true, supplierChanges, (_productSupplierSyncDate, syncRowTs));
        }

        /// <summary>
        /// VEND_NO serves as both Code and ExternalId, and ZIP_COD fills both Zip and PostalCode.
        /// </summary>
        private EntityChange<Supplier> LoadProductSupplier(PrimaryVendor primaryVendor)
        {
            var supplier = new Supplier
            {
                Code = primaryVendor.VEND_NO,
                ExternalId = primaryVendor.VEND_NO,
                Address1 = primaryVendor.ADRS_1,
                Address2 = primaryVendor.ADRS_2,
                City = primaryVendor.CITY,
                State = primaryVendor.STATE,
                Country = primaryVendor.CNTRY,
                Zip = primaryVendor.ZIP_COD,
                PostalCode = primaryVendor.ZIP_COD,
                Name = primaryVendor.NAM

            };

            return new EntityChange<Supplier>
            {
                Entity = supplier,
                ExternalId = supplier.ExternalId,
                ChangeType = EntityChangeType.Add
            };
        }

        protected override async Task<(IEnumerable<EntityChange<Supplier>>, (string, object))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
        {
            var nSynced = 0;
            var syncDate = GetSyncDate(_deletedProductSupplierSyncDate);
            List<EntityChange<Supplier>> supplierChanges = new List<EntityChange<Supplier>>();
            List<PrimaryVendor> deletedPrimaryVendors = null;

            // The deletion date is passed as DateTime.ToString() text, so its format follows the
            // current culture.
            deletedPrimaryVendors = await _helper.GetDeletedPrimaryVendorsAsync(syncDate.ToString(), deleteCount, _deletedRowCount).ConfigureAwait(false);
            _deletedRowCount += deletedPrimaryVendors.Count;
            if (deletedPrimaryVendors.Count == 0)
                return (null, (null, null));

            Context.Logger.LogInfo($"Importing {deletedPrimaryVendors.Count} Deleted Product Suppliers Deletes from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {deletedPrimaryVendors.Count} Deleted Product Suppliers Deletes from NCR Counterpoint...");

            foreach (PrimaryVendor primaryVendor in deletedPrimaryVendors)
            {
                supplierChanges.Add(new EntityChange<Supplier>
                {
                    ExternalId = primaryVendor.VEND_NO,
                    ChangeType = EntityChangeType.Delete
                });
                nSynced++;

                // The date moves forward by LST_MAINT_DT. A failed parse gives DateTime.MinValue,
                // which never exceeds syncDate, so the date stays unchanged.
                if (!string.IsNullOrWhiteSpace(primaryVendor.LST_MAINT_DT))
                {
                    DateTime parsedDate;
                    DateTime.TryParse(primaryVendor.LST_MAINT_DT, out parsedDate);
                    if (parsedDate > syncDate)
                        syncDate = parsedDate;

                }
            }

            Context.Logger.LogInfo($"Deleted Product Suppliers import completed. {nSynced} out of {deletedPrimaryVendors.Count()} Deleted Product Suppliers Imported.");
            _localLogger.LogInfo($"Deleted Product Suppliers import completed. {nSynced} out of {deletedPrimaryVendors.Count()} Deleted Product Suppliers Imported.");
            return (supplierChanges, (_deletedProductSupplierSyncDate, syncDate));
        }
    }
}
