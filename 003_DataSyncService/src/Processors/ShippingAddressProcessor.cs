/*
 * Moves shipping addresses between NCR Counterpoint and the platform in both directions. Imports
 * read address rows newer than a stored ROW_TS marker, map them to upserts, and return the newest
 * ROW_TS with the marker key. Exports write each platform address to Counterpoint, updating an
 * existing record or inserting a new one. Each export result is reported as an acknowledgement
 * rather than thrown.
 */
using lorlaVel;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Customers;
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
    public class ShippingAddressProcessor : CounterpointEntitySyncProcessor<ShippingAddress>
    {
        /// <summary>
        /// Makes the export start message appear only once per processor instance.
        /// </summary>
        private bool _firstExport = true;
        private readonly string _lastSyncShippingAddress = "LastSyncShippingAddress";
        private readonly ARShipAddressHelper _helper = null;
        /// <summary>
        /// Running total of rows fetched by this instance, passed as the offset of the next query.
        /// </summary>
        private int _rowCount = 0;

        public ShippingAddressProcessor(IConnectorContext context)
            : base(context)
        {
            _helper = new ARShipAddressHelper(_configuration);
        }

        protected override async Task<(bool, IEnumerable<EntityChange<ShippingAddress>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            int nSynced = 0;

            // syncRowTs starts at the stored marker and becomes the newest ROW_TS in the batch.
            string syncRowTs = GetSyncMarker(_lastSyncShippingAddress);

            List<EntityChange<ShippingAddress>> shippingAddressChanges = new List<EntityChange<ShippingAddress>> { };

            List<ARShipAddress> shipaddresses = new List<ARShipAddress>();
            shipaddresses = await _helper.GetShippingAddressAsync(syncRowTs, changeCount, _rowCount, null).ConfigureAwait(false);
            _rowCount += shipaddresses.Count;

            // An empty batch returns false, no changes and an empty marker pair.
            if (shipaddresses.Count == 0)
                return (false, default(IEnumerable<EntityChange<ShippingAddress>>), default((string, object)));

            Context.Logger.LogInfo($"Importing {shipaddresses.Count} Shipping Addresses from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {shipaddresses.Count} Shipping Addresses from NCR Counterpoint...");

            foreach (ARShipAddress shipaddress in shipaddresses)
            {
                shippingAddressChanges.Add(MapShippingAddress(shipaddress));

                nSynced++;

                if (!string.IsNullOrWhiteSpace(shipaddress.ROW_TS))
                {
                    // The comparison is ordinal and ignores case. A null starting marker sorts
                    // below any string, so the first non-blank ROW_TS replaces it.
                    if (string.Compare(shipaddress.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        syncRowTs = shipaddress.ROW_TS;
                    }
                }
            }

            Context.Logger.LogInfo($"Shipping Address import completed. {nSynced} out of {shipaddresses.Count()} Shipping Addresses Imported.");
            _localLogger.LogInfo($"Shipping Address import completed. {nSynced} out of {shipaddresses.Count()} Shipping Addresses Imported.");

            // After a non-empty batch the first element is always true; only an empty batch
            // returns false.
            return (true, shippingAddressChanges, (_lastSyncShippingAddress, syncRowTs));
        }

        /// <summary>
        /// NAM becomes Title and COMMNT becomes Instructions. SHIP_ADRS_ID is the external id on
        /// both the entity and the change, and CUST_NO fills both the customer code and the
        /// customer external id.
        /// </summary>
        private EntityChange<ShippingAddress> MapShippingAddress(ARShipAddress shipAddress)
        {
            var shippingAddress = new ShippingAddress
            {
                Address1 = shipAddress.ADRS_1,
                Address2 = shipAddress.ADRS_2,
                City = shipAddress.CITY,
                FirstName = shipAddress.FST_NAM,
                LastName = shipAddress.LST_NAM,
                Title = shipAddress.NAM,
                Country = shipAddress.CNTRY,
                State = shipAddress.STATE,
                EmailAddress = shipAddress.EMAIL_ADRS_1,
                FaxNumber = shipAddress.FAX_1,
                Phone1 = shipAddress.PHONE_1,
                Phone2 = shipAddress.PHONE_2,
                PostalCode = shipAddress.ZIP_COD,
                ExternalId = shipAddress.SHIP_ADRS_ID,
                CustomerCode = shipAddress.CUST_NO,
                CustomerExternalId = shipAddress.CUST_NO,
                Instructions = shipAddress.COMMNT,
            };

            return new EntityChange<ShippingAddress>
            {
                Entity = shippingAddress,
                ExternalId = shippingAddress.ExternalId,
                ChangeType = EntityChangeType.Upsert
            };
        }

        protected override async Task<EntityChangeAck> SaveExportChangeAsync(ShippingAddress entity, string externalId, SyncMaster master)
        {
            if (_firstExport)
            {
                Context.Logger.LogInfo("Exporting ShippingAddresses to Counterpoint...");
                _localLogger.LogInfo("Exporting ShippingAddresses to Counterpoint...");
                _firstExport = false;
            }

            // The ack starts as Synced and is changed to Failed when the customer code is missing
            // or an exception occurs.
            var ack = new EntityChangeAck
            {
                EntityUid = entity.Uid,
                Status = ChangeStatus.Synced
            };

            try
            {
                // An address without a customer code is rejected without touching the database.
                if (!string.IsNullOrWhiteSpace(entity.CustomerCode))
                {
                    // Existence is checked by the platform Id to choose between update and insert.
                    if (_helper.ShippingAddressExists(entity.Id))
                    {
                        await _helper.UpdateShippingAddressAsync(entity).ConfigureAwait(false);
                    }
                    else
                    {
                        await _helper.SaveShippingAddressAsync(entity).ConfigureAwait(false);
                    }
                }
                else
                {
                    ack.Status = ChangeStatus.Failed;
                    ack.Error = $"Failure saving ShippingAddress update to NCR Counterpoint. Because customer not assigned to Shipping Address";
                }
            }
            catch (Exception ex)
            {
                // Exceptions become a Failed ack carrying the platform Id and the message, so one
                // bad address does not stop the export.
                ack.Status = ChangeStatus.Failed;
                ack.Error = $"Failure exporting ShippingAddress to NCR Counterpoint. lorlaVelId: {entity.Id} Exception: {ex.Message}";
            }

            return ack;
        }
    }
}
