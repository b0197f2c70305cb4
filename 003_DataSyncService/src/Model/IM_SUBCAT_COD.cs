/*
 * Holds a subcategory code, its parent category code, a description and its timestamps.
 */
namespace DataSyncService.Model
{
	public class IM_SUBCAT_COD
	{
		public string SUBCAT_COD { get; set; }

		public string CATEG_COD { get; set; }

		public string DESCR { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string ROW_TS { get; set; }
	}
}
