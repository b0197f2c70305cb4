/*
 * Wraps a list of Item values under Items together with an error code string.
 */
namespace DataSyncService.Model
{
    public class NCRProducts
    {
        public System.Collections.Generic.List<Item> Items { get; set; }
        public string ErrorCode { get; set; }
    }
}
