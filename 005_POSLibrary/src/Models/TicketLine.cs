/*
 * Holds one ticket line as strings: item number, description, category and subcategory, sold and
 * original quantity, sequence number, tax allocation, two price fields, three dimension values and
 * a ProductCode.
 */
namespace POSLibrary.Models
{
    public class TicketLine
    {
        public string DOC_ID { get; set; }

        public string PRC { get; set; }

        public string ITEM_NO { get; set; }

        public string PRC_1 { get; set; }

        public string DESCR { get; set; }

        public string CATEG_COD { get; set; }

        public string SUBCAT_COD { get; set; }

        public string QTY_SOLD { get; set; }

        public string ORIG_QTY { get; set; }

        public string LIN_SEQ_NO { get; set; }

        public string TAX_AMT_ALLOC { get; set; }

        public string DIM_1_UPR { get; set; }

        public string DIM_2_UPR { get; set; }

        public string DIM_3_UPR { get; set; }

        public string ProductCode { get; set; }
    }
}
