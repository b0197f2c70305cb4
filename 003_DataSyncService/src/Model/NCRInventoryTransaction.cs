/*
 * Wraps a list of Iminv values under IM_INV together with an error code string.
 */
namespace DataSyncService.Model
{
    public class NCRInventoryTransaction
    {
        public System.Collections.Generic.List<Iminv> IM_INV { get; set; }
        public string ErrorCode { get; set; }
    }
}
