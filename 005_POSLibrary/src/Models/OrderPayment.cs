/*
 * Holds one payment line of a ticket as strings: line type, pay code, description, amount in
 * tender and home currency, and card number.
 */
namespace POSLibrary.Models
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
