/*
 * Holds one item's inventory figures paired with LOC_ID as plain settable properties, plus an
 * untyped IM_INV_CELL list. It has no behaviour, so every quantity is just what was assigned. The
 * quantities are decimal, while LST_COST and GL_VAL are double, so mixing them in arithmetic needs
 * a cast.
 */
using System.Collections.Generic;

namespace DataSyncService.Model
{
	public class Iminv
	{
		public string ITEM_NO { get; set; }

		public string LOC_ID { get; set; }

		public decimal MIN_QTY { get; set; }

		public decimal MAX_QTY { get; set; }

		public decimal QTY_COMMIT { get; set; }

		public decimal QTY_ON_HND { get; set; }

		public decimal QTY_ON_PO { get; set; }

		public decimal QTY_ON_BO { get; set; }

		public decimal QTY_ON_XFER_OUT { get; set; }

		public decimal QTY_ON_XFER_IN { get; set; }

		public double LST_COST { get; set; }

		public decimal COST_OF_SLS_PCT { get; set; }

		public string FST_RECV_DAT { get; set; }

		public string LST_RECV_DAT { get; set; }

		public string FST_SAL_DAT { get; set; }

		public string LST_SAL_DAT { get; set; }

		public string LST_CNT_DAT { get; set; }

		public string LST_ORD_DAT { get; set; }

		public string NXT_EXPECTD_PO { get; set; }

		public double GL_VAL { get; set; }

		public string LST_MAINT_DT { get; set; }

		public string LST_MAINT_USR_ID { get; set; }

		public string LST_LCK_DT { get; set; }

		public decimal QTY_ON_ORD { get; set; }

		public decimal QTY_ON_LWY { get; set; }

		public decimal QTY_ON_SO { get; set; }

		public string ROW_TS { get; set; }

		/// <summary>
		/// NET_QTY and QTY_AVAIL are stored rather than computed from QTY_ON_HND, QTY_COMMIT or the
		/// other quantities. If only some fields are updated, they can disagree with those
		/// quantities.
		/// </summary>
		public decimal NET_QTY { get; set; }

		public decimal QTY_AVAIL { get; set; }

		/// <summary>
		/// The STK_STAT_PER_ fields are free strings with no tie to the quantity they name.
		/// </summary>
		public string STK_STAT_PER_QTY_ON_HND { get; set; }

		public string STK_STAT_PER_QTY_AVAIL { get; set; }

		public string STK_STAT_PER_NET_QTY { get; set; }

		public decimal RS_STAT { get; set; }

		public decimal DROPSHIP_QTY_ON_CUST_ORD { get; set; }

		public decimal DROPSHIP_QTY_ON_PO { get; set; }

		/// <summary>
		/// This list is null until assigned and holds untyped elements.
		/// </summary>
		public List<object> IM_INV_CELL { get; set; }
	}
}
