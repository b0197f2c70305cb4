/*
 * Holds one barcode row for an ITEM_NO, with three dimension values and maintenance stamps, all as
 * strings.
 */
namespace DataSyncService.Model
{
    public class NCRProductMatrix
    {
        public string ITEM_NO { get; set; }
        public string BARCOD_ID { get; set; }
        public string DIM_1_UPR { get; set; }
        public string DIM_2_UPR { get; set; }
        public string DIM_3_UPR { get; set; }
        public string BARCOD { get; set; }
        public string UNIT { get; set; }
        public string LST_MAINT_DT { get; set; }
        public string LST_MAINT_USR_ID { get; set; }
        public string LST_LCK_DT { get; set; }
        public string ROW_TS { get; set; }
        /// <summary>
        /// SEQ_NO is a string, so sorting by it compares text and puts "10" before "9".
        /// </summary>
        public string SEQ_NO { get; set; }
    }
}
