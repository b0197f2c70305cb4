/*
 * Defines a nested document shape. PS_DOC_HDR holds six string identifiers and four lists, one
 * each of PSDOCNOTE, PSDOCLIN, PSDOCPMT and PSDOCTAX, and each PSDOCPMT can carry one
 * PSDOCPMTCRCARD. None of these classes has logic, and any list or card that is never assigned
 * stays null.
 */
namespace DataSyncService.Model
{
    public class PSDOCNOTE
    {
        public string NOTE_ID { get; set; }
        public string NOTE { get; set; }
    }
    
    public class PSDOCLIN
    {
        public string LIN_TYP { get; set; }
        public string ITEM_NO { get; set; }
        public string PRC { get; set; }
        public string USR_ENTD_PRC { get; set; }
        public string QTY_SOLD { get; set; }
    }
    
    public class PSDOCPMTCRCARD
    {
        public string CR_CARD_NO { get; set; }
        public string CR_CARD_NAM { get; set; }
        public string AVS_ZIP_COD { get; set; }
        /// <summary>
        /// CR_CARD_EXP_DAT is a plain string, so its format is not checked here.
        /// </summary>
        public string CR_CARD_EXP_DAT { get; set; }
    }

    public class PSDOCPMT
    {
        public string PAY_COD { get; set; }
        /// <summary>
        /// FINAL_PMT is a string rather than a bool, so how it is read depends on the text that
        /// producer and consumer agree on.
        /// </summary>
        public string FINAL_PMT { get; set; }
        /// <summary>
        /// AMT is the one decimal in this file, and every other amount, including PSDOCLIN.PRC and
        /// the PSDOCTAX values, is a string.
        /// </summary>
        public decimal AMT { get; set; }
        public PSDOCPMTCRCARD PS_DOC_PMT_CR_CARD { get; set; }
    }
    
    public class PSDOCTAX
    {
        public string AUTH_COD { get; set; }
        public string RUL_COD { get; set; }
        public string TAX_DOC_PART { get; set; }
        public string LIN_AMT { get; set; }
        public string TXBL_LIN_AMT { get; set; }
        public string TXBL_QTY { get; set; }
        public string TAX_AMT { get; set; }
        public string TOT_TXBL_AMT { get; set; }
    }
    
    public class PS_DOC_HDR
    {
        public string STR_ID { get; set; }
        public string STA_ID { get; set; }
        public string DRW_ID { get; set; }
        public string TKT_TYP { get; set; }
        public string DOC_TYP { get; set; }
        public string USR_ID { get; set; }
        public System.Collections.Generic.List<PSDOCNOTE> PS_DOC_NOTE { get; set; }
        public System.Collections.Generic.List<PSDOCLIN> PS_DOC_LIN { get; set; }
        public System.Collections.Generic.List<PSDOCPMT> PS_DOC_PMT { get; set; }
        public System.Collections.Generic.List<PSDOCTAX> PS_DOC_TAX { get; set; }
    }
}
