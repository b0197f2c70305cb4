/*
 * Holds one item's stock figures for a LOC_ID, with quantity, costs and prices as decimal so they
 * keep exact decimal digits, unlike the string fields of the same names in NCRProduct.
 */
namespace DataSyncService.Model
{
    public class NCRInvProduct
    {
        public string DESCR { get; set; }
        public string ITEM_NO { get; set; }
        public string LOC_ID { get; set; }
        public decimal QTY_ON_HND { get; set; }
        public decimal AVG_COST { get; set; }
        public decimal LST_COST { get; set; }
        public string ITEM_VEND_NO { get; set; }
        public string CATEG_COD { get; set; }
        public string SUBCAT_COD { get; set; }
        public decimal UNIT_RETL_VAL { get; set; }
        public decimal PRC_1 { get; set; }
    }
}
