/*
 * Turns Counterpoint subcategory rows into category change records for the sync framework, one
 * page per call, and turns deleted-subcategory rows into delete records the same way. Each call
 * starts from a stored sync marker read through the base class, fetches a page through
 * CategoryDBHelper, and uses a row counter kept on the instance as the skip offset. It returns the
 * marker key with the newest timestamp or date seen, so the caller can store it for the next run.
 * Nothing in this class resets the two counters, so they keep growing for the life of the
 * instance.
 */
using lorlaVel;
using lorlaVel.Connectors.Grid;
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
    /// <summary>
    /// Categories are identified by the parent category code and the subcategory code joined with
    /// "~". Both the update path and the delete path build the same key, so a delete matches the
    /// entity that an earlier update created.
    /// </summary>
    public class CategoryProcessor : CounterpointEntitySyncProcessor<Category>
    {
        #region Private Members

        /// <summary>
        /// Built from the base class's _configuration, which must already be set when the base
        /// constructor returns.
        /// </summary>
        private CategoryDBHelper _helper;
        /// <summary>
        /// Count of changed rows already fetched, passed as the skip offset for the next page. With
        /// a page size of 100, the first call skips 0 and leaves this at 100, and the second call
        /// skips 100.
        /// </summary>
        private int _rowCount;
        /// <summary>
        /// Same running offset as _rowCount, but for the deleted-rows query.
        /// </summary>
        private int _deletedRowCount;
        /// <summary>
        /// Marker key returned with each page of changes so the caller can persist the newest
        /// ROW_TS under it.
        /// </summary>
        private readonly string _lastSyncCategory = "LastSyncCategory";
        private readonly string _lastSyncDeletedCategory = "LastSyncDeletedCategory";

        #endregion

        #region Constructor

        public CategoryProcessor(IConnectorContext context) : base(context)
        {
            _helper = new CategoryDBHelper(_configuration);
            _rowCount = 0;
            _deletedRowCount = 0;
        }
        #endregion

        #region Get Method
        /// <summary>
        /// Returns a has-more flag, the changes, and the marker key with the newest ROW_TS. An
        /// empty page returns false with nulls, which ends paging. The offset given to the helper
        /// is _rowCount, not the offset argument.
        /// </summary>
        protected override async Task<(bool, IEnumerable<EntityChange<Category>>, (string, dynamic))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            int nSynced = 0;
            // The starting marker. It is also the value each row's ROW_TS must exceed to move the
            // marker forward.
            var syncRowTs = GetSyncMarker(_lastSyncCategory);
            List<IM_SUBCAT_COD> subCatList = null;

            List<EntityChange<Category>> categoryChanges = new List<EntityChange<Category>>();

            subCatList = await _helper.GetSubCategoriesAsync(syncRowTs, changeCount, _rowCount).ConfigureAwait(false);
            // The counter is updated before the empty check. Adding zero on the last page leaves
            // it unchanged.
            _rowCount += subCatList.Count;

            if (subCatList.Count == 0)
                return (false, null, (null, null));

            Context.Logger.LogInfo($"Importing {subCatList.Count} Categories from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {subCatList.Count} Categories from NCR Counterpoint...");

            foreach (var cate in subCatList)
            {
                categoryChanges.Add(LoadCategory(cate));
                nSynced++;

                // ROW_TS values are compared as strings, ordinal and case-insensitive. The marker
                // only follows real time order if every timestamp has the same fixed-width format.
                // Blank timestamps never move it.
                if (!string.IsNullOrWhiteSpace(cate.ROW_TS) && string.Compare(cate.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    syncRowTs = cate.ROW_TS;
                }
            }

            // Every fetched row is added, so both numbers in this message are always equal.
            Context.Logger.LogInfo($"Category import completed. {nSynced} out of {subCatList.Count()} Categories Imported.");
            _localLogger.LogInfo($"Category import completed. {nSynced} out of {subCatList.Count()} Categories Imported.");

            return (true, categoryChanges, (_lastSyncCategory, syncRowTs));
        }
        /// <summary>
        /// Always reports Updated, so new and changed subcategories go through the same path. For
        /// CATEG_COD "A" and SUBCAT_COD "B", both Code and ExternalId become "A~B", and
        /// DepartmentCode stays "A".
        /// </summary>
        private EntityChange<Category> LoadCategory(IM_SUBCAT_COD cate)
        {
            var category = new Category()
            {
                Code = cate.CATEG_COD + "~" + cate.SUBCAT_COD,
                DepartmentCode = cate.CATEG_COD,
                Name = cate.DESCR,
                ExternalId = (cate.CATEG_COD + "~" + cate.SUBCAT_COD)
            };

            return new EntityChange<Category>()
            {
                Entity = category,
                ExternalId = category.ExternalId,
                ChangeType = EntityChangeType.Updated
            };
        }
        #endregion

        #region Sync Deleted Entities

        /// <summary>
        /// Returns the delete records with the marker key and the newest maintenance date. An empty
        /// page returns nulls for both.
        /// </summary>
        protected override async Task<(IEnumerable<EntityChange<Category>>, (string, dynamic))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
        {
            int nSynced = 0;
            var syncDate = GetSyncDate(_lastSyncDeletedCategory);

            List<IM_SUBCAT_COD> subCatDeletedList = null;

            List<EntityChange<Category>> categoryChanges = new List<EntityChange<Category>>();

            // The marker is turned into text with ToString before it is handed to the helper.
            subCatDeletedList = await _helper.GetDeletedSubCategoriesAsync(syncDate.ToString(), deleteCount, _deletedRowCount).ConfigureAwait(false);
            // Counts every fetched row, including those skipped below, so the offset keeps
            // following the source rows.
            _deletedRowCount += subCatDeletedList.Count;

            if (subCatDeletedList.Count == 0)
                return (null, (null, null));

            Context.Logger.LogInfo($"Importing {subCatDeletedList.Count} Deleted Categories from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {subCatDeletedList.Count} Deleted Categories from NCR Counterpoint...");

            foreach (var cate in subCatDeletedList)
            {
                // Rows missing either code produce no record, are not counted in nSynced, and do
                // not move the date marker.
                if (!string.IsNullOrWhiteSpace(cate.SUBCAT_COD) && !string.IsNullOrWhiteSpace(cate.CATEG_COD))
                {
                    // No entity id is known here, so the delete is matched only through
                    // ExternalId.
                    categoryChanges.Add(new EntityChange<Category>()
                    {
                        EntityUid = Guid.Empty,
                        ExternalId = cate.CATEG_COD + "~" + cate.SUBCAT_COD,
                        ChangeType = EntityChangeType.Deleted
                    });

                    nSynced++;

                    if (!string.IsNullOrWhiteSpace(cate.LST_MAINT_DT))
                    {
                        // If parsing fails, cDate stays DateTime.MinValue. That is never greater
                        // than the marker, so an unreadable date leaves the marker unchanged.
                        DateTime.TryParse(cate.LST_MAINT_DT, out DateTime cDate);

                        if (cDate > syncDate)
                        {
                            syncDate = cDate;
                        }
                    }
                }
            }

            Context.Logger.LogInfo($"Deleted Categories import completed. {nSynced} out of {subCatDeletedList.Count()} Deleted Categories Imported.");
            _localLogger.LogInfo($"Deleted Categories import completed. {nSynced} out of {subCatDeletedList.Count()} Deleted Categories Imported.");

            return (categoryChanges, (_lastSyncDeletedCategory, syncDate));
        }

        #endregion
    }
}
