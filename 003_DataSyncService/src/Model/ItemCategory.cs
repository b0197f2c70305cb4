/*
 * Holds one item category with its profit targets and a nested subcategory list.
 */
using System.Collections.Generic;

namespace DataSyncService.Model
{
	public class ItemCategory
	{
		public string CATEG_COD { get; set; }

		public string DESCR { get; set; }

		public string DESCR_UPR { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string LST_MAINT_USR_ID { get; set; }

		public decimal MIN_PFT_PCT { get; set; }

		public string RS_UTC_DT { get; set; }

		public decimal TRGT_PFT_PCT { get; set; }

		public decimal RS_STAT { get; set; }

		/// <summary>
		/// The element type is SubCategory, not the IM_SUBCAT_COD class in this namespace. The list
		/// is null until assigned.
		/// </summary>
		public List<SubCategory> IM_SUBCAT_COD { get; set; }
	}
}
