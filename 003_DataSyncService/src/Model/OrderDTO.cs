/*
 * Holds one ticket header as flat properties: a Guid under lorlaVelCartUid plus string
 * identifiers, codes and totals.
 */
namespace DataSyncService.Model
{
    public class OrderDTO
    {
        public System.Guid lorlaVelCartUid { get; set; }
        public string DOC_ID { get; set; }
        public string STR_ID { get; set; }
        public string EVENT_NO { get; set; }
        public string STA_ID { get; set; }
        public string TKT_NO { get; set; }
        public string DOC_GUID { get; set; }
        /// <summary>
        /// TKT_DT is a string here, while OrderHistDTO keeps it as a nullable DateTime, so copying
        /// between the two needs a parse.
        /// </summary>
        public string TKT_DT { get; set; }
        public string DOC_TYP { get; set; }
        public string DRW_ID { get; set; }
        public string USR_ID { get; set; }
        public string STK_LOC_ID { get; set; }
        public string CUST_NO { get; set; }
        /// <summary>
        /// Totals such as SUB_TOT, TAX_AMT and TOT are all strings, and nothing here checks that
        /// they agree with one another.
        /// </summary>
        public string SAL_LIN_TOT { get; set; }
        public string SUB_TOT { get; set; }
        public string TOT_EXT_COST { get; set; }
        public string TAX_AMT { get; set; }
        public string TOT_TND { get; set; }
        public string TOT { get; set; }
        public string TOT_LIN_DISC { get; set; }
    }
}
