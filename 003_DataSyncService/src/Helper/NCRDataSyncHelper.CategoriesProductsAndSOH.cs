/*
 * Pulls deleted sub-categories, products, deleted products and per-location stock from NCR
 * CounterPoint through the DB helper classes, and sends them to lorlaVel as EntityChange lists
 * through SaveChangesAsync. Each import reads pages by a growing row offset against a stored sync
 * mark until a page comes back empty. Changes are queued and sent in batches of about 100. The
 * newest LST_MAINT_DT seen becomes the new mark. All the imports except deleted products also keep
 * a failed-entity list, checkpoint their state every 200 queued rows, and save the mark through
 * SetAndSaveStateDataAsync at the end. Progress and errors go to _reportLine, _log and LogError,
 * and the mark fields and sync flags are shared with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Common.DM;
using lorlaVel.Connectors.Grid.Inventory;
using lorlaVel.LoyaltyEngine;
using DataSyncService.Model;
using Newtonsoft.Json;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region public methods

        //Import Category - IM_SUBCAT_COD
        public async Task<string> ImportDeletedCategoriesAsync()
        {
            // nSynced counts queued delete changes and drives the checkpoint interval. rowCount is
            // the offset passed to the helper for the next page.
            var nSynced = 0;
            var rowCount = 0;

            // syncDate starts from the stored mark through GetDefaultSyncDate and is raised as
            // rows are read. Only at the end does it become the new stored mark.
            var syncDate = GetDefaultSyncDate(_lastSyncDeletedCategory);

            _reportLine.Add(new ReportLine { Message = "** Importing Deleted Item Sub Categories from NCR CounterPoint **" });

            _log.LogInfo(
                "########################################### Importing Deleted Item Sub Categories from NCR CounterPoint #####################################");

            try
            {
                // The failed-entity list is keyed by the same state name used for the mark, so the
                // checkpoint and final saves store the mark and the failures together.
                var exceptionEntityList = GetExceptionEntityTupleList("LastSyncDeletedCategory");
                var categoryDBHelper = new CategoryDBHelper();
                var categoryChanges = new List<EntityChange<Category>>();

                List<IM_SUBCAT_COD> ncrSubCategories;

                do
                {
                    // Every call passes the same unchanged mark with a growing offset. For
                    // example, offset 0 returns 250 rows and the next call asks from offset 250.
                    // The mark field is not moved inside the loop, so the query stays the same
                    // while the offset moves through it.
                    ncrSubCategories = categoryDBHelper.GetDeletedSubCategories(_lastSyncDeletedCategory,rowCount,null);

                    var strMessage = $" *** Get NCR CounterPoint Deleted Item Sub Categories Count = {ncrSubCategories.Count}";

                    // The offset counts every row read, including rows skipped below, so skipped
                    // rows are not read again on the next page.
                    rowCount = rowCount + ncrSubCategories.Count;

                    _reportLine.Add(new ReportLine { Message = strMessage });

                    foreach (var category in ncrSubCategories)
                    {
                        try
                        {
                            // Both codes are required because LoadCategory joins them into the
                            // composite code. A row missing either one is logged and not counted.
                            if (string.IsNullOrWhiteSpace(category.SUBCAT_COD) ||string.IsNullOrWhiteSpace(category.CATEG_COD) )
                            {
                                var strMessageForBlankCode =
                                    $"********Deleted - Unable to sync Sub Category Name = {category.DESCR}, missing Code add Code in order to make it compatible with lorlavel. ";

                                _logger.LogWarning(strMessageForBlankCode);
                                _log.LogInfo(strMessageForBlankCode);

                                continue;
                            }

                            categoryChanges.Add(new EntityChange<Category>
                            {
                                Entity = LoadCategory(category),
                                ChangeType = EntityChangeType.Deleted
                            });

                            nSynced++;

                            if (!string.IsNullOrWhiteSpace(category.LST_MAINT_DT))
                            {
                                DateTime lastModifiedDate;
                                // If TryParse fails, lastModifiedDate is DateTime.MinValue, which
                                // cannot exceed syncDate. So a bad date only takes effect when no
                                // mark is stored.
                                DateTime.TryParse(category.LST_MAINT_DT, out lastModifiedDate);
                                // With no stored mark, the first condition holds for every dated
                                // row, so syncDate takes each row's date in read order. With a
                                // stored mark, syncDate only moves forward.
                                if (string.IsNullOrWhiteSpace(_lastSyncDeletedCategory) ||lastModifiedDate > syncDate)
                                {
                                    syncDate = lastModifiedDate;
                                }
                            }

                            // Sending at 100 bounds the size of each SaveChangesAsync call. The
                            // list is cleared only after the await returns, so a throwing save
                            // leaves the batch in place.
                            if (categoryChanges.Count >= 100)
                            {
                                await SaveChangesAsync(categoryChanges).ConfigureAwait(true);
                                categoryChanges.Clear();
                            }

                            // The checkpoint writes the running syncDate and the current failed
                            // list partway through. With one change per row, the 200th change has
                            // already been sent by the 100-item flush just above.
                            if (nSynced != 0 && nSynced % 200 == 0)
                            {
                                await SetAndSaveStateDataAsync("LastSyncDeletedCategory", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogError(ex, "ImportDeletedCategoriesAsync - Unable to import deleted Category Code: " + category.CATEG_COD + "-" + category.SUBCAT_COD);

                            _log.LogException(ex, "ImportDeletedCategoriesAsync - Unable to deleted import Category Code: " + category.CATEG_COD + "-" + category.SUBCAT_COD);

                            // Only CATEG_COD is recorded, with 0 as the second value, so failures
                            // for different sub-categories of one category produce entries with
                            // the same code.
                            exceptionEntityList.Add(Tuple.Create(category.CATEG_COD, 0));
                        }
                    }

                } while (ncrSubCategories != null && ncrSubCategories.Any());

                // Sends whatever is left after the last page, which holds fewer than 100 changes.
                if (categoryChanges.Any())
                {
                    await SaveChangesAsync(categoryChanges).ConfigureAwait(true);
                }
                

                if (exceptionEntityList.Any())
                {
                    // The list returned by ProcessFailedEntitiesAsnyc replaces the current one,
                    // and that returned list is what gets saved with the mark below.
                    exceptionEntityList =
                        await ProcessFailedEntitiesAsnyc("LastSyncDeletedCategory", exceptionEntityList).ConfigureAwait(true);
                }

                var lastMessageDelete = $"******** Deleted Category imported Count = {nSynced} ";

                _reportLine.Add(new ReportLine { Message = lastMessageDelete });

                _log.LogInfo(lastMessageDelete);

                // The mark is persisted and moved only on this path.
                _lastSyncDeletedCategory = syncDate.ToString();

                await SetAndSaveStateDataAsync("LastSyncDeletedCategory",_lastSyncDeletedCategory, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncDeletedCategory;
            }
            catch (Exception ex)
            {
                LogError(ex, "ImportDeletedCategoriesAsync");

                _log.LogException(ex, "ImportDeletedCategoriesAsync");

                // On an outer failure the mark field keeps its old value and is returned, so the
                // next run queries from the same point. Checkpoints already written during the
                // loop are not undone here.
                return _lastSyncDeletedCategory;
            }
        }

        /// <summary>
        /// Maps a CounterPoint category to a lorlaVel department, using CATEG_COD as both the code
        /// and the external id.
        /// </summary>
        private Department LoadDepartment(IM_CATEG_COD itemCategory)
        {
            return new Department
            {
                Code = itemCategory.CATEG_COD,
                Name = itemCategory.DESCR,                                        
                ExternalId = itemCategory.CATEG_COD
            };
        }

        /// <summary>
        /// The sub-category code is only unique within its category, so the lorlaVel code is
        /// composite. For example, CATEG_COD "A" and SUBCAT_COD "B" give Code and ExternalId "A-B".
        /// Products point at this through CategoryCode in LoadProduct, so both places must build it
        /// the same way.
        /// </summary>
        private Category LoadCategory(IM_SUBCAT_COD cate)
        {
            return new Category()
            {
                Code = cate.CATEG_COD + "-" + cate.SUBCAT_COD,
                DepartmentCode = cate.CATEG_COD,
                Name = cate.DESCR,
                ExternalId = cate.CATEG_COD + "-" + cate.SUBCAT_COD,
            };
        }

        //Import Product - IM_ITEM
        public async Task<string> ImportProductsAsync()
        {
            var nSynced = 0;
            var rowCount = 0;

            // Same mark handling as the deleted-category import, but the state is stored under
            // "LastSyncProduct".
            var syncDate = GetDefaultSyncDate(_lastSyncProduct);

            _reportLine.Add(new ReportLine { Message = "** Importing Products from NCR CounterPoint **" });

            _log.LogInfo("########################################### Importing Products from NCR CounterPoint ###########################################");

            try
            {
                var exceptionEntityList = GetExceptionEntityTupleList("LastSyncProduct");

                var productDBHelper = new ProductDBHelper();

                //5. Send all Item Records into lorlaVel as Products, with a Department being the CATEG_COD and Category being the CATEG_COD+SUBCAT_COD. The product code comes from ITEM_NO.


                var productChanges = new List<EntityChange<Product>>();

                List<NCRProduct> ncrProducts;


                do
                {
                    // Offset paging against the unchanged _lastSyncProduct. The loop ends on the
                    // first empty page.
                    ncrProducts = productDBHelper.GetNCRProducts(_lastSyncProduct, rowCount, null);

                    var strMessage = $" *** Get NCR CounterPoint Products Count = {ncrProducts.Count}";

                    rowCount = rowCount + ncrProducts.Count;

                    _reportLine.Add(new ReportLine { Message = strMessage });

                    foreach (var product in ncrProducts)
                    {
                        try
                        {
                            // The date is tracked before the SKU and tracking-method checks, so
                            // rows skipped below still advance the mark and are not read again by
                            // the next run.
                            if (!string.IsNullOrWhiteSpace(product.LST_MAINT_DT))
                            {
                                DateTime lastModifiedDate;
                                DateTime.TryParse(product.LST_MAINT_DT, out lastModifiedDate);
                                if (string.IsNullOrWhiteSpace(_lastSyncProduct) || lastModifiedDate > syncDate)
                                {
                                    syncDate = lastModifiedDate;
                                }
                            }

                            if (string.IsNullOrWhiteSpace(product.ITEM_NO))
                            {
                                var strMessageForBlankSKU =
                                    $"******** Unable to sync Product ProductName = {product.DESCR}, missing SKU add SKU in order to make it compatible with lorlavel. ";

                                _logger.LogWarning(strMessageForBlankSKU);
                                _log.LogInfo(strMessageForBlankSKU);

                                continue;
                            }

                            // Rows whose TRK_METH is exactly "G" are not sent as products.
                            // ImportSOHAllocatedAsync tests the same value to decide whether to
                            // queue a plain stock line.
                            if (!string.IsNullOrWhiteSpace(product.TRK_METH) && product.TRK_METH.Equals("G"))
                            {
                                continue;
                            }

                            // Any exception from LoadProduct, such as a LST_MAINT_DT that
                            // Convert.ToDateTime cannot parse, lands in the per-row catch below.
                            // The ITEM_NO is then queued as a failed entity.
                            productChanges.Add(new EntityChange<Product>
                            {
                                Entity = LoadProduct(product),
                                ChangeType = EntityChangeType.Import
                            });

                            nSynced++;

                            if (productChanges.Count >= 100)
                            {
                                await SaveChangesAsync(productChanges).ConfigureAwait(true);
                                productChanges.Clear();
                            }

                            // The checkpoint saves the running syncDate under "LastSyncProduct"
                            // together with the failures collected so far.
                            if (nSynced != 0 && nSynced % 200 == 0)
                            {
                                await SetAndSaveStateDataAsync("LastSyncProduct",syncDate.ToString(),exceptionEntityList).ConfigureAwait(true);
                            }

                        }
                        catch (Exception ex)
                        {
                            LogError(ex, "ImportProductsAsync - Unable to import product code: " + product.ITEM_NO);
                            _log.LogException(ex, "ImportProductsAsync - Unable to import product code: " + product.ITEM_NO);

                            exceptionEntityList.Add(Tuple.Create(product.ITEM_NO, 0));
                        }
                    }

                } while (ncrProducts != null && ncrProducts.Any());

              if (productChanges.Any())
                {
                    await SaveChangesAsync(productChanges).ConfigureAwait(true);
                }

                if (exceptionEntityList.Any())
                {
                    exceptionEntityList =
                        await ProcessFailedEntitiesAsnyc("LastSyncProduct", exceptionEntityList).ConfigureAwait(true);
                }

                // The flag is set only after the remainder has been sent and failures have been
                // processed. The outer catch sets it to false.
                _isImportProductsSync = true;

                var lastMessage = $"******** NCR CounterPoint Products imported Count = {nSynced} ";

                _reportLine.Add(new ReportLine { Message = lastMessage });

                _log.LogInfo(lastMessage);

                _lastSyncProduct = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncProduct",_lastSyncProduct,exceptionEntityList).ConfigureAwait(true);

                return _lastSyncProduct;
            }
            catch (Exception ex)
            {
                _isImportProductsSync = false;
                LogError(ex, "ImportProductsAsync");

                _log.LogException(ex, "ImportProductsAsync");

                return _lastSyncProduct;
            }
        }
        

        //Import Deleted Product - IM_ITEM
        public async Task<string> ImportDeletedProductsAsync()
        {
            // Captures the mark as it was at the start. This captured value is both the
            // date-tracking test and the return value, while the field itself gets the new date.
            var lastSyncDeletedProduct = _lastSyncDeletedProducts;
            var nSynced = 0;
            var rowCount = 0;

            var syncDate = GetDefaultSyncDate(_lastSyncDeletedProducts);

            _reportLine.Add(new ReportLine { Message = "** Importing Deleted Products from NCR CounterPoint **" });

            _log.LogInfo("########################################### Importing Deleted Products from NCR CounterPoint ###########################################");

            try
            {
                var productDBHelper = new ProductDBHelper();
                var productChanges = new List<EntityChange<Product>>();
                // Collects only items that had variant codes, so their variant rows can be removed
                // in one pass after all deletes are sent.
                var deletedItems = new List<NCRProduct>();

                List<NCRProduct> ncrProducts;

                do
                {
                    ncrProducts = productDBHelper.GetDeletedProducts(_lastSyncDeletedProducts, rowCount, null);

                    var strMessage = $" *** Get NCR CounterPoint Deleted Products Count = {ncrProducts.Count}";

                    rowCount = rowCount + ncrProducts.Count;

                    _reportLine.Add(new ReportLine { Message = strMessage });

                    foreach (var product in ncrProducts)
                    {
                        try
                        {

                            if (!string.IsNullOrWhiteSpace(product.LST_MAINT_DT))
                            {
                                DateTime lastModifiedDate;
                                DateTime.TryParse(product.LST_MAINT_DT, out lastModifiedDate);
                                if (string.IsNullOrWhiteSpace(lastSyncDeletedProduct) || lastModifiedDate > syncDate)
                                {
                                    syncDate = lastModifiedDate;
                                }
                            }

                            // Blank item numbers are skipped without logging, but their date has
                            // already been counted above.
                            if (string.IsNullOrWhiteSpace(product.ITEM_NO))
                            {
                                continue;
                            }

                            // A delete needs only Code and ExternalId, both set to ITEM_NO to
                            // match what LoadProduct sends on import.
                            productChanges.Add(new EntityChange<Product>
                            {
                                Entity = new Product()
                                {
                                    Code = product.ITEM_NO,
                                    ExternalId = product.ITEM_NO,
                                },
                                ChangeType = EntityChangeType.Delete
                            });

                            nSynced++;
                            // Each variant code gets its own delete change and adds 1 to nSynced.
                            // For example, an item with 3 variants adds 4 changes and 4 to the
                            // count.
                            var itemIds = productDBHelper.GetGridItemCodes(product.ITEM_NO);
                            if (itemIds != null && itemIds.Any())
                            {
                                foreach (var dr in itemIds)
                                {
                                    productChanges.Add(new EntityChange<Product>
                                    {
                                        Entity = new Product()
                                        {
                                            Code = dr.ProductVariantCode,
                                            ExternalId = dr.ProductVariantCode,
                                        },
                                        ChangeType = EntityChangeType.Delete
                                    });

                                    nSynced++;
                                }

                                deletedItems.Add(product);
                            }
                            

                            // The size check runs after the variants are added, so a batch can go
                            // over 100. For example, 98 queued changes plus an item with 5
                            // variants sends 104 at once.
                            if (productChanges.Count >= 100)
                            {
                                await SaveChangesAsync(productChanges).ConfigureAwait(true);
                                productChanges.Clear();
                            }

                        }
                        catch (Exception ex)
                        {
                            LogError(ex, "ImportDeletedProductsAsync - Unable to import deleted product code: " + product.ITEM_NO);
                            _log.LogException(ex, "ImportDeletedProductsAsync - Unable to import deleted product code: " + product.ITEM_NO);
                        }
                    }

                } while (ncrProducts != null && ncrProducts.Any());

                if (productChanges.Any())
                {
                    await SaveChangesAsync(productChanges).ConfigureAwait(true);
                }

                 // The local variant rows are cleared only after every delete change has been
                 // passed to SaveChangesAsync.
                 if (deletedItems.Any())
                 {
                     DeleteVariantProductsDetails(productDBHelper, deletedItems);
                 }

                var lastMessage = $"******** NCR CounterPoint Deleted Products imported Count = {nSynced} ";

                _reportLine.Add(new ReportLine { Message = lastMessage });

                _log.LogInfo(lastMessage);

                // The field moves to the new date, but the method returns the mark from the start
                // of the run and does not call SetAndSaveStateDataAsync.
                _lastSyncDeletedProducts = syncDate.ToString();
                return lastSyncDeletedProduct;
            }
            catch (Exception ex)
            {
                LogError(ex, "ImportDeletedProductsAsync");

                _log.LogException(ex, "ImportDeletedProductsAsync");

                return _lastSyncDeletedProducts;
            }
        }

        /// <summary>
        /// Removes the variant rows for each collected item. Each item has its own try, so one
        /// failing item number is logged and the rest still run.
        /// </summary>
        private void DeleteVariantProductsDetails(ProductDBHelper productDBHelper, List<NCRProduct> deletedItems)
        {
            foreach (var eitem in deletedItems)
            {
                 try
                 {
                     productDBHelper.DeleteVariantProductByItemNumber(eitem.ITEM_NO);
                 }
                catch (Exception ex)
                {
                    _log.LogException(ex, "DeleteVariantProductsDetails for ITEM_NO = " + eitem.ITEM_NO);
                }
            }
        }


        //Import Product - IM_ITEM
        private Product LoadProduct(NCRProduct item)
        {
            decimal decPrice;

            decPrice = default(decimal);
            // PRC_1 is parsed through its string form. A failed parse leaves 0 as the base price.
            decimal.TryParse(item.PRC_1.ToString(), out decPrice);

            decimal Cost;
            Cost = default(decimal);
            decimal.TryParse(item.LST_COST.ToString(), out Cost);

            // Department and category codes follow LoadDepartment and LoadCategory, so a product
            // points at "CATEG_COD-SUBCAT_COD". WebEnabled is true only for an exact "Y".
            // TaxExempt and NoDiscount are true only when their flag is non-blank and not "Y", so
            // "N" gives true and blank gives false. Created uses Convert.ToDateTime, which gives
            // DateTime.MinValue for a null string and throws on text it cannot parse.
            var product = new Product
            {
                Code = item.ITEM_NO,
                Name = item.DESCR,
                Description = item.LONG_DESCR,
                SubDescription1 = item.ADDL_DESCR_1,
                SubDescription2 = item.ADDL_DESCR_2,
                SubDescription3 = item.ADDL_DESCR_3,
                DepartmentCode = item.CATEG_COD,
                CategoryCode = item.CATEG_COD + "-" + item.SUBCAT_COD,
                BasePrice = decPrice,
                ExternalId = item.ITEM_NO,
                UnitOfMeasure = item.STK_UNIT,
                Cost = Cost,
                Created = Convert.ToDateTime(item.LST_MAINT_DT),
                WebEnabled = string.IsNullOrWhiteSpace(item.IS_ECOMM_ITEM) || !item.IS_ECOMM_ITEM.Equals("Y") ? false : true,
                TaxExempt = string.IsNullOrWhiteSpace(item.IS_TXBL) || item.IS_TXBL.Equals("Y") ? false : true,
                NoDiscount = string.IsNullOrWhiteSpace(item.IS_DISCNTBL) || item.IS_DISCNTBL.Equals("Y") ? false : true,
            };

            // The status codes are compared case-sensitively. Any value other than "A", "D" or "V"
            // leaves Status at the Product default.
            if (!string.IsNullOrWhiteSpace(item.STAT))
            {
                if (item.STAT.Equals("A"))
                {
                    product.Status = ProductStatus.Active;
                }

                if (item.STAT.Equals("D"))
                {
                    product.Status = ProductStatus.Suspended;
                }

                if (item.STAT.Equals("V"))
                {
                    product.Status = ProductStatus.Discontinued;
                }
            }

            // Any non-blank DIM_COD marks the item as a matrix item, and the item's own ITEM_NO
            // becomes its class code.
            if (!string.IsNullOrWhiteSpace(item.DIM_COD))
            {
                product.MatrixClassCode = item.ITEM_NO;
            }

            if (!string.IsNullOrWhiteSpace(item.ITEM_VEND_NO))
            {
                product.SupplierCode = item.ITEM_VEND_NO;
            }

            decimal weight;
            weight = default(decimal);
            decimal.TryParse(item.PREF_UNIT_WEIGHT.ToString(), out weight);

            // Zero, negative and unparseable weights leave Weight at the Product default.
            if (weight > 0)
            {
                product.Weight = weight;
            }

            return product;
        }

        //IM_INVT
        public async Task<string> ImportSOHAllocatedAsync()
        {
            // rowCount is reset for each location, because paging runs separately per LOC_ID.
            var rowCount = 0;
            var exceptionEntityList = GetExceptionEntityTupleList("LastSyncSOHAllocated");

            var nSynced = 0;

            // syncDate is shared across all locations, so the final mark is the newest date seen
            // across every location.
            var syncDate = GetDefaultSyncDate(_lastSyncSOHAllocated);

            _reportLine.Add(new ReportLine { Message = "** Import Product Inventory from NCR CounterPoint **" });

            _log.LogInfo("########################################### Import Product Inventory from NCR CounterPoint ######################################");

            try
            {
                //To check matching location id in lorlaVel
                var lorlaVelLocations = await _gridService.InventoryResource.GetAllInventoryLocationsAsync().ConfigureAwait(true);

                // An empty or null response is replaced with an empty list so
                // LoadInventoryLocations always receives a list.
                if (null == lorlaVelLocations || !lorlaVelLocations.Any())
                {
                    lorlaVelLocations = new List<InventoryLocation>();
                    _reportLine.Add(new ReportLine { Message = "** Unable to get inventory locations from lorlaVel **" });
                    _log.LogInfo("** Unable to get inventory locations from lorlaVel **");
                }

                LoadInventoryLocations(lorlaVelLocations.ToList());

                // Without any CounterPoint locations nothing is read. The flag is cleared and the
                // old mark is returned unchanged.
                if (_ncrLocations == null || !_ncrLocations.Any())
                {
                    _reportLine.Add(new ReportLine { Message = "******** Not Find: Unable to load inventory locations" });
                    _log.LogInfo("******** Not Find: Unable to load inventory locations");
                    _isImportInventoryTranSync = false;
                    return _lastSyncSOHAllocated;
                }

                // One change list serves all locations. It is flushed and cleared at the end of
                // each location, so batches never mix locations.
                var sohAllocatedChanges = new List<EntityChange<SOHAllocated>>();

                foreach (var location in _ncrLocations)
                {
                    var sohAllocatedDBHelper = new SOHAllocatedDBHelper();

                    rowCount = 0;

                    List<Iminv> ncrInventory;

                    do
                    {
                        // Every location is queried with the same stored mark. Only the offset and
                        // LOC_ID change between calls.
                        ncrInventory = sohAllocatedDBHelper.GetSOHAllocated(_lastSyncSOHAllocated, rowCount, location.LOC_ID, null);

                        var strMessage = $" *** Get NCR CounterPoint Inventory from NCR CounterPoint for Location ID: \'{location.LOC_ID}\' - Inventory Count = {ncrInventory.Count}";

                        rowCount = rowCount + ncrInventory.Count;

                        _reportLine.Add(new ReportLine { Message = strMessage });


                        foreach (var tran in ncrInventory)
                        {
                            try
                            {
                                if (!string.IsNullOrWhiteSpace(tran.LST_MAINT_DT))
                                {
                                    DateTime lastModifiedDate;
                                    DateTime.TryParse(tran.LST_MAINT_DT, out lastModifiedDate);
                                    // Same forward-only rule as the other imports, with the same
                                    // every-row behaviour when no mark is stored.
                                    if (string.IsNullOrWhiteSpace(_lastSyncSOHAllocated) || lastModifiedDate > syncDate)
                                    {
                                        syncDate = lastModifiedDate;
                                    }
                                }

                                //if delete, Status = V for vod products
                                NCRProduct product = GetNCRProduct(sohAllocatedDBHelper, tran);

                                // Stock for unknown or voided products (STAT "V") is not uploaded.
                                if (product == null || (!string.IsNullOrWhiteSpace(product.STAT) && product.STAT.Equals("V")))
                                {
                                    continue;
                                }

                                // Matrix stock is always queued for a kept row. A plain stock line
                                // is added as well unless TRK_METH is exactly "G". A null TRK_METH
                                // counts as not "G".
                                LoadMatrixInventoryTransaction(sohAllocatedChanges, tran);
                                if (product.TRK_METH != "G")
                                {
                                    sohAllocatedChanges.Add(new EntityChange<SOHAllocated>
                                    {

                                        Entity = LoadInventoryTransaction(tran),
                                        ChangeType = EntityChangeType.Import
                                    });
                                }
                                
                                // nSynced counts rows, not changes, so one row can add several
                                // entries while counting 1. The 100 check can therefore send a
                                // batch larger than 100.
                                nSynced++;

                                if (sohAllocatedChanges.Count >= 100)
                                {
                                    await SaveChangesAsync(sohAllocatedChanges).ConfigureAwait(true);
                                    sohAllocatedChanges.Clear();
                                }

                                if (nSynced != 0 && nSynced % 200 == 0)
                                {
                                    await SetAndSaveStateDataAsync("LastSyncSOHAllocated", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                                }

                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "ImportSOHAllocatedAsync NCR ITEM_NO: " + tran.ITEM_NO);
                                _log.LogException(ex, "ImportSOHAllocatedAsync NCR ITEM_NO: " + tran.ITEM_NO);
                                // Only the ITEM_NO is recorded, so the same item failing at two
                                // locations is added twice.
                                exceptionEntityList.Add(Tuple.Create(tran.ITEM_NO, 0));
                            }

                        }

                    } while (ncrInventory != null && ncrInventory.Any());

                    if (sohAllocatedChanges.Any())
                    {
                        await SaveChangesAsync(sohAllocatedChanges).ConfigureAwait(true);
                        sohAllocatedChanges.Clear();
                    }

                    // Failures are processed after each location, and the returned list carries
                    // into the next location and the final save.
                    if (exceptionEntityList.Any())
                    {
                        exceptionEntityList =
                            await ProcessFailedEntitiesAsnyc("LastSyncSOHAllocated", exceptionEntityList).ConfigureAwait(true);
                    }


                }

                var lastMessage = $"******** Inventory imported Count = {nSynced} ";

                _reportLine.Add(new ReportLine { Message = lastMessage });

                _log.LogInfo(lastMessage);

                _isImportInventoryTranSync = true;

                // The mark and flag move only after every location has been read and flushed.
                _lastSyncSOHAllocated = syncDate.ToString();
                
                await SetAndSaveStateDataAsync("LastSyncSOHAllocated", _lastSyncSOHAllocated, exceptionEntityList).ConfigureAwait(true);

                return _lastSyncSOHAllocated;
            }
            catch (Exception ex)
            {
                _isImportInventoryTranSync = false;
                LogError(ex, "ImportSOHAllocatedAsync");
                _log.LogException(ex, "ImportSOHAllocatedAsync");
                return _lastSyncSOHAllocated;
            }
        }

        /// <summary>
        /// Wraps the product lookup so a failing query is logged and returns null. The caller then
        /// skips the stock row instead of adding it to the failed-entity list.
        /// </summary>
        private NCRProduct GetNCRProduct(SOHAllocatedDBHelper sohAllocatedDBHelper, Iminv tran)
        {
            try
            {
                return sohAllocatedDBHelper.GetNCRProduct(tran.ITEM_NO);
            }
            catch (Exception ex)
            {
                LogError(ex, "ImportSOHAllocatedAsync-GetNCRProduct");
                _log.LogException(ex, "ImportSOHAllocatedAsync-GetNCRProduct");
                return null;
            }
            
        }
        #endregion
    }
}
