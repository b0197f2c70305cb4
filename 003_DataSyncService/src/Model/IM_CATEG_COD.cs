/*
 * Holds one category code, its description and its timestamp strings.
 */
namespace DataSyncService.Model
{
	public class IM_CATEG_COD
	{
		public string CATEG_COD { get; set; }

		public string DESCR { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string ROW_TS { get; set; }
	}
}
