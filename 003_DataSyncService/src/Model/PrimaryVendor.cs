/*
 * Holds one vendor row, or one deleted-vendor row, as strings named after their columns. Nothing
 * is parsed or validated, so dates and timestamps stay text, and an unset property is null.
 */
namespace DataSyncService.Model
{
    /// <summary>
    /// One PO_VEND row (or RS_DEL_PO_VEND, where LST_MAINT_DT holds the deletion time).
    /// </summary>
    public class PrimaryVendor
    {
        /// <summary>
        /// Vendor number; the other columns of the row describe this vendor.
        /// </summary>
        public string VEND_NO { get; set; }
        public string NAM { get; set; }
        public string FST_NAM { get; set; }
        public string LST_NAM { get; set; }
        public string SALUTATION { get; set; }
        public string ADRS_1 { get; set; }
        public string ADRS_2 { get; set; }
        public string CITY { get; set; }
        public string STATE { get; set; }
        public string ZIP_COD { get; set; }
        public string CNTRY { get; set; }
        public string PHONE_1 { get; set; }
        public string PHONE_2 { get; set; }
        public string FAX_1 { get; set; }
        public string FAX_2 { get; set; }
        public string CONTCT_1 { get; set; }
        public string CONTCT_2 { get; set; }
        public string EMAIL_ADRS_1 { get; set; }
        public string EMAIL_ADRS_2 { get; set; }
        public string CATEG_COD { get; set; }
        public string VEND_ACCT_NO { get; set; }
        public string TERMS_COD { get; set; }
        /// <summary>
        /// Kept as a string, not a DateTime, so deletion times must be parsed before they can be
        /// ordered as times.
        /// </summary>
        public string LST_MAINT_DT { get; set; }
        public string ROW_TS { get; set; }
    }
}
