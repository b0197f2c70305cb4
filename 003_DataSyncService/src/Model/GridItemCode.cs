namespace DataSyncService.Model
{
    /// <summary>
    /// One lorlaVelGridItemsCodes row: a variant code recorded for a gridded item.
    /// </summary>
    public class GridItemCode
    {
        public string ItemNumber { get; set; }
        public string ProductVariantCode { get; set; }
        public string Dim1 { get; set; }
        public string Dim2 { get; set; }
        public string Dim3 { get; set; }
    }
}
