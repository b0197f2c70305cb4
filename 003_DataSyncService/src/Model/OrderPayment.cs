/*
 * Holds one payment line as strings, carrying DOC_ID and TKT_NO as OrderLine does, and AMT stays
 * text until something parses it.
 */
namespace DataSyncService.Model
{
    public class OrderPayment
    {
        public string DOC_ID { get; set; }
        public string TKT_NO { get; set; }
        public string PMT_LIN_TYP { get; set; }
        public string PAY_COD { get; set; }
        public string DESCR { get; set; }
        public string AMT { get; set; }
        public string HOME_CURNCY_AMT { get; set; }
        public string CARD_NO { get; set; }
    }
}
