namespace DataSyncService.Model
{
    /// <summary>
    /// A stock row read for an adjustment: a grid cell's on-hand quantity or an IM_ADJ_HIST row.
    /// </summary>
    public class IMAdjustHistory
    {
        public string ITEM_NO { get; set; }
        public string LOC_ID { get; set; }
        public string DIM_1_UPR { get; set; }
        public string DIM_2_UPR { get; set; }
        public string DIM_3_UPR { get; set; }
        public string EVENT_NO { get; set; }
        public decimal QTY_ON_HND { get; set; }
    }
}
