/*
 * Holds an item's HTML description with its maintenance stamp, referenced from Item.
 */
namespace DataSyncService.Model
{
	public class ECItemDescription
	{
		public string ITEM_NO { get; set; }

		public string HTML_DESCR { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string LST_MAINT_USR_ID { get; set; }
	}
}
