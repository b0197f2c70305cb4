/*
 * Carries a line's identifiers, item details, quantities, prices and tax allocations, all as
 * strings with no logic attached.
 */
namespace DataSyncService.Model
{
    /// <summary>
    /// One ticket line, tied to its header through DOC_ID.
    /// </summary>
    public class OrderLine
    {
        /// <summary>
        /// LIN_SEQ_NO is text, so ordering lines by it compares characters and puts "10" before
        /// "2".
        /// </summary>
        public string DOC_ID { get; set; }
        public string LIN_SEQ_NO { get; set; }
        public string EVENT_NO { get; set; }
        public string STR_ID { get; set; }
        public string TKT_NO { get; set; }
        public string LIN_TYP { get; set; }
        public string ITEM_NO { get; set; }
        public string STK_LOC_ID { get; set; }
        public string DESCR { get; set; }
        public string CATEG_COD { get; set; }
        public string SUBCAT_COD { get; set; }
        public string ITEM_TYP { get; set; }
        public string IS_TXBL { get; set; }
        public string TAX_AMT_ALLOC { get; set; }
        public string NORM_TAX_AMT_ALLOC { get; set; }
        /// <summary>
        /// QTY_SOLD, PRC, EXT_PRC and CALC_EXT_PRC are independent strings. Nothing here computes
        /// one from another, so with QTY_SOLD "2" and PRC "4.50" each still holds only the text it
        /// was given.
        /// </summary>
        public string QTY_SOLD { get; set; }
        public string PRC { get; set; }
        public string EXT_PRC { get; set; }
        public string IS_DISCNTBL { get; set; }
        public string CALC_EXT_PRC { get; set; }
        public string DIM_1_UPR { get; set; }
        public string DIM_2_UPR { get; set; }
        public string DIM_3_UPR { get; set; }
    }
}
