/*
 * Re-runs product import work for NCR item numbers held in a retry list of (item number, retry
 * count) pairs, and returns that same list after changing it in place. Both methods load the
 * listed items from CounterPoint through ProductDBHelper, skip items with no dimension code or
 * with tracking method "N", and walk each item's matrix rows to build hyphen-joined variant codes.
 * The first sends variant records in batches of 100, while the second gathers child-product
 * deletions and sends them once at the end. Items that succeed are removed at the end, and failed
 * items are requeued with a count one higher until that count would reach 5.
 */
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Common;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.LoyaltyEngine;
using DataSyncService.DBHelper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
	public partial class NCRDataSyncHelper
	{
		/// <summary>
		/// Each listed item with matrix rows gives one ProductVariant per row that has at least one
		/// real dimension value.
		/// </summary>
		private async Task<IList<Tuple<string, int>>> ImportProductVariantExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
		{
			_reportLine.Add(new ReportLine {Message = "** Importing Product Variant Entity Exceptions from NCR CounterPoint **"});
			_log.LogInfo("###################### Importing Product Variant Entity Exceptions from NCR CounterPoint ############################");
			Tuple<string, int> tuple = null;
			var productDBHelper = new ProductDBHelper();
			var productVariantChange = new List<EntityChange<ProductVariant>>();
			var sentTuples = new List<Tuple<string, int>>();
			List<NCRProduct> ncrProductList = null;
			// Single quotes are doubled, so O'B becomes ITEM_NO = 'O''B'; joining with OR lets one
			// query return every listed item.
			var strProdIds = exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'");
			var whrClause = string.Join(" OR ", strProdIds);
			ncrProductList = productDBHelper.GetNCRProducts(null, 0, whrClause);
			foreach (var product in ncrProductList)
			{
				// The continue bypasses the sentTuples add, so skipped items stay in the returned
				// list unchanged.
				if (string.IsNullOrWhiteSpace(product.DIM_COD) || product.TRK_METH.Equals("N"))
				{
					continue;
				}
				var ncrProductMatrixList = productDBHelper.GetNCRProductMatrix(product.ITEM_NO);
				// An item with no matrix rows is likewise left in the list for a later pass.
				if (ncrProductMatrixList == null || ncrProductMatrixList.Count == 0)
				{
					_logger.LogInfo($"******** Get exception product variants = 0 for Product ITEM_NO ={product.ITEM_NO}");
					_log.LogInfo($"******** Get exception product variants = 0 for Product ITEM_NO ={product.ITEM_NO}");
					continue;
				}
				// The match is case-insensitive and is found before the rows are processed, so the
				// catch block below can requeue or drop this entry.
				tuple = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));
				var message = $"******** Product Variant Delete Exception imported Count = {ncrProductMatrixList?.Count()} ";
				_reportLine.Add(new ReportLine {Message = message});
				_log.LogInfo(message);
				foreach (var ncrProductMatrix in ncrProductMatrixList)
				{
					try
					{
						int intDimCount = 0;
						// A DIM_COUNT that does not parse leaves the count at 0 rather than
						// failing the row.
						int.TryParse(product.DIM_COUNT, out intDimCount);
						var strDescr = product.DESCR ?? "";
						var values = new List<string>();
						// A dimension counts only when it is not blank and not "*"; with DIM_1_UPR
						// "RED", DIM_2_UPR "*" and DIM_3_UPR "L", the values are RED and L.
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_1_UPR) && !ncrProductMatrix.DIM_1_UPR.Equals("*"))
						{
							values.Add(ncrProductMatrix.DIM_1_UPR);
							strDescr = $"{strDescr} - {ncrProductMatrix.DIM_1_UPR}";
						}
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_2_UPR) && !ncrProductMatrix.DIM_2_UPR.Equals("*"))
						{
							values.Add(ncrProductMatrix.DIM_2_UPR);
							strDescr = $"{strDescr} - {ncrProductMatrix.DIM_2_UPR}";
						}
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_3_UPR) && !ncrProductMatrix.DIM_3_UPR.Equals("*"))
						{
							values.Add(ncrProductMatrix.DIM_3_UPR);
							strDescr = $"{strDescr} - {ncrProductMatrix.DIM_3_UPR}";
						}
						// A row whose three dimensions are all blank or "*" gives no variant.
						if (values.Count == 0)
						{
							continue;
						}

						// This uses the same filter as above, so item SHIRT with that row gives
						// SHIRT-RED-L, which serves as both product code and product external id.
						string strVariantCode = product.ITEM_NO ?? "";
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_1_UPR) && !ncrProductMatrix.DIM_1_UPR.Equals("*"))
						{
							strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_1_UPR}";
						}
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_2_UPR) && !ncrProductMatrix.DIM_2_UPR.Equals("*"))
						{
							strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_2_UPR}";
						}
						if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_3_UPR) && !ncrProductMatrix.DIM_3_UPR.Equals("*"))
						{
							strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_3_UPR}";
						}

						// The variant's own external id is keyed on the row's SEQ_NO rather than
						// on its dimension values.
						productVariantChange.Add(new EntityChange<ProductVariant>
						{
							Entity = new ProductVariant
							{
								DimensionCount = intDimCount,
								DimensionValues = values,
								MatrixCode = product.ITEM_NO,
								MatrixExternalId = product.ITEM_NO,
								ExternalId = $"{product.ITEM_NO}-{ncrProductMatrix.SEQ_NO}",
								ProductCode = strVariantCode,
								ProductExternalId = strVariantCode
							}
						});
						// The buffer spans items, so a batch sent here can mix rows from several
						// products before it is cleared.
						if (productVariantChange.Count >= 100)
						{
							await SaveChangesAsync(productVariantChange).ConfigureAwait(true);
							productVariantChange.Clear();
						}
					}
					catch (Exception exception)
					{
						var errorMessage = "ImportProductVariantExceptionsAsync";
						// After the first failing row the entry is already removed, so a later
						// failing row of the same item lands here and is not requeued twice.
						if (!exceptionEntityList.Contains(tuple))
						{
							errorMessage += $" - Variant Product (ITEM_NO: {tuple?.Item1}) is already requeued or removed from The Exception Entity List.";
						}
						else if (tuple?.Item2 + 1 < 5)
						{
							// With count 3 the check gives 4 < 5 and a copy with count 4 is added;
							// with count 4 it gives 5, so the entry is dropped.
							exceptionEntityList.Add(Tuple.Create(tuple.Item1, tuple.Item2 + 1));
							errorMessage += $" - Exception Variant Product (ITEM_NO: {tuple.Item1}) failed to be sent to lorlaVel. retry count: {tuple.Item2 + 1}";
						}
						else
						{
							errorMessage += $" - Removing Variant Product (ITEM_NO: {tuple.Item1}) from The Exception Entity List as it has failed for the 5th time.";
						}
						// Tuple compares by value, so this removes the old entry and not the
						// requeued copy, whose count differs.
						exceptionEntityList.Remove(tuple);
						LogError(exception, errorMessage);
						_log.LogException(exception, errorMessage);
					}
				}
				// The item leaves the list once its changes are sent. If it failed, it now stays
				// only as the requeued copy with the higher count.
				sentTuples.Add(tuple);
			}

			// Sends the last partial batch.
			if (productVariantChange.Any())
			{
				await SaveChangesAsync(productVariantChange).ConfigureAwait(true);
			}

			// Entries already removed in the catch block are simply not found here.
			foreach (var sent in sentTuples)
			{
				exceptionEntityList.Remove(sent);
			}

			// The returned list is the caller's own list object, edited in place.
			return exceptionEntityList;
		}

		/// <summary>
		/// Collects child-product deletions for each listed item from its matrix rows and grid item
		/// codes, then sends them all in one save at the end.
		/// </summary>
		private async Task<IList<Tuple<string, int>>> ImportProductForDeletedProductsExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
		{
			_reportLine.Add(new ReportLine { Message = "** Importing IsVariant Product Delete Entity Exceptions from NCR CounterPoint **" });
			_log.LogInfo("###################### Importing IsVariant Product Delete Entity Exceptions from NCR CounterPoint ############################");
			Tuple<string, int> tuple = null;
			var productDBHelper = new ProductDBHelper();
			List<NCRProduct> ncrProductList = null;
			var finalProducts = new List<EntityChange<Product>>();
			var gridItemCodes = new List<GridItemCode>();
			var sentTuples = new List<Tuple<string, int>>();
			var strProdIds = exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'");
			var whrClause = string.Join(" OR ", strProdIds);
			ncrProductList = productDBHelper.GetNCRProducts(null, 0, whrClause);
			// Unlike the variant import, this count is of items found, not of matrix rows.
			string message = $"******** IsVariant Product Delete Exception imported Count = {ncrProductList?.Count()} ";
			_reportLine.Add(new ReportLine { Message = message });
			_log.LogInfo(message);
			foreach (var product in ncrProductList)
			{
				try
				{
					// The lookup sits before the skip check and inside the try, so a failure at
					// any step for the item reaches the retry logic.
					tuple = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));
					// As in the variant import, continue bypasses the sentTuples add, so skipped
					// items stay in the list.
					if (string.IsNullOrWhiteSpace(product.DIM_COD) || product.TRK_METH.Equals("N"))
					{
						continue;
					}
					var ncrProductMatrixList = productDBHelper.GetNCRProductMatrix(product.ITEM_NO);
					var lists = productDBHelper.GetGridItemCodes(product.ITEM_NO);
					// lists and items are the same object, so both list arguments passed below
					// name a single list.
					var items = lists;
					if (ncrProductMatrixList == null || ncrProductMatrixList.Count == 0)
					{
						// With no matrix rows, the grid codes go straight to DeleteChildProducts,
						// and its result replaces finalProducts.
						finalProducts = await DeleteChildProducts(finalProducts, lists, gridItemCodes).ConfigureAwait(true);
					}
					else
					{
						foreach (var ncrProductMatrix in ncrProductMatrixList)
						{
							// This uses the same blank and "*" filter as the variant import,
							// giving codes in the same format, such as SHIRT-RED-L.
							var strVariantCode = product.ITEM_NO ?? "";
							if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_1_UPR) && !ncrProductMatrix.DIM_1_UPR.Equals("*"))
							{
								strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_1_UPR}";
							}
							if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_2_UPR) && !ncrProductMatrix.DIM_2_UPR.Equals("*"))
							{
								strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_2_UPR}";
							}
							if (!string.IsNullOrWhiteSpace(ncrProductMatrix.DIM_3_UPR) && !ncrProductMatrix.DIM_3_UPR.Equals("*"))
							{
								strVariantCode = $"{strVariantCode}-{ncrProductMatrix.DIM_3_UPR}";
							}
							CreateDeletedChildProductList(lists, items, strVariantCode);
						}
						// This runs once per item, after every row's code has been passed to
						// CreateDeletedChildProductList.
						await ProcessForDeletedChildProduct(finalProducts, items, gridItemCodes).ConfigureAwait(true);
					}
					// On success the entry is dropped from the exception list once the changes are
					// sent.
					sentTuples.Add(tuple);
				}
				catch (Exception exception)
				{
					var logmessage = "ImportProductVariantExceptionsAsync";
					// There is no Contains check here; a null entry makes the comparison false and
					// takes the drop branch, count 3 is requeued as 4, and count 4 is dropped.
					if (tuple?.Item2 + 1 < 5)
					{
						exceptionEntityList.Add(Tuple.Create(tuple.Item1, tuple.Item2 + 1));
						logmessage += $" - Exception Variant Product (ITEM_NO: {tuple.Item1}) failed to be sent to lorlaVel. retry count: {tuple.Item2 + 1}";
					}
					else
					{
						logmessage += $" - Removing Variant Product (ITEM_NO: {tuple?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
					}
					// The old entry is removed in every branch, and the requeued copy survives
					// because its count differs.
					exceptionEntityList.Remove(tuple);
					LogError(exception, logmessage);
					_log.LogException(exception, logmessage);
				}
			}

			// Every collected deletion goes out in this one call, which is outside both try
			// blocks, so a failure here is not turned into retries.
			if (finalProducts.Any())
			{
				await SaveChangesAsync(finalProducts).ConfigureAwait(true);
			}

			// The entries of items that succeeded leave the list only after the save above.
			foreach (var sent in sentTuples)
			{
				exceptionEntityList.Remove(sent);
			}

			return exceptionEntityList;
		}
	}
}
