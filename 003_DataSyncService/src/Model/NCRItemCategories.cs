/*
 * Wraps a list of ItemCategory values together with an error code string.
 */
namespace DataSyncService.Model
{
    public class NCRItemCategories
    {
        public System.Collections.Generic.List<ItemCategory> ItemCategories { get; set; }
        public string ErrorCode { get; set; }
    }
}
