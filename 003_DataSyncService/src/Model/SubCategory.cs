/*
 * Holds one subcategory record with SUBCAT_COD and CATEG_COD. DESCR_UPR is set separately from
 * DESCR, and RS_STAT is a decimal.
 */
namespace DataSyncService.Model
{
    public class SubCategory
    {
        public string SUBCAT_COD { get; set; }
        public string CATEG_COD { get; set; }
        public string DESCR { get; set; }
        public string DESCR_UPR { get; set; }
        public string LST_MAINT_DT { get; set; }
        public string LST_MAINT_USR_ID { get; set; }
        public decimal RS_STAT { get; set; }
    }
}
