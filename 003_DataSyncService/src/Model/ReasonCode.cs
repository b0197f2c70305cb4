/*
 * Holds one reason code with its description, its VAL_ settings and maintenance stamps, all as
 * strings, so the VAL_ values are text rather than bools.
 */
namespace DataSyncService.Model
{
    public class ReasonCode
    {
        public string REAS_COD { get; set; }
        public string DESCR { get; set; }
        public string VAL_RET { get; set; }
        public string VAL_PRC_CHNG { get; set; }
        public string VAL_VOID_COMP_TKT { get; set; }
        public string VAL_TKT_TAX_OVRD { get; set; }
        public string VAL_SCRAP_INV { get; set; }
        public string ROW_TS { get; set; }
        public string LST_MAINT_DT { get; set; }
    }
}
