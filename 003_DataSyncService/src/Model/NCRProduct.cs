/*
 * Holds one product record as string properties only, with no logic and no checks on any value.
 */
namespace DataSyncService.Model
{
    public class NCRProduct
    {
        public string ITEM_NO { get; set; }
        public string DESCR { get; set; }
        public string GRID_DIM_1_TAG { get; set; }
        public string GRID_DIM_2_TAG { get; set; }
        public string GRID_DIM_3_TAG { get; set; }
        public string DIM_COD { get; set; }
        public string DIM_COD_LABEL { get; set; }
        /// <summary>
        /// DIM_COUNT is a string and is not checked against how many of GRID_DIM_1_TAG to
        /// GRID_DIM_3_TAG are set.
        /// </summary>
        public string DIM_COUNT { get; set; }
        public string LST_MAINT_DT { get; set; }
        public string ROW_TS { get; set; }
        public string DELETE_DT { get; set; }
        public string LONG_DESCR { get; set; }
        public string CATEG_COD { get; set; }
        public string SUBCAT_COD { get; set; }
        /// <summary>
        /// PRC_1, LST_COST and QTY_ON_HND are strings here, unlike the decimal fields of the same
        /// names in NCRInvProduct, so using them as numbers needs a parse that can fail on empty or
        /// non-numeric text.
        /// </summary>
        public string PRC_1 { get; set; }
        public string TRK_METH { get; set; }
        public string IS_ECOMM_ITEM { get; set; }
        public string IS_TXBL { get; set; }
        public string IS_DISCNTBL { get; set; }
        public string STAT { get; set; }
        public string ADDL_DESCR_1 { get; set; }
        public string ADDL_DESCR_2 { get; set; }
        public string ADDL_DESCR_3 { get; set; }
        public string STK_UNIT { get; set; }
        public string LST_COST { get; set; }
        public string ITEM_VEND_NO { get; set; }
        public string PREF_UNIT_WEIGHT { get; set; }
        public string PREF_UNIT_NAM { get; set; }
        public string PREF_UNIT_NUMER { get; set; }
        public string IS_WEIGHED { get; set; }
        public string QTY_ON_HND { get; set; }
        public string ITEM_TYP { get; set; }
    }
}
