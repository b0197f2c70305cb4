/*
 * Groups fixed strings and one time span used across the sync service: checkpoint names, discount
 * and reason codes, log message templates, identity values and a table-creation statement.
 * Everything is a compile-time constant except PERF_CHECK_QUERY, which is static readonly because
 * a TimeSpan cannot be const.
 */
using System;
using System.Linq;

namespace DataSyncService.Helper
{
    public sealed class Constants
    {
        /// <summary>
        /// Where the data also has deletions, checkpoint names come in pairs, one for changed
        /// records and one for deleted ones, such as LastSyncCustomer and LastSyncDeletedCustomer.
        /// Values do not always mirror their constant names. For example, LASTSYNCDELETEISVARIANTS
        /// holds LastSyncDeleteVariants, so search by value as well as by name.
        /// </summary>
        public const string LASTSYNCSALESTRANSACTION = "LastSyncSalesTransaction";
        public const string LASTSYNCRETURNSALESTRANSACTION = "LastSyncReturnSalesTransaction";
        public const string LASTPRODUCTMATRIX = "LastSyncProductMatrix";
        public const string LASTSYNCPRODUCT = "LastSyncProduct";
        public const string LASTSYNCDELETEPRODUCT = "LastSyncDeleteProduct";
        public const string LASTSYNCDELETEPRODUCTMATRIX = "LastSyncDeleteProductMatrix";
        public const string LASTSYNCDELETEPRODUCTVARIANT = "LastSyncDeletedProductVariant";
        public const string LASTPRODUCTVARIANT = "LastSyncProductVariant";
        public const string LASTSYNCISVARIANTPRODUCT = "LastSyncIsVariantProduct";
        public const string LASTSYNCDELETEISVARIANTTYPEPRODUCT = "LastSyncDeleteIsVariantTypeProduct";
        public const string LASTSYNCDELETEISVARIANTS = "LastSyncDeleteVariants";
        public const string LASTSYNCDEPTMENTS = "LastSyncDepartment";
        public const string LASTSYNCDELETEDDEPTMENTS = "LastSyncDeletedDepartment";
        public const string LASTSYNCCATEGORY = "LastSyncCategory";
        public const string LASTSYNCDELETEDCATEGORY = "LastSyncDeletedCategory";
        public const string LASTSYNCCUSTOMER = "LastSyncCustomer";
        public const string LASTSYNCDELETEDCUSTOMER = "LastSyncDeletedCustomer";
        public const string LASTSYNCSOHALLOCATED = "LastSyncSOHAllocated";
        public const string LASTSYNCSHIPPINGADDRESS = "LastSyncShippingAddress";
        public const string LASTSYNCPRODUCTSUPPLIER = "LastSyncProductsSupplier";
        public const string LASTSYNCDELETEDPRODUCTSUPPLIER = "LastSyncDeletedProductsSupplier";
        public const string LASTSYNCREASONCODE = "LastSyncReasonCode";
        public const string LASTSYNCDELETEDREASONCODE = "LastSyncDeletedReasonCode";
        /// <summary>
        /// Each discount type has a display name plus a short code, with one pair for item level
        /// and one for order level.
        /// </summary>
        public const string ORDER_LEVEL_DISCOUNT_TYPE_NAME = "lorlaVel Order Level Discount";
        public const string ITEM_LEVEL_DISCOUNT_TYPE_NAME = "lorlaVel Item Level Discount";
        public const string ITEM_LEVEL_DISCOUNT_TYPE_CODE = "BLITDIS";
        public const string ORDER_LEVEL_DISCOUNT_TYPE_CODE = "BLORDIS";
        public const string LORLAVEL_COUNTERPOINT_REASON_CODE = "BLORDER";
        /// <summary>
        /// string.Format throws FormatException if it gets fewer arguments than the highest
        /// placeholder needs. CLIENTPROCESS and BATCHTITLE take one argument;
        /// UNABLETOGETSERVICEWARNING and SERVERCONNECTINGPROBLEMMSG take two.
        /// </summary>
        public const string CLIENTPROCESS = "------------------------- Procesing NCR Counterpoint Data Sync Service for Client(LoginDomain) : {0} -----------------------";
        public const string TITLE = "NCR Data Sync";
        public const string UNABLETOGETSERVICEWARNING = "Unable to get service URLs from domain service. LoginDomain {0} - Domain Service Url {1}";
        public const string SERVERCONNECTINGPROBLEMMSG = "Problem connecting the server using LoginDomain {0} - SessionKey{1}";
        public const string NOENTITYSYNCMSG = " No entity sync profiles defined.";
        public const string BATCHTITLE = "NCR Counterpoint Integration for Client(LoginDomain) {0}";
        public const string VERSION = "1.0";
        public const string CONNECTORNAME = "NCR-Connector";
        public const string LORLAVEL_CONNECTOR_KEY = "YOUR_CONNECTOR_KEY";
        /// <summary>
        /// A ten-second span, built once when the class is first used.
        /// </summary>
        public static readonly TimeSpan PERF_CHECK_QUERY = TimeSpan.FromSeconds(10);
        /// <summary>
        /// The DDL for lorlaVelGridItemsCodes. The existence check lets it run repeatedly without
        /// failing once the table exists.
        /// </summary>
        public const string lorlaVelGridItemsCodesTable = "If not exists (select name from sysobjects where name = 'lorlaVelGridItemsCodes') CREATE TABLE lorlaVelGridItemsCodes(ItemNumber varchar(max), ProductVariantCode varchar(max), Dim1 varchar(max), Dim2 varchar(max), Dim3 varchar(max))";
    }
}
