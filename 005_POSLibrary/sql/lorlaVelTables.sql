-- The connector's own tables in the register's database. T-SQL for SQL Server;
-- each CREATE runs only when the table is missing, so the script can run again on every install.
-- lorlaVelConfiguration: read by 003 ConfigurationHelper (tender codes, POS-enabled flag).
if not exists (select name from sysobjects where name = 'lorlaVelConfiguration')
CREATE TABLE lorlaVelConfiguration (
    lorlaVelCounterpointGiftCardTenderCode varchar(10) NULL,
    lorlaVelCounterpointLoyaltyTenderCode varchar(10) NULL,
    IsbLoyalEnabled bit NULL
);
GO
-- lorlaVelGridItemsCodes: the same DDL that 003 ProductDBHelper.CreateGridItemsDbTable sends.
if not exists (select name from sysobjects where name = 'lorlaVelGridItemsCodes')
CREATE TABLE lorlaVelGridItemsCodes (ItemNumber varchar(max), ProductVariantCode varchar(max), Dim1 varchar(max), Dim2 varchar(max), Dim3 varchar(max));
GO
-- lorlaVelCarts: one row per register ticket on hold (LoyaltyEngine Cart header, customer and discount).
if not exists (select name from sysobjects where name = 'lorlaVelCarts')
CREATE TABLE lorlaVelCarts (
    CartUid uniqueidentifier NOT NULL PRIMARY KEY,
    StoreCode varchar(10) NULL,
    DeviceCode varchar(10) NULL,
    DocId bigint NULL,
    TicketNumber varchar(15) NULL,
    SourceExternalId varchar(50) NULL,
    CashierCode varchar(10) NULL,
    CustomerCode varchar(15) NULL,
    CustomerFirstName varchar(40) NULL,
    LoyaltyCardNumber varchar(50) NULL,
    CurrentLoyaltyCurrency decimal(15, 2) NULL,
    CustomerCategoryCode varchar(10) NULL,
    Discount decimal(15, 2) NOT NULL DEFAULT 0,
    DiscountReasonCode varchar(10) NULL,
    ExternallyAppliedDiscount bit NOT NULL DEFAULT 0,
    DiscountSequenceNumber int NOT NULL DEFAULT 0,
    IsUpdated bit NOT NULL DEFAULT 0,
    CreatedDate datetime NOT NULL DEFAULT (getdate()),
    UpdatedDate datetime NULL
);
GO
-- lorlaVelCartLines: LoyaltyEngine CartLine rows of a cart, keyed by the line's ExternalId (the ticket line number).
if not exists (select name from sysobjects where name = 'lorlaVelCartLines')
CREATE TABLE lorlaVelCartLines (
    CartUid uniqueidentifier NOT NULL,
    ExternalId varchar(20) NOT NULL,
    ProductCode varchar(20) NULL,
    ProductName varchar(250) NULL,
    DepartmentCode varchar(10) NULL,
    CategoryCode varchar(10) NULL,
    Price decimal(15, 4) NOT NULL DEFAULT 0,
    SalePrice decimal(15, 4) NOT NULL DEFAULT 0,
    Quantity decimal(15, 4) NOT NULL DEFAULT 0,
    Discount decimal(15, 4) NOT NULL DEFAULT 0,
    OrderDiscount decimal(15, 4) NOT NULL DEFAULT 0,
    DiscountReasonCode varchar(10) NULL,
    SalePriceReasonCode varchar(10) NULL,
    ExternallyAppliedDiscount bit NOT NULL DEFAULT 0,
    PriceSource varchar(20) NULL,
    TaxAmount decimal(15, 4) NOT NULL DEFAULT 0,
    IsUpdated bit NOT NULL DEFAULT 0,
    ROW_TS rowversion,
    PRIMARY KEY (CartUid, ExternalId)
);
GO
-- lorlaVelCartLineDiscounts: POSLibrary.Models.CartLineDiscountRow plus CartUid.
if not exists (select name from sysobjects where name = 'lorlaVelCartLineDiscounts')
CREATE TABLE lorlaVelCartLineDiscounts (
    CartUid uniqueidentifier NOT NULL,
    ProductCode varchar(20) NULL,
    IsOrderDiscount bit NOT NULL DEFAULT 0,
    Discount decimal(15, 4) NOT NULL DEFAULT 0,
    DiscountPercent decimal(9, 4) NOT NULL DEFAULT 0,
    DiscountReasonCode varchar(10) NULL,
    CpDiscountId varchar(20) NULL,
    CpDiscountCode varchar(10) NULL,
    LineExternalId varchar(20) NULL,
    DiscountSequenceNumber int NOT NULL DEFAULT 0
);
GO
-- lorlaVelCartPayments: 003 GiftAndLoyaltyPayment (authorized gift card and loyalty tenders of a cart).
if not exists (select name from sysobjects where name = 'lorlaVelCartPayments')
CREATE TABLE lorlaVelCartPayments (
    CartUid uniqueidentifier NOT NULL,
    CustomerCode varchar(15) NULL,
    CardNumber varchar(50) NULL,
    TenderCode varchar(10) NULL,
    TransactionCode varchar(50) NULL,
    Amount decimal(15, 2) NOT NULL DEFAULT 0,
    PaymentSequenceNumber int NOT NULL DEFAULT 0,
    IsDeleted bit NOT NULL DEFAULT 0,
    IsGiftCard bit NOT NULL DEFAULT 0,
    IsSubmitted bit NOT NULL DEFAULT 0,
    IsVoided bit NOT NULL DEFAULT 0,
    CreatedDate datetime NOT NULL DEFAULT (getdate())
);
GO
-- lorlaVelNewGiftCards: 003 NewGiftCard (gift cards sold on a cart, activated when the ticket is submitted).
if not exists (select name from sysobjects where name = 'lorlaVelNewGiftCards')
CREATE TABLE lorlaVelNewGiftCards (
    CartUid uniqueidentifier NOT NULL,
    LineExternalId int NULL,
    CustomerCode varchar(15) NULL,
    CardNumber varchar(50) NULL,
    TenderCode varchar(10) NULL,
    Amount decimal(15, 2) NOT NULL DEFAULT 0,
    TransactionCode varchar(50) NULL,
    CreatedDate datetime NOT NULL DEFAULT (getdate())
);
GO
