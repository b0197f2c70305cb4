/*
 * Exports inventory transactions to NCR Counterpoint by changing on-hand quantities and writing
 * adjustment history rows for each line. SaveExportChangeAsync first caches the transaction's
 * location, then runs a chain of checks that can ignore or fail the change, and only then walks
 * the lines. Each line is matched either as a plain item or, through its variant's matrix code and
 * up to three dimension values, as a grid cell under a parent item. The location dictionary is
 * shared state: it holds one Counterpoint event number and a running line count per location, and
 * the event is created on the first adjusted line there.
 */
using lorlaVel.ConnectorFramework;
using lorlaVel.Connectors.Grid.Inventory;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Processors
{
    public class InventoryTransactionProcessor : CounterpointEntitySyncProcessor<InventoryTransaction>
    {
        /// <summary>
        /// Maps a location code to (event number, lines counted in that event); an event number of
        /// 0 means no event has been created yet for this processor instance. Only locations that
        /// Counterpoint returns are added.
        /// </summary>
        readonly IDictionary<string, (int, int)> _locations;
        readonly InventoryTransactionHelper _inventoryTransactionHelper;
        readonly NCRLocationDbHelper _locationHelper;
        /// <summary>
        /// Set true at construction and cleared after the first export, so the start message is
        /// logged once per instance.
        /// </summary>
        bool _firstExport;
        readonly string _inventoryTransactionReasonCode;

        public InventoryTransactionProcessor(IConnectorContext context) : base(context)
        {
            _inventoryTransactionHelper = new InventoryTransactionHelper(_configuration);
            _locationHelper = new NCRLocationDbHelper(_configuration);
            _locations = new Dictionary<string, (int, int)>();
            _firstExport = true;
            _inventoryTransactionReasonCode = Context.GetConnectorSettingDictionaryData<string>("InventoryTransactionReasonCode");
        }
        /// <summary>
        /// The ack starts as Confirmed, and the checks or the line processing may switch it to
        /// Failed with an error. Any exception thrown along the way makes it Failed with the entity
        /// Id and the message. Database writes already made for earlier lines are not rolled back
        /// here.
        /// </summary>
        protected override async Task<lorlaVel.EntityChangeAck> SaveExportChangeAsync(InventoryTransaction entity, string externalId, lorlaVel.SyncMaster master)
        {
            if (_firstExport)
            {
                Context.Logger.LogInfo("Exporting Inventory Transactions to Counterpoint...");
                _localLogger.LogInfo("Exporting Inventory Transactions to Counterpoint...");
                _firstExport = false;
            }

            var ack = new lorlaVel.EntityChangeAck
            {
                EntityUid = entity.Uid,
                Status = lorlaVel.ChangeStatus.Confirmed
            };
            try
            {
                // Must run before IsInventoryTransactionFailure, whose last check rejects any
                // location that is not in the dictionary.
                CheckLocationDictionary (entity.InventoryLocationCode);

                if (!IsInventoryTransactionFailure(entity, ack, master))
                {
                    await ProcessOnInventoryTransactionAsync(entity, ack).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                ack.Status = lorlaVel.ChangeStatus.Failed;
                ack.Error = $"Failure exporting Inventory Transaction to NCR Counterpoint. lorlaVelId: { entity.Id } Exception: { e.Message }";
            }
            return ack;
        }
        /// <summary>
        /// Adds a location as (0, 0) the first time Counterpoint returns it. Null codes are skipped
        /// and cached codes return without a lookup. Unknown codes are not cached, so they are
        /// looked up again on each export.
        /// </summary>
        void CheckLocationDictionary(string inventoryLocationCode)
        {
            if (inventoryLocationCode == null)
                return;
            if (_locations.ContainsKey(inventoryLocationCode))
                return;

            var item = _locationHelper.GetNCRLocation(inventoryLocationCode);
            if (item == null)
                return;

            _locations.Add(inventoryLocationCode, (0, 0));
        }
        /// <summary>
        /// Creates the Counterpoint event for a location only when the cached number is 0. It
        /// stores the number back with the count unchanged and records it against the location, so
        /// later calls reuse it. The key must already be in the dictionary or the indexer throws.
        /// </summary>
        void EnsureEventCreated(string inventoryLocationCode)
        {
            var (eventNo, count) = _locations[inventoryLocationCode];
            if (eventNo != 0)
                return;

            eventNo = _locationHelper.CreateNewEventEntry(inventoryLocationCode);
            _locations[inventoryLocationCode] = (eventNo, count);
            _locationHelper.UpdateEventNumber(inventoryLocationCode, eventNo);
        }
        /// <summary>
        /// Each line is adjusted on its own. A failed line sets the ack to Failed and later lines
        /// still run, so the error left on the ack is the last one written.
        /// </summary>
        async Task ProcessOnInventoryTransactionAsync(InventoryTransaction inventoryTrans, lorlaVel.EntityChangeAck ack)
        {
            foreach (var line in inventoryTrans.Lines)
            {
                // For transaction Id 42 and product ABC the reference is "42-ABC". An existing
                // history row with that reference means the line was already exported, so it is
                // skipped and a repeated export doesn't count it twice.
                var refNumber = inventoryTrans.Id.ToString () + "-" + line.ProductCode;
                if (await _inventoryTransactionHelper.GetIMAdjustHistoryAsync(refNumber).ConfigureAwait(false) == null)
                {
                    var ncrProduct = await _inventoryTransactionHelper.GetNCRInvProductAsync(line.ProductCode, inventoryTrans.InventoryLocationCode).ConfigureAwait(false);
                    if (ncrProduct != null)
                    {
                        await AdjustNormalProductInventoryAsync(inventoryTrans, line, ncrProduct, refNumber).ConfigureAwait(false);
                    }
                    else
                    {
                        // Dimension values that are not set stay empty strings; a variant with two
                        // values fills dim1 and dim2 and leaves dim3 empty.
                        string dim1 = string.Empty, dim2 = string.Empty, dim3 = string.Empty;
                        var productVariant = await Context.GridService.ProductVariantResource.GetByCodeAsync(line.ProductCode).ConfigureAwait(false);
                        if (productVariant != null && productVariant.DimensionValues != null && productVariant.DimensionValues.Any())
                        {
                            if (productVariant.DimensionValues.Count > 0)
                                dim1 = productVariant.DimensionValues[0];
                            if (productVariant.DimensionValues.Count > 1)
                                dim2 = productVariant.DimensionValues[1];
                            if (productVariant.DimensionValues.Count > 2)
                                dim3 = productVariant.DimensionValues[2];
                        }

                        var matrixCode = productVariant?.MatrixCode;
                        var gridItem = matrixCode != null
                            ? await _inventoryTransactionHelper.GetNCRGriddedProductAsync(matrixCode, inventoryTrans.InventoryLocationCode, dim1, dim2, dim3).ConfigureAwait(false)
                            : null;
                        // A missing variant and a missing matrix code both end here, because
                        // gridItem stays null.
                        if (gridItem == null)
                        {
                            Context.Logger.LogWarning("*** InventoryTransaction - ProductCode =" + line.ProductCode + " not found in NCR Counterpoint");
                            _localLogger.LogInfo("*** InventoryTransaction - ProductCode =" + line.ProductCode + " not found in NCR Counterpoint");
                            ack.Status = lorlaVel.ChangeStatus.Failed;
                            ack.Error = "*** InventoryTransaction - ProductCode =" + line.ProductCode + " not found in NCR Counterpoint";
                        }
                        else
                        {
                            var gridParentItem = await _inventoryTransactionHelper.GetNCRInvProductAsync(matrixCode, inventoryTrans.InventoryLocationCode).ConfigureAwait(false);
                            if (gridParentItem == null)
                            {
                                Context.Logger.LogWarning("*** InventoryTransaction - ProductCode =" + matrixCode + " not found in NCR Counterpoint");
                                ack.Status = lorlaVel.ChangeStatus.Failed;
                                ack.Error = "*** InventoryTransaction - ProductCode =" + matrixCode + " not found in NCR Counterpoint";
                                // Skips the rest of this line, so neither the cell quantity nor
                                // any history is written for it.
                                continue;
                            }
                            // The cell's quantity plus the line quantity: 10 on hand and a line of
                            // -3 gives 7. The cell's old quantity is passed on for its history
                            // row.
                            var newQty = gridItem.QTY_ON_HND + line.Quantity;
                            await _inventoryTransactionHelper.UpdateGridProductIMINVAsync(matrixCode, inventoryTrans.InventoryLocationCode, newQty, dim1, dim2, dim3).ConfigureAwait(false);

                            await AdjustGridProductInventoryAsync(inventoryTrans, line, gridParentItem, matrixCode, refNumber, gridItem.QTY_ON_HND, dim1, dim2, dim3).ConfigureAwait(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Increments the location's line count before writing, so the first line of a new event
        /// gets count 1. Event 17 at (17, 0) becomes (17, 1), then (17, 2) on the next line. That
        /// count numbers the history row and is saved as the event's count.
        /// </summary>
        async Task AdjustNormalProductInventoryAsync(InventoryTransaction inventoryTrans, InventoryTransactionLine line, NCRInvProduct ncrProduct, string refNumber)
        {
            EnsureEventCreated(inventoryTrans.InventoryLocationCode);
            var (eventNo, count) = _locations[inventoryTrans.InventoryLocationCode];
            count++;
            _locations[inventoryTrans.InventoryLocationCode] = (eventNo, count);

            var quantityOnHandBefore = ncrProduct.QTY_ON_HND;
            var newOnHand = quantityOnHandBefore + line.Quantity;
            
            await _inventoryTransactionHelper.UpdateProductIMINVAsync(line.ProductCode, inventoryTrans.InventoryLocationCode, newOnHand).ConfigureAwait(false);
            // The history date is the transaction's Created time, or the current UTC time when it
            // is null.
            await _inventoryTransactionHelper.AddIMAdjustHistoryAsync(ncrProduct, refNumber, inventoryTrans.InventoryLocationCode, eventNo, count, line, quantityOnHandBefore, inventoryTrans.Created ?? DateTime.UtcNow, _inventoryTransactionReasonCode).ConfigureAwait(false);
            await _inventoryTransactionHelper.UpdateEventCountAsync(eventNo, count).ConfigureAwait(false);
        }
        /// <summary>
        /// One count serves both the cell history row and the parent history row, which are written
        /// in that order after the parent's inventory row is updated. The parent row is built from
        /// a new line that carries the matrix code and the line's quantity, together with the
        /// parent's quantity before the change.
        /// </summary>
        async Task AdjustGridProductInventoryAsync(InventoryTransaction inventoryTrans, InventoryTransactionLine line, NCRInvProduct ncrProduct, string matrixCode, string refNumber, decimal cellQtyBefore, string dim1, string dim2, string dim3)
        {
            EnsureEventCreated(inventoryTrans.InventoryLocationCode);
            var (eventNo, count) = _locations[inventoryTrans.InventoryLocationCode];
            count++;
            _locations[inventoryTrans.InventoryLocationCode] = (eventNo, count);

            // Read from the parent item that was fetched before any update for this line.
            var quantityOnHandBefore = ncrProduct.QTY_ON_HND;

            // Update Grid Parent IM_INV
            await _inventoryTransactionHelper.UpdateGridParentIMINVAsync(matrixCode, inventoryTrans.InventoryLocationCode).ConfigureAwait(false);

            // Add IM_ADJUST_HIST line for child cell
            await _inventoryTransactionHelper.AddIMAdjustHistoryCellAsync(eventNo, count, matrixCode, inventoryTrans.InventoryLocationCode, line.Quantity, cellQtyBefore, dim1, dim2, dim3).ConfigureAwait(false);

            // Add IM_ADJUST_HIST line for parent grid
            var parentLine = new InventoryTransactionLine
            {
                ProductCode = matrixCode,
                Quantity = line.Quantity,
            };
            await _inventoryTransactionHelper.AddIMAdjustHistoryAsync(ncrProduct, refNumber, inventoryTrans.InventoryLocationCode, eventNo, count, parentLine, quantityOnHandBefore, inventoryTrans.Created ?? DateTime.UtcNow, _inventoryTransactionReasonCode).ConfigureAwait(false);

            await _inventoryTransactionHelper.UpdateEventCountAsync(eventNo, count).ConfigureAwait(false);
        }
        /// <summary>
        /// Returns true when the transaction must not be processed, after setting the ack. The
        /// checks run in a fixed order. An External sync master, an ExternalReset movement or an
        /// area other than StockOnHand is ignored and stays Confirmed. A missing location, no
        /// lines, or a location Counterpoint doesn't know fails the change.
        /// </summary>
        bool IsInventoryTransactionFailure(InventoryTransaction inventoryTrans, lorlaVel.EntityChangeAck ack, lorlaVel.SyncMaster master)
        {
            if (master == lorlaVel.SyncMaster.External)
            {
                // Status keeps the Confirmed value set by the caller.
                ack.Error = "SyncMaster is set to External. Export will be ignored...";
                return true;
            }

            if (string.IsNullOrWhiteSpace(inventoryTrans.InventoryLocationCode))
            {
                Context.Logger.LogWarning($" InventoryLocationCode not assign to InventoryTransaction.  InventoryTransaction Uid={inventoryTrans.Uid}");
                ack.Status = lorlaVel.ChangeStatus.Failed;
                ack.Error = "InventoryLocationCode not assign to InventoryTransaction.";
                return true;
            }

            if (inventoryTrans.MovementType == InventoryMovementType.ExternalReset)
            {
                ack.Error = "lorlaVel Inventory Movement Type is ExternalReset. Export will be ignored...";
                ack.Status = lorlaVel.ChangeStatus.Confirmed;
                return true;
            }

            if (inventoryTrans.Area != lorlaVel.Connectors.Grid.Common.DM.InventoryTransArea.StockOnHand)
            {
                ack.Error = $"lorlaVel Inventory Trans Area is not StockOnHand (Area: {inventoryTrans.Area}). Export will be ignored...";
                ack.Status = lorlaVel.ChangeStatus.Confirmed;
                return true;
            }

            if (inventoryTrans.Lines == null || !inventoryTrans.Lines.Any())
            {
                Context.Logger.LogWarning($"InventoryTransactionsLines not assign to InventoryTransaction.  InventoryTransaction Uid={inventoryTrans.Uid}");
                ack.Status = lorlaVel.ChangeStatus.Failed;
                ack.Error = "InventoryTransactionsLines not assign to InventoryTransaction.";
                return true;
            }

            // Only CheckLocationDictionary fills the dictionary, so this check reflects the lookup
            // made just before.
            if (!_locations.ContainsKey(inventoryTrans.InventoryLocationCode))
            {
                string error = " InventoryLocation '" + inventoryTrans.InventoryLocationCode + "' not found in NCR CounterPoint. ";
                Context.Logger.LogWarning(error);
                ack.Status = lorlaVel.ChangeStatus.Failed;
                ack.Error = error;
                return true;
            }
            return false;
        }
    }
}
