/*
 * Holds one ship-to address row as it was read. Each column is a string property named after that
 * column, so no value is parsed or checked here, and a property that is never set stays null.
 * CUST_NO is the link back to the customer row.
 */
namespace DataSyncService.Model
{
    /// <summary>
    /// One AR_SHIP_ADRS row (a customer's ship-to address); every column as text.
    /// </summary>
    public class ARShipAddress
    {
        public string SHIP_ADRS_ID { get; set; }
        /// <summary>
        /// Names the owning customer; nothing here checks that such a customer exists.
        /// </summary>
        public string CUST_NO { get; set; }
        public string NAM { get; set; }
        public string FST_NAM { get; set; }
        public string LST_NAM { get; set; }
        public string SALUTATION { get; set; }
        /// <summary>
        /// This row has three address lines, where the grid's ShippingAddress has two.
        /// </summary>
        public string ADRS_1 { get; set; }
        public string ADRS_2 { get; set; }
        public string ADRS_3 { get; set; }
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
        public string SHIP_ZONE_COD { get; set; }
        public string SHIP_VIA_COD { get; set; }
        public string TAX_COD { get; set; }
        public string COMMNT { get; set; }
        public string SHIP_NAM_TYP { get; set; }
        public string SHIP_FST_LST_NAM { get; set; }
        /// <summary>
        /// Kept as text, so comparing two values compares strings, not times.
        /// </summary>
        public string ROW_TS { get; set; }
    }
}
