/*
 * Holds one customer record as a flat set of auto-properties, with three child collections typed
 * as lists of object. The class has no logic, so every value is stored exactly as assigned, and
 * NCRCustomers gathers instances of it into a list beside an error code. Text, codes, flags and
 * dates are strings, balances and DISC_PCT are doubles, and counts, periods and loyalty points are
 * ints.
 */
namespace DataSyncService.Model
{
    /// <summary>
    /// No property is computed from another and no setter checks its input, so related fields stay
    /// consistent only if whoever fills the object sets them that way. Unset strings and lists read
    /// as null, and unset doubles and ints read as 0.
    /// </summary>
    public class NCRCustomer
    {
        public string CUST_NO { get; set; }
        public string NAM { get; set; }
        /// <summary>
        /// NAM_UPR is separate from NAM and nothing here keeps them in step, so code that changes
        /// NAM and relies on NAM_UPR must set both; FST_NAM_UPR and LST_NAM_UPR work the same way.
        /// </summary>
        public string NAM_UPR { get; set; }
        public string FST_NAM { get; set; }
        public string FST_NAM_UPR { get; set; }
        public string LST_NAM { get; set; }
        public string LST_NAM_UPR { get; set; }
        public string SALUTATION { get; set; }
        public string CUST_TYP { get; set; }
        public string ADRS_1 { get; set; }
        public string ADRS_2 { get; set; }
        public string CITY { get; set; }
        public string STATE { get; set; }
        public string ZIP_COD { get; set; }
        public string PHONE_1 { get; set; }
        public string PROMPT_NAM_ADRS { get; set; }
        public string SLS_REP { get; set; }
        public string CATEG_COD { get; set; }
        public string SHIP_VIA_COD { get; set; }
        public string SHIP_ZONE_COD { get; set; }
        public string STR_ID { get; set; }
        public string STMNT_COD { get; set; }
        public string TAX_COD { get; set; }
        public string TERMS_COD { get; set; }
        /// <summary>
        /// Flag-like values such as ALLOW_AR_CHRG, ALLOW_TKTS and NO_CR_LIM are strings, not bools,
        /// so any test on them depends on the exact text received, including its case.
        /// </summary>
        public string ALLOW_AR_CHRG { get; set; }
        public string ALLOW_TKTS { get; set; }
        public string NO_CR_LIM { get; set; }
        public string CR_RATE { get; set; }
        public string NO_MAX_CHK_AMT { get; set; }
        /// <summary>
        /// The balances are double, a binary floating type, so amounts such as 0.1 are not held
        /// exactly and sums can differ slightly from a decimal total; NCRInvProduct uses decimal
        /// for its amounts instead.
        /// </summary>
        public double UNPSTD_BAL { get; set; }
        public string BAL_METH { get; set; }
        public string AR_ACCT_NO { get; set; }
        public double BAL { get; set; }
        public double ORD_BAL { get; set; }
        public int NO_OF_ORDS { get; set; }
        public string USE_ORD_SHIP_TO { get; set; }
        public string ALLOW_ORDS { get; set; }
        /// <summary>
        /// Dates such as LST_AGE_DAT are strings, so no parsing or format check happens here, and
        /// an empty or malformed date passes through unchanged.
        /// </summary>
        public string LST_AGE_DAT { get; set; }
        public double LST_AGE_BAL { get; set; }
        public double LST_AGE_BAL_1 { get; set; }
        public double LST_AGE_BAL_2 { get; set; }
        public double LST_AGE_BAL_3 { get; set; }
        public double LST_AGE_BAL_4 { get; set; }
        public double LST_AGE_BAL_5 { get; set; }
        /// <summary>
        /// LST_AGE_BAL_2_5 is its own stored value, not a sum taken from LST_AGE_BAL_2 through
        /// LST_AGE_BAL_5: with those set to 10, 20, 0 and 5, it still reads whatever was assigned,
        /// or 0 if nothing was. The _3_5 and _4_5 values and the LST_STMNT_BAL group behave the
        /// same way.
        /// </summary>
        public double LST_AGE_BAL_2_5 { get; set; }
        public double LST_AGE_BAL_3_5 { get; set; }
        public double LST_AGE_BAL_4_5 { get; set; }
        public double LST_AGE_BAL_OPN { get; set; }
        public string LST_AGE_FUTR_DOCS { get; set; }
        public string LST_AGE_METH { get; set; }
        public string LST_AGE_AS_OF_DAT { get; set; }
        public string LST_AGE_CUTOFF_DAT { get; set; }
        /// <summary>
        /// These ints default to 0, so a period limit that was never supplied cannot be told apart
        /// from a real 0.
        /// </summary>
        public int LST_AGE_MAX_PRD_1 { get; set; }
        public int LST_AGE_MAX_PRD_2 { get; set; }
        public int LST_AGE_MAX_PRD_3 { get; set; }
        public int LST_AGE_MAX_PRD_4 { get; set; }
        public int LST_AGE_NO_OF_PRDS { get; set; }
        public string LST_AGE_NO_CUTOFF { get; set; }
        public double LST_AGE_PAST_CUTOFF { get; set; }
        public string LST_AGE_NON_STD { get; set; }
        public string LST_STMNT_DAT { get; set; }
        public double LST_STMNT_BAL { get; set; }
        public double LST_STMNT_BAL_1 { get; set; }
        public double LST_STMNT_BAL_2 { get; set; }
        public double LST_STMNT_BAL_3 { get; set; }
        public double LST_STMNT_BAL_4 { get; set; }
        public double LST_STMNT_BAL_5 { get; set; }
        public double LST_STMNT_BAL_2_5 { get; set; }
        public double LST_STMNT_BAL_3_5 { get; set; }
        public double LST_STMNT_BAL_4_5 { get; set; }
        public double LST_STMNT_BAL_OPN { get; set; }
        public string LST_STMNT_METH { get; set; }
        public string LST_STMNT_BEG_DAT { get; set; }
        public string LST_STMNT_END_DAT { get; set; }
        public int LST_STMNT_MAX_PRD_1 { get; set; }
        public int LST_STMNT_MAX_PRD_2 { get; set; }
        public int LST_STMNT_MAX_PRD_3 { get; set; }
        public int LST_STMNT_MAX_PRD_4 { get; set; }
        public int LST_STMNT_NO_OF_PRDS { get; set; }
        public string FST_SAL_DAT { get; set; }
        public string LST_SAL_DAT { get; set; }
        public double LST_SAL_AMT { get; set; }
        public string LST_PMT_DAT { get; set; }
        public double LST_PMT_AMT { get; set; }
        public string LST_MAINT_DT { get; set; }
        public string LST_MAINT_USR_ID { get; set; }
        public string LST_LCK_DT { get; set; }
        public string WRK_STMNT_ACTIV { get; set; }
        public double LWY_BAL { get; set; }
        public int NO_OF_LWYS { get; set; }
        public string USE_LWY_SHIP_TO { get; set; }
        public string ALLOW_LWYS { get; set; }
        public string IS_ECOMM_CUST { get; set; }
        public double DISC_PCT { get; set; }
        public string ECOMM_NXT_PUB_UPDT { get; set; }
        public string ECOMM_NXT_PUB_FULL { get; set; }
        public string ECOMM_LST_PUB_TYP { get; set; }
        public string ECOMM_CREATED_CUST { get; set; }
        public string ECOMM_LST_IMP_TYP { get; set; }
        public string PROMPT_FOR_CUSTOM_FLDS { get; set; }
        public string LOY_PGM_COD { get; set; }
        /// <summary>
        /// Point totals are int, so they hold whole numbers from -2,147,483,648 to 2,147,483,647,
        /// and nothing here ties LOY_PTS_BAL to TOT_LOY_PTS_EARND, TOT_LOY_PTS_RDM or
        /// TOT_LOY_PTS_ADJ.
        /// </summary>
        public int LOY_PTS_BAL { get; set; }
        public int TOT_LOY_PTS_EARND { get; set; }
        public int TOT_LOY_PTS_RDM { get; set; }
        public int TOT_LOY_PTS_ADJ { get; set; }
        public string LST_LOY_EARN_TKT_DAT { get; set; }
        public string LST_LOY_EARN_TKT_TIM { get; set; }
        public int LST_LOY_PTS_EARN { get; set; }
        public string LST_LOY_EARN_TKT_NO { get; set; }
        public int LST_LOY_PTS_RDM { get; set; }
        public string LST_LOY_ADJ_DAT { get; set; }
        public int LST_LOY_PTS_ADJ { get; set; }
        public string LOY_CARD_NO { get; set; }
        public string FCH_COD { get; set; }
        public string REQ_PO_NO { get; set; }
        public string RS_UTC_DT { get; set; }
        public string ROW_TS { get; set; }
        public string CUST_NAM_TYP { get; set; }
        public string CUST_FST_LST_NAM { get; set; }
        public string LST_LOY_EARN_TKT_DT { get; set; }
        public string EMAIL_STATEMENT { get; set; }
        /// <summary>
        /// RS_STAT is an int here, while SubCategory declares its RS_STAT as decimal, so copying a
        /// value between them needs a conversion.
        /// </summary>
        public int RS_STAT { get; set; }
        public string INCLUDE_IN_MARKETING_MAILOUTS { get; set; }
        public string RPT_EMAIL { get; set; }
        /// <summary>
        /// Elements of these lists have the static type object and no fixed shape, so consumers
        /// must cast or inspect each item, and each list stays null until something assigns it.
        /// </summary>
        public System.Collections.Generic.List<object> AR_CUST_NOTE { get; set; }
        public System.Collections.Generic.List<object> AR_SHIP_ADRS { get; set; }
        public System.Collections.Generic.List<object> AR_CUST_CARDS { get; set; }
        public string MARKETING_MAILOUT_OPT_IN_DAT { get; set; }
        public string LST_AGE_EVENT_NO { get; set; }
        public string COMMNT { get; set; }
        public string CNTRY { get; set; }
        public string EMAIL_ADRS_1 { get; set; }
        public string EMAIL_ADRS_2 { get; set; }
        public string MBL_PHONE_1 { get; set; }
        public string MBL_PHONE_2 { get; set; }
        public string FAX_1 { get; set; }
        public string FAX_2 { get; set; }
        public string PHONE_2 { get; set; }
    }
}
