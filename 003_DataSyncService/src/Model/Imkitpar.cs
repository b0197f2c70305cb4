/*
 * Holds an item's kit settings as strings, attached to Item through IM_KIT_PAR.
 */
namespace DataSyncService.Model
{
	public class Imkitpar
	{
		public string ITEM_NO { get; set; }

		public string KIT_TYP { get; set; }

		public string INCL_PAR { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string LST_MAINT_USR_ID { get; set; }
	}
}
