-- =============================================================================================
-- InventoryPlus.sql - the schema script of the blank company file data/InventoryPlus.ini
--
-- What it is: the plain SQLite script from which data/InventoryPlus.ini (the blank company
-- file) is made. MainWindow.CreateCompany copies data\InventoryPlus.ini beside the exe to a new
-- <name>.ims file and MainViewModel.UpdateNewCompanyDetails stamps it with the company name, the
-- start of the financial year and the running version (company.application_vershion). So no
-- MigrateDB step ever runs on a new company: this script holds the schema as it stands after
-- every MigrateDB step (VersionHistory up to 0.2.6.6) and the rows the program relies on.
--
-- How it is used: run it as one script on an empty database (sqlite3 or System.Data.SQLite),
-- then encrypt the result with DBHelper's password (SQLite3MC) and save it as
-- data/InventoryPlus.ini; the README says how to remake the file. It is plain SQL:
-- CREATE TABLE ...; CREATE INDEX ...; INSERT INTO ...; - nothing else.
--
-- Conventions: ids, int, long: INTEGER; bool: BOOLEAN; decimal: NUMERIC; float/double: REAL;
-- DateTime: DATETIME; strings: VARCHAR/NVARCHAR; byte[]: BLOB. Tables created by MigrateDB are
-- written as its CREATE TABLE statements with its later ALTERs applied. Tables that predate
-- MigrateDB are rebuilt from the entity classes (Business.Entities) and the SQL in the
-- program. Entities whose Id maps to [Column("rowid")] (company, cashbook, Backup_details,
-- Discount_Items, RegisterationInfo, Stock_register_header, UsersRole.rowid) use the implicit
-- rowid and have no Id column.
-- =============================================================================================


-- ---------------------------------------------------------------------------------------------
-- Company, settings, users
-- ---------------------------------------------------------------------------------------------

-- The single company row (entity company; its Id is the rowid). Period is the first day of the
-- financial year; the year ends a day before the same date a year later.
CREATE TABLE company (
    name                                   NVARCHAR (200),
    company_logo                           BLOB,
    mail_name                              NVARCHAR (200),
    address1                               NVARCHAR (200),
    address2                               NVARCHAR (200),
    address3                               NVARCHAR (200),
    phone                                  NVARCHAR (50),
    email                                  NVARCHAR (50),
    status                                 NVARCHAR (20),
    pano                                   NVARCHAR (10),
    it_no                                  NVARCHAR (50),
    tin_no                                 NVARCHAR (50),
    Properator                             NVARCHAR (150),
    last_date_of_entry                     DATETIME,
    Period                                 DATETIME,
    adminpassword                          NVARCHAR (20),
    hide_Company                           BOOLEAN,
    company_meta                           NVARCHAR (500),
    application_vershion                   NVARCHAR (10),
    show_name_in_title                     BOOLEAN,
    IsStartupCompany                       BOOLEAN,
    trial_slno                             NVARCHAR (50),
    Sales_bill_Summary_Info                VARCHAR (100),
    Currency_Symbol                        VARCHAR (2),
    Currency_Formal_Name                   VARCHAR (50),
    Currency_Suffix_Symbol_To_Amount       BOOLEAN,
    Currency_SpaceBetween_Symbol           BOOLEAN,
    Currency_ShowAmountInMillion           BOOLEAN,
    Currency_No_Of_DecimalPlace            INTEGER (1),
    Currency_Rep_Word_After_Decimal        VARCHAR (50),
    Currency_No_Of_DecimalPlace_AmountWord INTEGER (1),
    EnableAltCurrency                      BOOLEAN,
    AltCurrencyConvertionRate              NUMERIC,
    AltCurrency_Symbol                     VARCHAR (2),
    AltCurrency_Formal_Name                VARCHAR (50),
    AltCurrency_Rep_Word_After_Decimal     VARCHAR (50),
    AltCurrency_No_Of_DecimalPlace         INTEGER,
    fld1                                   VARCHAR (100),
    fld2                                   VARCHAR (100),
    fld3                                   VARCHAR (100),
    fld4                                   VARCHAR (100),
    fld5                                   VARCHAR (100)
);

-- The single row of program defaults (entity defaults; Id is a real key column). The *_head
-- columns hold Heads.Id values, the *_no columns are the running numbers of bills, vouchers and
-- stock journals.
CREATE TABLE defaults (
    Id                                INTEGER        PRIMARY KEY,
    receiptno                         INTEGER,
    paymentno                         INTEGER,
    adjno                             INTEGER,
    stockvalue                        REAL,
    pandlamount                       NUMERIC,
    capitalob                         NUMERIC,
    netamontdecimalround              INTEGER,
    roundDecimaltoNearValue           BOOLEAN,
    roundamt_head                     INTEGER,
    bank_chrg_head                    INTEGER,
    discount_head                     INTEGER,
    addother_head                     INTEGER,
    creditcard_head                   INTEGER,
    cashaccount_head                  INTEGER,
    salesbill_no                      INTEGER,
    creditbill_no                     INTEGER,
    stockJournal_no                   INTEGER,
    physicalStock_no                  INTEGER,
    vraprint                          BOOLEAN,
    vraprintpreview                   BOOLEAN,
    salesbillprint                    BOOLEAN,
    billprintpreview                  BOOLEAN,
    stock_ob                          NUMERIC,
    stock_cb                          NUMERIC,
    show_stock_warning                BOOLEAN,
    barcode_enabled                   BOOLEAN,
    bill_printer_name                 NVARCHAR (200),
    voucher_printer_name              NVARCHAR (200),
    salesBill_Format                  INTEGER        DEFAULT (1),
    salesBill_Prefix                  VARCHAR (10),
    creditBill_Prefix                 VARCHAR (10),
    currency_decimal_size             INTEGER,
    brokerage_rate_type               INTEGER,
    brokerage_rate                    NUMERIC,
    brokerage_label                   VARCHAR (50),
    enable_item_name_edit_in_sales    BOOLEAN,
    enable_brokerage                  BOOLEAN,
    enable_coupon                     BOOLEAN,
    enable_stock_journal              BOOLEAN,
    enable_stock_verification         BOOLEAN,
    enable_locations                  BOOLEAN,
    enable_free_qty                   BOOLEAN,
    show_Item_profile_margin_in_Sales BOOLEAN
);

-- Backup settings, one row (entity Backup_details; Id is the rowid). Frequency: 0 every day,
-- 1 every week, 2 every two weeks. A missing backupdir makes Utility.Backup use the folder of the
-- exe.
CREATE TABLE Backup_details (
    backupdir         NVARCHAR (150),
    lst_bkp_date      DATETIME,
    lst_compac_date   DATETIME,
    backupfile        NVARCHAR (50),
    Frequency         REAL,
    compresebackup    BOOLEAN,
    autobackup        BOOLEAN,
    restoreToFileName VARCHAR (100),
    retain_Interval   NUMERIC
);

-- Users (entity Users). Passwords are kept as typed (LoginWindow: admin / 1).
CREATE TABLE Users (
    Id              INTEGER        PRIMARY KEY AUTOINCREMENT
                                   NOT NULL,
    Username        NVARCHAR (50)  COLLATE NOCASE,
    Password        NVARCHAR (100),
    Email           NVARCHAR (100),
    LocalCulture    NVARCHAR (10),
    Last_login_date DATETIME,
    IsDeleted       BOOLEAN        DEFAULT (0),
    modifiedBy      INTEGER,
    modifiedOn      DATETIME       DEFAULT (datetime('now', 'localtime') )
);

-- Roles of a user (entity UsersRole; its key is the rowid). Role holds the name of a
-- Utility.AccessRights member (Administrator, Contributor, Viewer, ...).
CREATE TABLE UsersRole (
    UsersId     INTEGER,
    Role        NVARCHAR (50)  COLLATE NOCASE,
    Description NVARCHAR (100)
);
CREATE INDEX coverindex_UsersRole ON UsersRole (
    UsersId,
    Role
);

-- Licence / support registration (entity RegisterationInfo; Id is the rowid). Created by
-- MigrateDB 0.2.5.8, SupportType by 0.2.5.9, TrialFromDate and TrialDuration by 0.2.6.0.
-- Left empty on purpose: a new company has no registered support.
CREATE TABLE RegisterationInfo (
    RegisteredDate DATETIME,
    Serial         VARCHAR (100),
    KeyInfo        VARCHAR (500),
    Company        VARCHAR (150),
    AgentName      VARCHAR (150),
    FromDate       DATETIME,
    ToDate         DATETIME,
    SupportType    INTEGER,
    TrialFromDate  DATETIME,
    TrialDuration  NUMERIC
);

-- Edition flags, one row (MigrateDB 0.2.5.10).
CREATE TABLE software_type ( IsMedical BOOLEAN,IsSupermarket BOOLEAN );

-- Labels of the custom fields, ids 1 to 80 (MigrateDB 0.2.5.7). Ids 1-5 items, 11-15 purchase
-- header, 16-20 purchase lines, 31-35 customers, 36-40 suppliers, 41-45 company, 46-50 sales
-- header, 51-55 sales lines, 56-60 stock journal header, 61-65 stock journal lines.
CREATE TABLE Custom_field_master (
    Id    INTEGER      PRIMARY KEY
                       UNIQUE
                       NOT NULL,
    label VARCHAR (80),
    show  BOOLEAN,
    print BOOLEAN
);

-- Bill and label layouts (MigrateDB 0.2.6.6). report_type 1 sales bill, 2 barcode label,
-- 3 voucher, 4 adjustment. permission is compared with RegisterationInfo.SupportType.
CREATE TABLE Reports_Info (
    Id          INTEGER      PRIMARY KEY,
    name        VARCHAR (50),
    report_type INTEGER,
    permission  INTEGER,
    file        BLOB,
    draft_file  BLOB,
    filename    VARCHAR(100),
    is_draft    BOOLEAN,
    modifiedBy  INTEGER,
    modifiedOn  DATETIME
);

CREATE TABLE Reports_Info_version (
    report_Id  INTEGER,
    file       BLOB,
    modifiedBy INTEGER,
    modifiedOn DATETIME DEFAULT (datetime('now', 'localtime') )
);
CREATE INDEX coverindex_Reports_Info_version ON Reports_Info_version ( report_Id  );


-- ---------------------------------------------------------------------------------------------
-- Accounts
-- ---------------------------------------------------------------------------------------------

-- Account groups (entity Heads_groups). PRNT_GRP is the name of the parent group ('Primary' for
-- a top group), BS_GROUP the class: A asset, L liability, I income, E expense.
CREATE TABLE Heads_groups (
    Id         INTEGER       PRIMARY KEY
                             NOT NULL,
    Group_Name NVARCHAR (40) COLLATE NOCASE,
    PRNT_GRP   NVARCHAR (40) COLLATE NOCASE,
    BS_GROUP   NVARCHAR (1)
);

-- Account heads / ledgers, also customers and suppliers (entity Heads). obtype is 'DB' or 'CR'.
CREATE TABLE Heads (
    Id                     INTEGER        PRIMARY KEY AUTOINCREMENT
                                          NOT NULL,
    head                   NVARCHAR (90)  COLLATE NOCASE,
    alias                  NVARCHAR (90)  COLLATE NOCASE,
    Group_Id               INTEGER,
    ob                     NUMERIC,
    obtype                 NVARCHAR (2),
    cust_code              VARCHAR (30),
    name                   NVARCHAR (100) COLLATE NOCASE,
    address1               NVARCHAR (80),
    address2               NVARCHAR (80),
    city                   NVARCHAR (200),
    state                  NVARCHAR (200),
    country                NVARCHAR (200),
    zipcode                NVARCHAR (6),
    interstate_party       BOOLEAN,
    Tin_no                 NVARCHAR (15),
    phone                  NVARCHAR (15),
    Email                  NVARCHAR (30),
    cst                    NVARCHAR (15),
    Balance_bybill         BOOLEAN,
    credit_period          INTEGER,
    Activate_interest      BOOLEAN,
    Interest_bytransaction BOOLEAN,
    Interest_parameter     BOOLEAN,
    Interest_per           NUMERIC,
    Interest_type          NVARCHAR (1),
    discount_coupon        VARCHAR (20),
    price_Id               INTEGER,
    modifiedBy             INTEGER,
    modifiedOn             DATETIME       DEFAULT (datetime('now', 'localtime') ),
    fld1                   VARCHAR (100),
    fld2                   VARCHAR (100),
    fld3                   VARCHAR (100),
    fld4                   VARCHAR (100),
    fld5                   VARCHAR (100),
    photo                  VARCHAR (100),
    dob                    DATETIME
);
CREATE INDEX coverindex_Heads ON Heads (
    Group_Id,
    head,
    name
);

-- Cash book: vouchers (R receipt, P payment, J journal) and the cheque / card lines of sales
-- bills (S, C). Entity cashbook; its Id is the rowid.
CREATE TABLE cashbook (
    date           DATETIME,
    Head_Id        INTEGER,
    particular     NVARCHAR (150),
    debit          NUMERIC,
    credit         NUMERIC,
    vrano          NVARCHAR (20)  COLLATE NOCASE,
    vratype        NVARCHAR (1)   COLLATE NOCASE,
    reconcile_date DATETIME,
    modifiedBy     INTEGER,
    modifiedOn     DATETIME       DEFAULT (datetime('now', 'localtime') )
);
CREATE INDEX coverindex_cashbook ON cashbook (
    vrano,
    vratype,
    Head_Id,
    date
);

-- Bill-wise balances of parties (MigrateDB 0.2.6.0, replaces Invoice_Payment_Details and
-- Interests). A row without vra_no is a bill, a row with vra_no is a receipt/payment against it.
CREATE TABLE Invoice_payment (
    party_id   INTEGER (5)   NOT NULL
                             COLLATE NOCASE,
    bill_no    INTEGER,
    bill_dt    DATETIME,
    bill_type  NVARCHAR (1)  COLLATE NOCASE,
    vra_no     NVARCHAR (5)  COLLATE NOCASE,
    vra_date   DATETIME,
    vra_type   NVARCHAR (1)  COLLATE NOCASE,
    amount     NUMERIC,
    interest_paid     NUMERIC,
    credit_period     INTEGER,
    nil_balance    INTEGER,
    modifiedBy INTEGER,
    modifiedOn DATETIME      DEFAULT (datetime('now', 'localtime') )
);
CREATE INDEX Invoice_payment_Sales ON Invoice_payment (
    party_id,
    bill_no,
    bill_dt,
    bill_type);
CREATE INDEX Invoice_payment_VRA ON Invoice_payment(
    party_id,
    vra_no,
    vra_date,
    vra_type);

-- Payment modes of a sales bill (MigrateDB 0.2.6.0; created empty).
CREATE TABLE Sales_payment (
    bill_no    INTEGER,
    bill_dt    DATETIME,
    type       NVARCHAR (1)  COLLATE NOCASE,
    payment_mode_id   INTEGER,
    currency   NVARCHAR (10)  COLLATE NOCASE,
    amount_received     NUMERIC,
    amount_returned     NUMERIC
);
CREATE INDEX coverindexSales_payment_mode ON Sales_payment (
    bill_no,
    bill_dt,
    type,
    payment_mode_id );

CREATE TABLE Payment_mode (
    id   INTEGER,
    description NVARCHAR (100)  COLLATE NOCASE,
    modifiedBy INTEGER,
    modifiedOn DATETIME      DEFAULT (datetime('now', 'localtime') ) );

-- Brokers (MigrateDB 0.2.5.0). Type_Id is a Utility.BrokerageType (1 percentage, 2 amount, 3 qty).
CREATE TABLE Brokerage (
    Id         INTEGER        PRIMARY KEY AUTOINCREMENT
                              NOT NULL,
    name       NVARCHAR(100) COLLATE NOCASE,
    phone      NVARCHAR(15)  COLLATE NOCASE,
    Email      NVARCHAR(30)  COLLATE NOCASE,
    Head_Id    INTEGER,
    Type_Id    INTEGER,
    value      NUMERIC,
    modifiedBy INTEGER,
    modifiedOn DATETIME       DEFAULT(datetime('now', 'localtime'))
);
CREATE INDEX brokerage_coverindex ON Brokerage (
    name,
    Head_Id,
    Type_Id,
    value );

-- Discount coupons and the items they apply to (MigrateDB 0.2.5.5). Discount_Items' Id is the
-- rowid.
CREATE TABLE Discount_Coupon (
    Id                         INTEGER      PRIMARY KEY AUTOINCREMENT,
    code                       VARCHAR(20),
    name                       VARCHAR(50),
    discount_type              INTEGER,
    discount                   NUMERIC,
    discount_type_on           INTEGER,
    on_amount                  NUMERIC,
    upto_max_discount          NUMERIC,
    valid_from                 DATE,
    valid_to                   DATE,
    coupon_can_be_used         INTEGER,
    coupon_can_be_used_by_user INTEGER,
    claim_Count                INTEGER,
    disabled                   BOOLEAN,
    createdBy                  INTEGER,
    createdOn                  DATETIME,
    modifiedBy                 INTEGER,
    modifiedOn                 DATETIME,
    isDeleted                  BOOLEAN
);
CREATE INDEX coverindex_DiscountCoupon ON Discount_Coupon(
    Id,
    code,
    valid_from,
    valid_to,
    disabled,
    isDeleted
);

CREATE TABLE Discount_Items(
    coupon_Id INTEGER,
    item_Id   INTEGER
);
CREATE INDEX CoverIndex_DiscountItem ON Discount_Items(
    coupon_Id,
    item_Id
);
CREATE INDEX Discount_Items_Discountcoupon_Id ON Discount_Items(
    coupon_Id
);


-- ---------------------------------------------------------------------------------------------
-- Items, units, prices, taxes
-- ---------------------------------------------------------------------------------------------

-- Units (MigrateDB 0.2.5.0 rebuilds the old unit_type table in this form). Unit 1 'Number' is
-- the default unit of ItemsImport and cannot be deleted (ItemsUnits).
CREATE TABLE Unit_type (
    Id           INTEGER       PRIMARY KEY AUTOINCREMENT,
    name         NVARCHAR(50) NOT NULL  COLLATE NOCASE,
    symbol       NVARCHAR(10) NOT NULL  COLLATE NOCASE,
    decimal_part REAL
);
CREATE INDEX [converindex-unittype] ON Unit_type (name,symbol,decimal_part);

-- Unit conversions (MigrateDB 0.2.5.0).
CREATE TABLE Unit_of_measures (
    base_Unit INTEGER,
    alt_Unit  INTEGER,
    base_qty  NUMERIC,
    alt_qty   NUMERIC
);
CREATE INDEX converindex_Unit_of_measures ON Unit_of_measures (
    base_Unit,
    alt_Unit,
    base_qty,
    alt_qty
);

-- Item groups (entity Item_groups). Group 1 'Primary' is fixed (MigrateDB 0.2.5.0);
-- stock_type is a Utility.StockType (1 quantity, 2 batch, 3 none, 4 service).
CREATE TABLE Item_groups (
    Id                     INTEGER       PRIMARY KEY AUTOINCREMENT
                                         NOT NULL,
    group_name             NVARCHAR (90) COLLATE NOCASE,
    classification         NVARCHAR (50),
    under                  INTEGER,
    sales_Head_Id          INTEGER,
    SalesReturn_Head_Id    INTEGER,
    purchase_Head_Id       INTEGER,
    purchaseReturn_Head_Id INTEGER,
    stock_type             INTEGER,
    show_expiredt          BOOLEAN,
    show_batchno           BOOLEAN
);

-- Items (entity Items). mrp, selling_rate, vat, vat_head_Id and discount are the price and tax
-- columns of before 0.2.6.6 (MigrateDB 0.2.6.6 moves them into Item_rates / Tax_Informations and
-- [CoverIndex-Items] lists vat_head_Id); they are kept so this file matches a migrated one. The
-- program writes prices into Item_rates.
CREATE TABLE Items (
    Id                  INTEGER        PRIMARY KEY AUTOINCREMENT
                                       NOT NULL,
    name                NVARCHAR (90)  COLLATE NOCASE,
    alias               NVARCHAR (90)  COLLATE NOCASE,
    code                VARCHAR (30),
    group_Id            INTEGER,
    unit                INTEGER,
    reorder_level       INTEGER,
    lc                  NUMERIC,
    purchase_unit       NUMERIC,
    avg_wt              NUMERIC,
    stock_value         NUMERIC,
    rack_no             NVARCHAR (20),
    barcode             NVARCHAR (30)  COLLATE NOCASE,
    packing             VARCHAR (30),
    free_qty_pack       NUMERIC,
    free_qty_pack_issue NUMERIC,
    allow_Nill_Stock    BOOLEAN,
    discount_per        NUMERIC,
    discount_max_amt    NUMERIC,
    uom_selling_rate    NUMERIC,
    uom_mrp             NUMERIC,
    mrp                 NUMERIC,
    selling_rate        NUMERIC,
    vat                 NUMERIC,
    vat_head_Id         INTEGER,
    discount            NUMERIC,
    modifiedBy          INTEGER,
    modifiedOn          DATETIME       DEFAULT (datetime('now', 'localtime') ),
    fld1                VARCHAR (100),
    fld2                VARCHAR (100),
    fld3                VARCHAR (100),
    fld4                VARCHAR (100),
    fld5                VARCHAR (100),
    fld6                VARCHAR (100),
    fld7                VARCHAR (100),
    fld8                VARCHAR (100),
    fld9                VARCHAR (100),
    fld10               VARCHAR (100),
    photo               VARCHAR (100),
    splFld1             VARCHAR (100),
    splFld2             VARCHAR (100),
    splFld3             VARCHAR (100),
    splFld4             VARCHAR (100)
);
CREATE INDEX [item-gpname] ON Items (
    group_Id
);
CREATE INDEX [CoverIndex-Items] ON Items (
    name,
    alias,
    group_Id,
    unit,
    vat_head_Id,
    rack_no,
    barcode,
    code
);

-- Tax rates (MigrateDB 0.2.6.6). Id 1 'Nil Tax' is fixed; tax_head_Id is the Heads.Id the tax is
-- posted to (4, VAT).
CREATE TABLE Tax_Informations (
    Id          INTEGER       NOT NULL
                              PRIMARY KEY,
    description NVARCHAR (50) COLLATE NOCASE,
    percentage  NUMERIC,
    tax_head_Id INTEGER,
    modifiedBy  INTEGER,
    modifiedOn  DATETIME      DEFAULT (datetime('now', 'localtime') )
);

-- Price lists (MigrateDB 0.2.6.6). Id 1 'Selling Rate' is the default price list.
CREATE TABLE Price_Informations (
    Id          INTEGER       NOT NULL
                              PRIMARY KEY,
    description NVARCHAR (50) COLLATE NOCASE,
    currency  NVARCHAR (50) COLLATE NOCASE,
    sort_order INTEGER,
    Currency_Symbol NVARCHAR (2) COLLATE NOCASE,
    counter_sales_price BOOLEAN,
    modifiedBy  INTEGER,
    modifiedOn  DATETIME      DEFAULT (datetime('now', 'localtime') )  );

-- Rate of an item in a price list (MigrateDB 0.2.6.6).
CREATE TABLE Item_rates (
    item_Id          INTEGER,
    price_Id         INTEGER,
    rate             NUMERIC,
    is_tax_inclusive BOOLEAN,
    tax_Id           INTEGER,
    max_discount_amt     NUMERIC,
    discount_amt     NUMERIC,
    discount_per     NUMERIC );
CREATE INDEX coverindiex_item_price ON Item_rates (
    item_Id,
    price_Id,
    tax_Id );

-- Alternate units of an item (MigrateDB 0.2.6.6).
CREATE TABLE Item_uom (
    item_Id         INTEGER,
    landing_cost       NUMERIC,
    selling_rate       NUMERIC,
    base_Unit       INTEGER,
    alt_Unit        INTEGER,
    base_qty        NUMERIC,
    alt_qty         NUMERIC );
CREATE INDEX coverindiex_Item_uom ON Item_uom (
    item_Id,
    base_Unit,
    alt_Unit );

-- Shortcut buttons of the sales screen: src is the image file name, text the caption.
CREATE TABLE sales_quicklink (
    Item_Id INTEGER,
    src     NVARCHAR (200),
    text    NVARCHAR (50)
);

-- Store locations (MigrateDB 0.2.5.7; created empty).
CREATE TABLE Locations (
    Id          INTEGER     PRIMARY KEY
                            UNIQUE,
    name        VARCHAR (100),
    is_deleted BOOLEAN);


-- ---------------------------------------------------------------------------------------------
-- Purchase (type 'P' purchase, 'R' purchase return, 'O' opening stock)
-- ---------------------------------------------------------------------------------------------

CREATE TABLE Purchase_header (
    bill_no        NVARCHAR (20)  COLLATE NOCASE,
    bill_dt        DATETIME,
    Head_Id        INTEGER,
    type           NVARCHAR (1)   COLLATE NOCASE,
    trader_bill_no NVARCHAR (20)  COLLATE NOCASE,
    Particulars    NVARCHAR (150),
    cash           NUMERIC,
    less_amt       NUMERIC,
    add_amt        NUMERIC,
    net_amount     NUMERIC,
    po_no          VARCHAR (20),
    requestion_no  VARCHAR (20),
    fld1           VARCHAR (30),
    fld2           VARCHAR (30),
    fld3           VARCHAR (30),
    fld4           VARCHAR (30),
    fld5           VARCHAR (30),
    modifiedBy     INTEGER,
    modifiedOn     DATETIME       DEFAULT (datetime('now', 'localtime') )
);
CREATE INDEX coverindex_Purchase_header ON Purchase_header (
    bill_no,
    bill_dt,
    type,
    Head_Id
);

CREATE TABLE Purchase_invoice (
    Head_Id         INTEGER,
    Item_Id         INTEGER,
    bill_no         NVARCHAR (20)  COLLATE NOCASE,
    bill_dt         DATETIME,
    type            NVARCHAR (1)   COLLATE NOCASE,
    mrp             NUMERIC,
    lc              NUMERIC,
    qty             NUMERIC,
    qty_free        INTEGER,
    rate            NUMERIC,
    vat_per         NUMERIC,
    vat_amt         NUMERIC,
    batch_no        NVARCHAR (30)  COLLATE NOCASE,
    batch_dt        DATETIME,
    expire_dt       DATETIME,
    uom             INTEGER,
    nil_stock       INTEGER,
    inv_no_forstock VARCHAR (20),
    inv_dt_forStock DATETIME,
    Loc_Id          INTEGER,
    fld1            VARCHAR (30),
    fld2            VARCHAR (30),
    fld3            VARCHAR (30),
    fld4            VARCHAR (30),
    fld5            VARCHAR (30),
    modifiedBy      INTEGER,
    modifiedOn      DATETIME       DEFAULT (datetime('now', 'localtime') )
);
CREATE INDEX Purchase_invoice_IX_Purchase_invoice_ItemId ON Purchase_invoice (
    Head_Id,
    Item_Id,
    bill_no,
    bill_dt,
    mrp,
    qty,
    rate,
    type,
    batch_no,
    batch_dt,
    uom,
    nil_stock,
    Loc_Id);
CREATE INDEX Purchase_invoice_IX_Purchase_invoice_Batch ON Purchase_invoice (
    mrp,
    batch_no,
    batch_dt,
    Item_Id,
    qty,
    rate,
    Loc_Id  );
CREATE INDEX purcahse_return_purchase_no ON Purchase_invoice (
    Item_Id,
    inv_no_forstock,
    inv_dt_forStock
);


-- ---------------------------------------------------------------------------------------------
-- Sales (type 'S' sales bill, 'C' sales return / credit bill)
-- ---------------------------------------------------------------------------------------------

CREATE TABLE Sales_header (
    bill_no         INTEGER,
    bill_dt         DATETIME,
    ref_no          NVARCHAR (20)  COLLATE NOCASE,
    Head_Id         INTEGER,
    type            NVARCHAR (1)   COLLATE NOCASE,
    cheque_amt      NUMERIC,
    cash_amt        NUMERIC,
    bank_other_amt  NUMERIC,
    creditcard_amt  NUMERIC,
    rounded_amt     NUMERIC,
    net_amount      NUMERIC,
    alt_net_amount  NUMERIC,
    brokerage_Id    INTEGER,
    brokerage_amt   NUMERIC,
    note            VARCHAR (500),
    discount_coupon VARCHAR (20),
    createdBy       INTEGER,
    createdOn       DATETIME,
    modifiedBy      INTEGER,
    modifiedOn      DATETIME       DEFAULT (datetime('now', 'localtime') ),
    modifiedCount   INTEGER,
    fld1            VARCHAR (30),
    fld2            VARCHAR (30),
    fld3            VARCHAR (30),
    fld4            VARCHAR (30),
    fld5            VARCHAR (30)
);
CREATE INDEX coverindex_Sales_header ON Sales_header (
    bill_no,
    bill_dt,
    type,
    Head_Id
);

CREATE TABLE Sales_invoice (
    Item_Id   INTEGER,
    bill_no   INTEGER,
    bill_dt   DATETIME,
    type      NVARCHAR (1)   COLLATE NOCASE,
    item_name VARCHAR (90),
    mrp       NUMERIC,
    qty       NUMERIC,
    qty_free  INTEGER,
    rate      NUMERIC,
    discount  NUMERIC,
    vat_per   NUMERIC,
    vat_amt   NUMERIC,
    batch_no  NVARCHAR (30)  COLLATE NOCASE,
    batch_dt  DATETIME,
    expire_dt DATETIME,
    uom       INTEGER,
    Loc_Id    INTEGER,
    fld1      VARCHAR (30),
    fld2      VARCHAR (30),
    fld3      VARCHAR (30),
    fld4      VARCHAR (30),
    fld5      VARCHAR (30)
);
CREATE INDEX Sales_invoice_IX_Sales_Invoice_Item ON Sales_invoice (
    Item_Id,
    mrp,
    qty,
    type,
    batch_no,
    batch_dt,
    rate,
    Loc_Id);
CREATE INDEX Sales_invoice_IX_Sales_Invoice_Bill ON Sales_invoice (
    bill_no,
    bill_dt,
    type
);

-- Customer address as printed on a bill, kept when it differs from the Heads row.
CREATE TABLE Sales_address (
    bill_no  INTEGER,
    bill_dt  DATETIME,
    Head_Id  INTEGER,
    type     NVARCHAR (1)   COLLATE NOCASE,
    Name     NVARCHAR (100),
    Address1 NVARCHAR (80),
    Address2 NVARCHAR (80),
    city     NVARCHAR (200),
    state    NVARCHAR (200),
    country  NVARCHAR (200),
    zipcode  NVARCHAR (6),
    phone    NVARCHAR (15),
    Email    NVARCHAR (30)
);
CREATE INDEX coverindex_Sales_address ON Sales_address (
    bill_no,
    bill_dt,
    type
);


-- ---------------------------------------------------------------------------------------------
-- Stock journal / verification (MigrateDB 0.2.5.7; Stock_register.qty_free from 0.2.5.8).
-- Stock_register_header's Id is the rowid. ledger_type: 1 stock journal, 2 stock verification,
-- 3 split stock (Utility.StockRegisterType); type 'I' in, 'O' out.
-- ---------------------------------------------------------------------------------------------

CREATE TABLE Stock_register_header (
    ref_no      INTEGER,
    ref_dt      DATETIME       NOT NULL,
    ledger_type INTEGER        COLLATE NOCASE,
    particular  NVARCHAR (150),
    fld1        VARCHAR (100),
    fld2        VARCHAR (100),
    fld3        VARCHAR (100),
    fld4        VARCHAR (100),
    fld5        VARCHAR (100),
    createdBy   INTEGER,
    createdOn   DATETIME       DEFAULT (datetime('now', 'localtime') ),
    modifiedBy  INTEGER,
    modifiedOn  DATETIME       DEFAULT (datetime('now', 'localtime') ),
    PRIMARY KEY (
        ref_no,
        ref_dt,
        ledger_type ) );

CREATE TABLE Stock_register (
    Item_Id         INTEGER,
    ref_no          INTEGER       COLLATE NOCASE,
    ref_dt          DATETIME      COLLATE NOCASE,
    Loc_Id          INTEGER,
    ledger_type     INTEGER,
    type            NVARCHAR (1)  COLLATE NOCASE,
    mrp             NUMERIC,
    lc              NUMERIC,
    qty             NUMERIC,
    qty_verified    NUMERIC,
    rate            NUMERIC,
    batch_no        NVARCHAR (30) COLLATE NOCASE,
    batch_dt        DATETIME      COLLATE NOCASE,
    expire_dt       DATETIME,
    uom             INTEGER,
    nil_stock       INTEGER,
    fld1            VARCHAR (100),
    fld2            VARCHAR (100),
    fld3            VARCHAR (100),
    fld4            VARCHAR (100),
    fld5            VARCHAR (100),
    qty_free        NUMERIC );
CREATE INDEX [coverindex-stockregister-key] ON Stock_register (
    ref_no,
    ref_dt,
    ledger_type,
    type );
CREATE INDEX [coverindiex-stock_register] ON Stock_register (
    Item_Id,
    ref_no,
    ref_dt,
    Loc_Id,
    ledger_type,
    type,
    mrp,
    qty,
    batch_no,
    batch_dt,
    uom );


-- =============================================================================================
-- Rows
-- =============================================================================================

-- The company. UpdateNewCompanyDetails overwrites name, mail_name, IsStartupCompany, Period,
-- application_vershion and last_date_of_entry; a NULL last_date_of_entry makes LoginWindow show
-- the first-run hint (admin / 1). Currency as MigrateDB 0.2.5.2 sets it for en-IN.
INSERT INTO company (name, mail_name, last_date_of_entry, Period, hide_Company, application_vershion,
                     show_name_in_title, IsStartupCompany, Currency_Symbol, Currency_Formal_Name,
                     Currency_Suffix_Symbol_To_Amount, Currency_SpaceBetween_Symbol,
                     Currency_ShowAmountInMillion, Currency_No_Of_DecimalPlace,
                     Currency_Rep_Word_After_Decimal, Currency_No_Of_DecimalPlace_AmountWord,
                     EnableAltCurrency, AltCurrency_No_Of_DecimalPlace)
VALUES ('My Company', 'My Company', NULL, '2026-04-01', 0, '0.2.6.6',
        1, 1, '₹', 'INR',
        0, 1,
        0, 2,
        'paise', 2,
        0, 2);

-- Defaults: cash sales go to head 1, round-off to 5, discount to 6, cheques to 7, cards to 8,
-- added charges to 9. Counters as FinancialYearWizard sets them for a new year; bill layout 1
-- and the options MigrateDB turns on (0.2.5.5, 0.2.5.7) as it leaves them.
INSERT INTO defaults (Id, receiptno, paymentno, adjno, stockvalue, pandlamount, capitalob,
                      netamontdecimalround, roundDecimaltoNearValue, roundamt_head, bank_chrg_head,
                      discount_head, addother_head, creditcard_head, cashaccount_head,
                      salesbill_no, creditbill_no, stockJournal_no, physicalStock_no,
                      vraprint, vraprintpreview, salesbillprint, billprintpreview,
                      stock_ob, stock_cb, show_stock_warning, barcode_enabled,
                      bill_printer_name, voucher_printer_name, salesBill_Format,
                      salesBill_Prefix, creditBill_Prefix, currency_decimal_size,
                      brokerage_rate_type, brokerage_rate, brokerage_label,
                      enable_item_name_edit_in_sales, enable_brokerage, enable_coupon,
                      enable_stock_journal, enable_stock_verification, enable_locations,
                      enable_free_qty, show_Item_profile_margin_in_Sales)
VALUES (1, 1, 1, 1, 0, 0, 0,
        2, 1, 5, 7,
        6, 9, 8, 1,
        0, 0, 1, 1,
        1, 1, 1, 1,
        0, 0, 1, 0,
        '', '', 1,
        NULL, NULL, 2,
        1, 0, 'Brokerage',
        0, 1, 1,
        0, 0, 0,
        0, 0);

-- Backup: no folder chosen yet (Utility.Backup then uses the exe's folder), automatic backup off
-- until it is set in Settings; backupfile is the naming choice Utility.Backup knows
-- ("dd-MMMM-yyyy-<company>.bkp").
INSERT INTO Backup_details (backupdir, lst_bkp_date, lst_compac_date, backupfile, Frequency,
                            compresebackup, autobackup, restoreToFileName, retain_Interval)
VALUES (NULL, NULL, NULL, 'Long Date with .bkp extension', 0, 0, 0, NULL, 0);

-- The administrator: user name admin, password 1, role Administrator.
INSERT INTO Users (Id, Username, Password, Email, LocalCulture, Last_login_date, IsDeleted, modifiedBy, modifiedOn)
VALUES (1, 'admin', '1', NULL, 'en-IN', NULL, 0, 1, '2026-04-01 00:00:00');
INSERT INTO UsersRole (UsersId, Role, Description) VALUES (1, 'Administrator', 'Administrator');

-- software_type holds exactly one row (MigrateDB 0.2.5.10).
INSERT INTO software_type (IsMedical, IsSupermarket) VALUES (0, 0);

-- Account groups. Fixed ids named by Utility and the screens:
--   1 Capital Account (HeadsDlg's default group), 5 Sales Accounts (AccountSales),
--   6 Purchase Accounts (AccountPurchase), 11 Indirect Expenses (expense ledgers),
--   14 Indirect Incomes (income ledgers), 18 Sundry Creditors (SundryCreditor),
--   19 Bank Accounts (BankAccount), 20 Cash-in-Hand (CashAccount), 31 Sundry Debtors
--   (SundryDebtor), 42 Duties & Taxes (VAT ledgers), 43 Customers (TradeDebtor),
--   44 Suppliers (TradeCreditor). Ids 5, 6, 11, 14, 19, 20 and 42 are the groups whose ledgers
--   are also built from bills (Utility.LedgerExtractonFromTransactions).
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (1,  'Capital Account',         'Primary',           'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (2,  'Current Assets',          'Primary',           'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (3,  'Current Liabilities',     'Primary',           'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (4,  'Fixed Assets',            'Primary',           'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (5,  'Sales Accounts',          'Primary',           'I');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (6,  'Purchase Accounts',       'Primary',           'E');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (7,  'Direct Incomes',          'Primary',           'I');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (8,  'Direct Expenses',         'Primary',           'E');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (9,  'Investments',             'Primary',           'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (10, 'Loans (Liability)',       'Primary',           'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (11, 'Indirect Expenses',       'Primary',           'E');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (12, 'Misc. Expenses (Asset)',  'Primary',           'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (13, 'Suspense Account',        'Primary',           'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (14, 'Indirect Incomes',        'Primary',           'I');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (15, 'Reserves & Surplus',      'Capital Account',   'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (16, 'Deposits (Asset)',        'Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (17, 'Loans & Advances (Asset)','Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (18, 'Sundry Creditors',        'Current Liabilities','L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (19, 'Bank Accounts',           'Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (20, 'Cash-in-Hand',            'Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (21, 'Stock-in-Hand',           'Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (22, 'Provisions',              'Current Liabilities','L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (23, 'Secured Loans',           'Loans (Liability)', 'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (24, 'Unsecured Loans',         'Loans (Liability)', 'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (25, 'Bank OD Accounts',        'Loans (Liability)', 'L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (31, 'Sundry Debtors',          'Current Assets',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (42, 'Duties & Taxes',          'Current Liabilities','L');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (43, 'Customers',               'Sundry Debtors',    'A');
INSERT INTO Heads_groups (Id, Group_Name, PRNT_GRP, BS_GROUP) VALUES (44, 'Suppliers',               'Sundry Creditors',  'L');

-- Account heads the program names: 1 Cash (defaults.cashaccount_head, first of the sales
-- customer list), 2 Purchase and 3 Sales (the ledgers of item group Primary and of every new item
-- group), 4 VAT (tax_head_Id of every tax rate), 5 Round Off (roundamt_head), 6 Discount
-- (discount_head), 7 Bank Account (bank_chrg_head, takes cheques of sales bills), 8 Credit Card
-- (creditcard_head, takes card payments of sales bills), 9 Other Charges (addother_head, takes
-- bank_other_amt of sales bills), 10 Capital.
INSERT INTO Heads (Id, head, alias, Group_Id, ob, obtype, name, interstate_party, Balance_bybill, credit_period, price_Id, modifiedBy, modifiedOn)
VALUES (1,  'Cash',          'Cash',          20, 0, 'DB', 'Cash',          0, 0, 0, 1,    1, '2026-04-01 00:00:00'),
       (2,  'Purchase',      'Purchase',      6,  0, 'DB', 'Purchase',      0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (3,  'Sales',         'Sales',         5,  0, 'CR', 'Sales',         0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (4,  'VAT',           'VAT',           42, 0, 'CR', 'VAT',           0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (5,  'Round Off',     'Round Off',     11, 0, 'DB', 'Round Off',     0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (6,  'Discount',      'Discount',      11, 0, 'DB', 'Discount',      0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (7,  'Bank Account',  'Bank Account',  19, 0, 'DB', 'Bank Account',  0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (8,  'Credit Card',   'Credit Card',   19, 0, 'DB', 'Credit Card',   0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (9,  'Other Charges', 'Other Charges', 14, 0, 'CR', 'Other Charges', 0, 0, 0, NULL, 1, '2026-04-01 00:00:00'),
       (10, 'Capital',       'Capital',       1,  0, 'CR', 'Capital',       0, 0, 0, NULL, 1, '2026-04-01 00:00:00');

-- Units: 1 'Number' (ItemsImport's default unit).
INSERT INTO Unit_type (Id, name, symbol, decimal_part) VALUES (1, 'Number', 'Nos', 0);

-- Item group 1 'Primary' (MigrateDB 0.2.5.0): sales ledger 3, purchase ledger 2, stock by
-- quantity.
INSERT INTO Item_groups (Id, group_name, classification, under, sales_Head_Id, SalesReturn_Head_Id,
                         purchase_Head_Id, purchaseReturn_Head_Id, stock_type, show_expiredt, show_batchno)
VALUES (1, 'Primary', 'primary group can not be modified', NULL, 3, 3, 2, 2, 1, 0, 0);

-- Tax 1 'Nil Tax' and price list 1 'Selling Rate' (MigrateDB 0.2.6.6).
INSERT INTO Tax_Informations (Id,description,percentage,tax_head_Id,modifiedBy)
VALUES (1,'Nil Tax',0,4,1);
INSERT INTO Price_Informations (Id,description,currency,Currency_Symbol,modifiedBy) VALUES (1,'Selling Rate','INR','Rs',1);

-- Bill, label, voucher and adjustment layouts (MigrateDB 0.2.6.6); defaults.salesBill_Format = 1.
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (1, 'Simple Bill', 1, NULL, NULL, NULL, 0, 'SalesBillSimple.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (2, 'Thermal Roll (79mm)', 1, NULL, NULL, NULL, 0, 'SalesBillThermalRole.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (3, 'Classic Template', 1, NULL, NULL, NULL, 1, 'SalesBillClassic.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (4, 'Modern Template', 1, NULL, NULL, NULL, 1, 'SalesBillModern.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (5, 'Thermal receipt (57MM)', 1, NULL, NULL, NULL, 1, 'SalesBill57MM.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (6, 'A4 paper (65 labels)', 2, NULL, NULL, NULL, 0, 'rptLabelA4.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (7, 'Role 1.5x1 inch', 2, NULL, NULL, NULL, 0, 'rptLabelRole.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (8, 'Voucher', 3, NULL, NULL, NULL, 0, 'rptVoucher.repx', 1, '2017-03-26 07:30:19');
INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (9, 'Adjustment', 4, NULL, NULL, NULL, 0, 'rptJournal.repx', 1, '2017-03-26 07:30:19');

-- The 80 custom field slots with no label (MigrateDB 0.2.5.7).
INSERT INTO Custom_field_master (Id) VALUES (1), (2), (3), (4), (5), (6), (7), (8), (9), (10),
    (11), (12), (13), (14), (15), (16), (17), (18), (19), (20),
    (21), (22), (23), (24), (25), (26), (27), (28), (29), (30),
    (31), (32), (33), (34), (35), (36), (37), (38), (39), (40),
    (41), (42), (43), (44), (45), (46), (47), (48), (49), (50),
    (51), (52), (53), (54), (55), (56), (57), (58), (59), (60),
    (61), (62), (63), (64), (65), (66), (67), (68), (69), (70),
    (71), (72), (73), (74), (75), (76), (77), (78), (79), (80);

-- Tables that start empty: RegisterationInfo (no licence or support), Reports_Info_version,
-- Invoice_payment, Sales_payment, Payment_mode, Brokerage, Discount_Coupon, Discount_Items,
-- Unit_of_measures, Item_rates, Item_uom, sales_quicklink, Locations, Items, Purchase_*, Sales_*,
-- cashbook, Stock_register_header, Stock_register.
