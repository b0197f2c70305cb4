namespace DataSyncService.Model
{
    /// <summary>
    /// Stock of one grid cell (IM_INV_CELL) of an item at a location.
    /// </summary>
    public class MatrixInventory
    {
        public string ITEM_NO { get; set; }
        public string LOC_ID { get; set; }
        public string DIM_1_UPR { get; set; }
        public string DIM_2_UPR { get; set; }
        public string DIM_3_UPR { get; set; }
        public string QTY_AVAIL { get; set; }
    }
}
