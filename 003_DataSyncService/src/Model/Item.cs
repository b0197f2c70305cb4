/*
 * Holds one item record as flat get/set properties, with nested kit, description and untyped list
 * members. Nothing is computed or validated here, so uppercase copies, combined codes and prices
 * keep whatever values the filling code assigned. Numeric types vary: prices use double, decimal
 * or nullable types, and some counts are int. Nullable members distinguish an absent value from
 * zero, while the non-nullable ones default to 0 when unset.
 */
using System.Collections.Generic;

namespace DataSyncService.Model
{
	public class Item
	{
		public string ITEM_NO { get; set; }

		public string DESCR { get; set; }

		/// <summary>
		/// DESCR_UPR, LONG_DESCR_UPR and the GRID_DIM_*_TAG_UPR fields are independent of their
		/// source fields, so changing DESCR does not update DESCR_UPR.
		/// </summary>
		public string DESCR_UPR { get; set; }

		public string LONG_DESCR { get; set; }

		public string LONG_DESCR_UPR { get; set; }

		public string SHORT_DESCR { get; set; }

		public string ADDL_DESCR_1 { get; set; }

		public string ADDL_DESCR_2 { get; set; }

		public string ADDL_DESCR_3 { get; set; }

		public string ITEM_TYP { get; set; }

		public string CATEG_COD { get; set; }

		public string SUBCAT_COD { get; set; }

		public string ACCT_COD { get; set; }

		public string TRK_METH { get; set; }

		public string STAT { get; set; }

		public string IS_TXBL { get; set; }

		/// <summary>
		/// QTY_DECS and PRC_DECS are plain ints with no range check, so any value, including a
		/// negative one, is accepted.
		/// </summary>
		public int QTY_DECS { get; set; }

		public int PRC_DECS { get; set; }

		public string STK_UNIT { get; set; }

		public string IS_WEIGHED { get; set; }

		public string PREF_UNIT { get; set; }

		public string PROMPT_FOR_PRC { get; set; }

		public string PROMPT_FOR_COST { get; set; }

		public string PROMPT_FOR_DESCR { get; set; }

		public string WARR_UNIT_1 { get; set; }

		public string WARR_UNIT_2 { get; set; }

		public string SER_NO_REQ_FOR_SAL { get; set; }

		public int GRID_ENT_1 { get; set; }

		public int GRID_ENT_2 { get; set; }

		public int GRID_ENT_3 { get; set; }

		/// <summary>
		/// PRC_1 and REG_PRC are double, while ALT_1_REG_PRC and ALT_2_REG_PRC further down are
		/// decimal?, so comparing a base price with an alternate one needs a conversion.
		/// </summary>
		public double PRC_1 { get; set; }

		public string BARCOD { get; set; }

		public string IS_ECOMM_ITEM { get; set; }

		public string ECOMM_LST_PUB_STAT { get; set; }

		public string ECOMM_TXBL_1 { get; set; }

		public string ECOMM_TXBL_2 { get; set; }

		public string ECOMM_TXBL_3 { get; set; }

		public string ECOMM_NEW { get; set; }

		public string ECOMM_ON_SPECL { get; set; }

		public string ECOMM_CHRG_FRT { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string LST_MAINT_USR_ID { get; set; }

		public string LST_LCK_DT { get; set; }

		public decimal DFLT_COST_OF_SLS_PCT { get; set; }

		public double REG_PRC { get; set; }

		public double LST_COST { get; set; }

		public string IS_FOOD_STMP_ITEM { get; set; }

		public string PROMPT_FOR_UNIT { get; set; }

		public string PROMPT_FOR_CUSTOM_FLDS { get; set; }

		public string IS_ADM_TKT { get; set; }

		public string IS_BOM_PAR { get; set; }

		public string IS_KIT_PAR { get; set; }

		/// <summary>
		/// CATEG_SUBCAT is stored separately from CATEG_COD and SUBCAT_COD, so nothing keeps it in
		/// step when either code changes.
		/// </summary>
		public string CATEG_SUBCAT { get; set; }

		public int DIM_COUNT { get; set; }

		public decimal PREF_UNIT_DENOM { get; set; }

		public string PREF_UNIT_NAM { get; set; }

		public decimal PREF_UNIT_NUMER { get; set; }

		public double PREF_UNIT_PRC_1 { get; set; }

		public double PREF_UNIT_REG_PRC { get; set; }

		public string ITEM_IS_MISC { get; set; }

		public string BARCOD_3_OF_9 { get; set; }

		public string IS_DISCNTBL { get; set; }

		public string ECOMM_DISC_ON_SAL { get; set; }

		public string ECOMM_ITEM_IS_DISCNTBL { get; set; }

		/// <summary>
		/// RS_STAT is int here, unlike the decimal RS_STAT on ARCustomer, Iminv and ItemCategory.
		/// </summary>
		public int RS_STAT { get; set; }

		/// <summary>
		/// These five lists are untyped and null until assigned, so callers must check for null and
		/// cast the elements.
		/// </summary>
		public List<object> IM_ITEM_NOTE { get; set; }

		public List<object> IM_GRID_DIM_1 { get; set; }

		public List<object> IM_GRID_DIM_2 { get; set; }

		public List<object> IM_GRID_DIM_3 { get; set; }

		public List<object> IM_KIT_COMP { get; set; }

		public string RS_UTC_DT { get; set; }

		/// <summary>
		/// These nested objects are null when absent, so reading IM_KIT_PAR.KIT_TYP or
		/// EC_ITEM_DESCR.HTML_DESCR needs a null check first.
		/// </summary>
		public Imkitpar IM_KIT_PAR { get; set; }

		public string ITEM_VEND_NO { get; set; }

		public string GRID_DIM_1_TAG { get; set; }

		public string GRID_DIM_2_TAG { get; set; }

		public string GRID_DIM_1_TAG_UPR { get; set; }

		public string GRID_DIM_2_TAG_UPR { get; set; }

		public string VEND_ITEM_NO { get; set; }

		public string LST_RECV_DAT { get; set; }

		public string DIM_COD { get; set; }

		public string DIM_COD_LABEL { get; set; }

		public string ALT_1_UNIT { get; set; }

		/// <summary>
		/// The two alternate units use different types: ALT_1 numerator and denominator are
		/// decimal?, while ALT_2's are int?, so a fractional ALT_2 ratio cannot be stored. A null
		/// denominator means "absent", but a zero one is still accepted, and dividing by it would
		/// fail.
		/// </summary>
		public decimal? ALT_1_NUMER { get; set; }

		public decimal? ALT_1_DENOM { get; set; }

		public double? ALT_1_PRC_1 { get; set; }

		public string ALT_2_UNIT { get; set; }

		public int? ALT_2_NUMER { get; set; }

		public int? ALT_2_DENOM { get; set; }

		public double? ALT_2_PRC_1 { get; set; }

		public string ATTR_COD_1 { get; set; }

		public string ATTR_COD_2 { get; set; }

		public string STAT_DAT { get; set; }

		public string MIX_MATCH_COD { get; set; }

		public ECItemDescription EC_ITEM_DESCR { get; set; }

		public string ECOMM_NEW_UNTIL { get; set; }

		public string LBL_COD { get; set; }

		public string PS_PROMPT_COD_1 { get; set; }

		public decimal? ALT_1_REG_PRC { get; set; }

		public decimal? ALT_2_REG_PRC { get; set; }

		public string TARE_COD { get; set; }

		public string CELL_BARCOD_PRE { get; set; }

		/// <summary>
		/// NXT_CELL_BARCOD_NO is nullable, so null means "not set" and is distinct from 0.
		/// </summary>
		public decimal? NXT_CELL_BARCOD_NO { get; set; }

		public string GRID_DIM_3_TAG { get; set; }

		public string GRID_DIM_3_TAG_UPR { get; set; }
	}
}
