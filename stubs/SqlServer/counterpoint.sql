-- Stand-in for the register's (Counterpoint's) SQL Server database: its tables, only the columns that
-- 002, 003 and 005 read or write (T-SQL, SQL Server types). Loaded by stubs/SqlServer at start.
-- Discount codes (005 DiscountSets, 003 DiscountHelper)
CREATE TABLE PS_DISC_COD (DISC_ID bigint NOT NULL PRIMARY KEY, DISC_COD varchar(10) NOT NULL, DISC_DESCR varchar(30) NULL,
    DISC_TYP varchar(1) NULL, APPLY_TO varchar(1) NULL, DISC_VAL_FOR varchar(1) NULL, RS_STAT int NULL, ROW_TS timestamp);
-- Item categories and subcategories, with their delete logs
CREATE TABLE IM_CATEG_COD (CATEG_COD varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_IM_CATEG_COD (CATEG_COD varchar(10) NOT NULL, DELETE_DT datetime NOT NULL);
CREATE TABLE IM_SUBCAT_COD (CATEG_COD varchar(10) NOT NULL, SUBCAT_COD varchar(10) NOT NULL, DESCR varchar(30) NULL, ROW_TS timestamp,
    PRIMARY KEY (CATEG_COD, SUBCAT_COD));
CREATE TABLE RS_DEL_IM_SUBCAT_COD (CATEG_COD varchar(10) NOT NULL, SUBCAT_COD varchar(10) NOT NULL, DELETE_DT datetime NOT NULL);
-- Custom-field codes (attributes and item profile codes), with their delete logs
CREATE TABLE IM_ATTR_COD (ATTR_COD varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, VAL_1 varchar(30) NULL, VAL_2 varchar(30) NULL,
    VAL_3 varchar(30) NULL, VAL_4 varchar(30) NULL, VAL_5 varchar(30) NULL, VAL_6 varchar(30) NULL, ROW_TS timestamp);
CREATE TABLE IM_ITEM_PROF_COD (PROF_COD varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, VAL_1 varchar(30) NULL, VAL_2 varchar(30) NULL,
    VAL_3 varchar(30) NULL, VAL_4 varchar(30) NULL, VAL_5 varchar(30) NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_IM_ATTR_COD (DEL_ID int NOT NULL, ATTR_COD varchar(10) NOT NULL, DELETE_DT datetime NOT NULL);
CREATE TABLE RS_DEL_IM_ITEM_PROF_COD (DEL_ID int NOT NULL, PROF_COD varchar(10) NOT NULL, DELETE_DT datetime NOT NULL);
-- Items, barcodes, item delete log
CREATE TABLE IM_ITEM (ITEM_NO varchar(20) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, LONG_DESCR varchar(50) NULL,
    ADDL_DESCR_1 varchar(30) NULL, ADDL_DESCR_2 varchar(30) NULL, ADDL_DESCR_3 varchar(30) NULL,
    GRID_DIM_1_TAG varchar(10) NULL, GRID_DIM_2_TAG varchar(10) NULL, GRID_DIM_3_TAG varchar(10) NULL,
    DIM_COD varchar(10) NULL, DIM_COD_LABEL varchar(30) NULL, DIM_COUNT int NULL, CATEG_COD varchar(10) NULL, SUBCAT_COD varchar(10) NULL,
    PRC_1 decimal(15, 2) NULL, LST_COST decimal(15, 4) NULL, TRK_METH varchar(1) NULL, ITEM_TYP varchar(1) NULL, STAT varchar(1) NULL,
    IS_ECOMM_ITEM varchar(1) NULL, IS_TXBL varchar(1) NULL, IS_DISCNTBL varchar(1) NULL, IS_WEIGHED varchar(1) NULL,
    STK_UNIT varchar(15) NULL, ITEM_VEND_NO varchar(15) NULL, PREF_UNIT_NAM varchar(15) NULL, PREF_UNIT_NUMER decimal(15, 4) NULL,
    PREF_UNIT_WEIGHT decimal(15, 4) NULL, LST_MAINT_DT datetime NULL, ROW_TS timestamp);
CREATE TABLE IM_BARCOD (ITEM_NO varchar(20) NOT NULL, BARCOD_ID varchar(10) NOT NULL, BARCOD varchar(20) NOT NULL, SEQ_NO int NULL,
    DIM_1_UPR varchar(15) NULL, DIM_2_UPR varchar(15) NULL, DIM_3_UPR varchar(15) NULL, UNIT varchar(15) NULL,
    LST_MAINT_DT datetime NULL, LST_MAINT_USR_ID varchar(10) NULL, LST_LCK_DT datetime NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_IM_ITEM (ITEM_NO varchar(20) NOT NULL, DELETE_DT datetime NOT NULL);
-- Vendors and reason codes, with their delete logs
CREATE TABLE PO_VEND (VEND_NO varchar(15) NOT NULL PRIMARY KEY, NAM varchar(40) NULL, FST_NAM varchar(15) NULL, LST_NAM varchar(25) NULL,
    SALUTATION varchar(10) NULL, ADRS_1 varchar(40) NULL, ADRS_2 varchar(40) NULL, CITY varchar(20) NULL, STATE varchar(10) NULL,
    ZIP_COD varchar(15) NULL, CNTRY varchar(20) NULL, PHONE_1 varchar(25) NULL, PHONE_2 varchar(25) NULL, FAX_1 varchar(25) NULL,
    FAX_2 varchar(25) NULL, CONTCT_1 varchar(40) NULL, CONTCT_2 varchar(40) NULL, EMAIL_ADRS_1 varchar(50) NULL, EMAIL_ADRS_2 varchar(50) NULL,
    CATEG_COD varchar(10) NULL, TERMS_COD varchar(10) NULL, VEND_ACCT_NO varchar(20) NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_PO_VEND (VEND_NO varchar(15) NOT NULL, DELETE_DT datetime NOT NULL);
CREATE TABLE PS_REAS_COD (REAS_COD varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, VAL_PRC_CHNG varchar(1) NULL, VAL_RET varchar(1) NULL,
    VAL_SCRAP_INV varchar(1) NULL, VAL_TKT_TAX_OVRD varchar(1) NULL, VAL_VOID_COMP_TKT varchar(1) NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_PS_REAS_COD (REAS_COD varchar(10) NOT NULL, DELETE_DT datetime NOT NULL);
-- Locations, inventory and the inventory adjustment export (events, work groups)
CREATE TABLE IM_LOC (LOC_ID varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL);
CREATE TABLE IM_INV (ITEM_NO varchar(20) NOT NULL, LOC_ID varchar(10) NOT NULL, QTY_ON_HND decimal(15, 4) NULL, QTY_AVAIL decimal(15, 4) NULL,
    AVG_COST decimal(15, 4) NULL, LST_COST decimal(15, 4) NULL, LST_MAINT_DT datetime NULL, LST_MAINT_USR_ID varchar(10) NULL,
    LST_LCK_DT datetime NULL, ROW_TS timestamp, PRIMARY KEY (ITEM_NO, LOC_ID));
CREATE TABLE IM_INV_CELL (ITEM_NO varchar(20) NOT NULL, LOC_ID varchar(10) NOT NULL, DIM_1_UPR varchar(15) NOT NULL, DIM_2_UPR varchar(15) NOT NULL,
    DIM_3_UPR varchar(15) NOT NULL, QTY_ON_HND decimal(15, 4) NULL, QTY_AVAIL decimal(15, 4) NULL, LST_MAINT_DT datetime NULL, ROW_TS timestamp);
CREATE TABLE IM_ADJ_HIST (EVENT_NO bigint NOT NULL, ITEM_NO varchar(20) NOT NULL, DIM_1_UPR varchar(15) NULL, DIM_2_UPR varchar(15) NULL,
    DIM_3_UPR varchar(15) NULL, LOC_ID varchar(10) NULL, DESCR varchar(30) NULL, QTY decimal(15, 4) NULL, REF varchar(50) NULL,
    ITEM_TYP varchar(1) NULL, QTY_ON_HND_BEFORE decimal(15, 4) NULL, UNIT_RETL_VAL decimal(15, 2) NULL, BAT_ID varchar(10) NULL,
    SEQ_NO int NULL, QTY_UNIT varchar(1) NULL, QTY_NUMER decimal(15, 4) NULL, QTY_DENOM decimal(15, 4) NULL, UNIT varchar(15) NULL,
    ACCT_NO varchar(20) NULL, USE_NORM_COST varchar(1) NULL, COST decimal(15, 4) NULL, TRX_DAT datetime NULL, CATEG_COD varchar(10) NULL,
    SUBCAT_COD varchar(10) NULL, ITEM_VEND_NO varchar(15) NULL, LST_MAINT_DT datetime NULL, EXT_COST decimal(15, 2) NULL,
    TOT_COST_CORR decimal(15, 2) NULL, AVG_COST_BEFORE decimal(15, 4) NULL, AVG_COST_AFTER decimal(15, 4) NULL,
    LST_MAINT_USR_ID varchar(10) NULL, REAS_COD varchar(10) NULL);
CREATE TABLE IM_ADJ_HIST_CELL (EVENT_NO bigint NOT NULL, ITEM_NO varchar(20) NOT NULL, LOC_ID varchar(10) NULL, DIM_1_UPR varchar(15) NULL,
    DIM_2_UPR varchar(15) NULL, DIM_3_UPR varchar(15) NULL, QTY decimal(15, 4) NULL, QTY_ON_HND_BEFORE decimal(15, 4) NULL,
    BAT_ID varchar(10) NULL, SEQ_NO int NULL);
CREATE TABLE SY_EVENT (EVENT_NO bigint NOT NULL PRIMARY KEY, PKG_ID varchar(2) NULL, EVENT_TYP varchar(3) NULL, EVENT_DAT datetime NULL,
    EVENT_TIM datetime NULL, TRX_CNT int NULL, POST_CNT int NULL, BAT_ID varchar(10) NULL, POST_DAT datetime NULL, WRKGRP_ID varchar(10) NULL,
    LST_MAINT_DT datetime NULL, WKSTN_NAM varchar(30) NULL, SERV_NAM varchar(30) NULL, DB_NAM varchar(30) NULL, SW_VER_INI varchar(20) NULL,
    SW_VER_EXE varchar(20) NULL, SW_VER_BUILD_DT datetime NULL, FST_POST_DAT datetime NULL, LST_POST_DAT datetime NULL,
    USR_ID varchar(10) NULL, LST_MAINT_USR_ID varchar(10) NULL);
CREATE TABLE SY_WRKGRP (WRKGRP_ID varchar(10) NOT NULL PRIMARY KEY, THIS_LOC_ID varchar(10) NULL, NXT_EVENT_NO bigint NULL, LST_MAINT_USR_ID varchar(10) NULL);
-- Customers (with delete log) and their ship-to addresses
CREATE TABLE AR_CUST (CUST_NO varchar(15) NOT NULL PRIMARY KEY, NAM varchar(40) NULL, FST_NAM varchar(15) NULL, LST_NAM varchar(25) NULL,
    SALUTATION varchar(10) NULL, CUST_NAM_TYP varchar(1) NULL, ADRS_1 varchar(40) NULL, ADRS_2 varchar(40) NULL, CITY varchar(20) NULL,
    STATE varchar(10) NULL, ZIP_COD varchar(15) NULL, CNTRY varchar(20) NULL, PHONE_1 varchar(25) NULL, PHONE_2 varchar(25) NULL,
    MBL_PHONE_1 varchar(25) NULL, MBL_PHONE_2 varchar(25) NULL, FAX_1 varchar(25) NULL, FAX_2 varchar(25) NULL, EMAIL_ADRS_1 varchar(50) NULL,
    EMAIL_ADRS_2 varchar(50) NULL, COMMNT varchar(50) NULL, CATEG_COD varchar(10) NULL, IS_ECOMM_CUST varchar(1) NULL, LOY_CARD_NO varchar(50) NULL,
    STR_ID varchar(10) NULL, ROW_TS timestamp);
CREATE TABLE RS_DEL_AR_CUST (CUST_NO varchar(15) NOT NULL, DELETE_DT datetime NOT NULL);
CREATE TABLE AR_SHIP_ADRS (CUST_NO varchar(15) NOT NULL, SHIP_ADRS_ID varchar(10) NOT NULL, NAM varchar(40) NULL, FST_NAM varchar(15) NULL,
    LST_NAM varchar(25) NULL, SALUTATION varchar(10) NULL, SHIP_NAM_TYP varchar(1) NULL, SHIP_FST_LST_NAM varchar(40) NULL,
    ADRS_1 varchar(40) NULL, ADRS_2 varchar(40) NULL, ADRS_3 varchar(40) NULL, CITY varchar(20) NULL, STATE varchar(10) NULL,
    ZIP_COD varchar(15) NULL, CNTRY varchar(20) NULL, PHONE_1 varchar(25) NULL, PHONE_2 varchar(25) NULL, FAX_1 varchar(25) NULL,
    FAX_2 varchar(25) NULL, CONTCT_1 varchar(40) NULL, CONTCT_2 varchar(40) NULL, EMAIL_ADRS_1 varchar(50) NULL, EMAIL_ADRS_2 varchar(50) NULL,
    SHIP_VIA_COD varchar(10) NULL, SHIP_ZONE_COD varchar(10) NULL, TAX_COD varchar(10) NULL, COMMNT varchar(50) NULL, ROW_TS timestamp);
-- Register set-up: store's default customer, pay codes, users
CREATE TABLE PS_STR_CFG_PS (STR_ID varchar(10) NOT NULL PRIMARY KEY, DFLT_CUST_NO varchar(15) NULL);
CREATE TABLE PS_PAY_COD (PAY_COD varchar(10) NOT NULL PRIMARY KEY, DESCR varchar(30) NULL, PAY_COD_TYP varchar(1) NULL);
CREATE TABLE SY_USR (USR_ID varchar(10) NOT NULL PRIMARY KEY, NAM varchar(40) NULL, IS_MGR varchar(1) NOT NULL DEFAULT 'N');
-- The ticket in progress at the register (held/recalled by the connector's buttons)
CREATE TABLE PS_DOC_HDR (DOC_ID bigint NOT NULL PRIMARY KEY, DOC_TYP varchar(1) NULL, STR_ID varchar(10) NULL, STA_ID varchar(10) NULL,
    TKT_NO varchar(15) NULL, CUST_NO varchar(15) NULL, USR_ID varchar(10) NULL, SLS_REP varchar(10) NULL, TKT_DT datetime NULL,
    DOC_GUID uniqueidentifier NULL, ROW_TS timestamp);
CREATE TABLE PS_DOC_HDR_TOT (DOC_ID bigint NOT NULL PRIMARY KEY, SAL_LIN_TOT decimal(15, 2) NULL, SUB_TOT decimal(15, 2) NULL,
    TAX_AMT decimal(15, 2) NULL, TOT decimal(15, 2) NULL, TOT_TND decimal(15, 2) NULL);
-- Ticket history (completed tickets), the hold/quote link and voids
CREATE TABLE PS_TKT_HIST (DOC_ID bigint NOT NULL PRIMARY KEY, STR_ID varchar(10) NULL, STA_ID varchar(10) NULL, EVENT_NO bigint NULL,
    TKT_NO varchar(15) NULL, TKT_TYP varchar(1) NULL, DOC_TYP varchar(1) NULL, DOC_GUID uniqueidentifier NULL, TKT_DT datetime NULL,
    DRW_ID varchar(10) NULL, USR_ID varchar(10) NULL, STK_LOC_ID varchar(10) NULL, CUST_NO varchar(15) NULL, SAL_LIN_TOT decimal(15, 2) NULL,
    SUB_TOT decimal(15, 2) NULL, TOT_EXT_COST decimal(15, 2) NULL, TAX_AMT decimal(15, 2) NULL, TOT_TND decimal(15, 2) NULL,
    TOT decimal(15, 2) NULL, TOT_LIN_DISC decimal(15, 2) NULL);
CREATE TABLE PS_TKT_HIST_LIN (DOC_ID bigint NOT NULL, LIN_SEQ_NO int NOT NULL, EVENT_NO bigint NULL, STR_ID varchar(10) NULL, TKT_NO varchar(15) NULL,
    LIN_TYP varchar(1) NULL, ITEM_NO varchar(20) NULL, STK_LOC_ID varchar(10) NULL, DESCR varchar(30) NULL, CATEG_COD varchar(10) NULL,
    SUBCAT_COD varchar(10) NULL, ITEM_TYP varchar(1) NULL, IS_TXBL varchar(1) NULL, IS_DISCNTBL varchar(1) NULL, TAX_AMT_ALLOC decimal(15, 2) NULL,
    NORM_TAX_AMT_ALLOC decimal(15, 2) NULL, QTY_SOLD decimal(15, 4) NULL, PRC decimal(15, 4) NULL, EXT_PRC decimal(15, 2) NULL,
    CALC_EXT_PRC decimal(15, 2) NULL, DIM_1_UPR varchar(15) NULL, DIM_2_UPR varchar(15) NULL, DIM_3_UPR varchar(15) NULL,
    PRIMARY KEY (DOC_ID, LIN_SEQ_NO));
CREATE TABLE PS_TKT_HIST_PMT (DOC_ID bigint NOT NULL, PMT_SEQ_NO int NULL, TKT_NO varchar(15) NULL, PMT_LIN_TYP varchar(1) NULL, PAY_COD varchar(10) NULL,
    DESCR varchar(30) NULL, AMT decimal(15, 2) NULL, HOME_CURNCY_AMT decimal(15, 2) NULL, CARD_NO varchar(50) NULL);
CREATE TABLE PS_TKT_HIST_DISC (DOC_ID bigint NOT NULL, LIN_SEQ_NO int NULL, DISC_SEQ_NO int NULL, APPLY_TO varchar(1) NOT NULL,
    DISC_ID bigint NULL, DISC_AMT decimal(15, 2) NULL);
CREATE TABLE PS_TKT_HIST_MISC_CHRG (DOC_ID bigint NOT NULL, MISC_CHRG_SEQ_NO int NULL, AMT decimal(15, 2) NULL);
CREATE TABLE PS_TKT_HIST_HOLD_QUOT (DOC_ID bigint NOT NULL, ORIG_HOLD_NO varchar(15) NULL);
CREATE TABLE PS_VOID_HIST (DOC_ID bigint NOT NULL, TKT_NO varchar(15) NULL, STR_ID varchar(10) NULL, STA_ID varchar(10) NULL, VOID_DT datetime NULL);
