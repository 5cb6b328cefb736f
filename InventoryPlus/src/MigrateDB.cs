using Dapper;
using InventoryPlus.Library;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace InventoryPlus
{
    /// <summary>
    /// This is a singleton that upgrades the data file one version step at a time. Each step copies
    /// the file, then runs its schema changes and the version update in one transaction on its own
    /// connection, commits or rolls back, and calls VACUUMdb.
    /// </summary>
    public class MigrateDB
    {
        /// <summary>
        /// Holds the one MigrateDB object. It is null until Instance is first read, which creates
        /// it, and after that it is never replaced.
        /// </summary>
        private static MigrateDB instance = null;
        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object of this class.
        /// </summary>
        private MigrateDB() { }

        /// <summary>
        /// The first get creates the object and every later get returns that same object, so all
        /// callers share one migrator.
        /// </summary>
        public static MigrateDB Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MigrateDB();
                }
                return instance;
            }
        }

        public List<Version> VersionHistory
        {
            get
            {
                return new List<Version>() { new Version("0.2.5.0"), new Version("0.2.5.1"), new Version("0.2.5.2"), new Version("0.2.5.3"), new Version("0.2.5.4"), new Version("0.2.5.5"), new Version("0.2.5.6"), new Version("0.2.5.7"), new Version("0.2.5.8"), new Version("0.2.5.9"), new Version("0.2.5.10"), new Version("0.2.6.0"), new Version("0.2.6.2"), new Version("0.2.6.6") };
            }
        }

        /// <summary>
        /// This is the entry point of the migration. It reads both versions and calls DBMigrate
        /// only when the data file is older than the application, and it leaves an equal or newer
        /// file untouched. An exception from any step is rolled back inside that step and then
        /// propagates out of this method to its caller.
        /// </summary>
        public void MigrateDb()
        {
            // This is the version of the running entry assembly, for example 0.2.6.6. No step
            // whose version is above it is applied.
            Version ver = Assembly.GetEntryAssembly().GetName().Version;
            // The version is read through DBHelper's shared connection, not through a step
            // connection. A NULL value reaches the System.Version constructor below, which throws
            // on null.
            string installedDbVersion = DBHelper.Instance.DbConnection.ExecuteScalar<string>("select application_vershion from company");
            if (installedDbVersion == "1") { installedDbVersion = "1.0.0.0"; }
            // Parsing throws on text that is not a dotted version of two to four numeric parts,
            // and no migration runs in that case.
            System.Version installdVersion = new System.Version(installedDbVersion);
            /* only call migration exercise if the version of the current installed software is newer than the version of the database, other wise no need to run */
            if (installdVersion < ver)
            {
                // The application version goes first and the database version second.
                DBMigrate(ver, installdVersion);
            }
        }
        private void DBMigrate(Version InstalledVersion, Version CurrentVersion)
        {
            /* -- do migration from earlier verion to new version--*/
            foreach (var item in VersionHistory)
            {
                // CurrentVersion is read once by the caller and not read again after each step. A
                // step that fails rolls back and throws, so no later entry is tried.
                if (item <= InstalledVersion)
                {
                    if (item <= new System.Version("0.2.5.0") && CurrentVersion <= new System.Version("0.2.5.0"))
                    {
                        // The step receives the entry's text. It stores that text as the new
                        // database version, and the backup file name is built from it.
                        updateToVer0250(item.ToString());
                    }
                    else if (item.ToString() == "0.2.5.1" && CurrentVersion < item) { updateToVer0251(item.ToString()); }//for ver 0.2.5.1
                    else if (item.ToString() == "0.2.5.2" && CurrentVersion < item) { updateToVer0252(item.ToString()); }//for ver 0.2.5.2
                    else if (item.ToString() == "0.2.5.3" && CurrentVersion < item) { updateToVer0253(item.ToString()); }//for ver 0.2.5.3
                    else if (item.ToString() == "0.2.5.4" && CurrentVersion < item) { updateToVer0254(item.ToString()); }//for ver 0.2.5.4
                    else if (item.ToString() == "0.2.5.5" && CurrentVersion < item) { updateToVer0255(item.ToString()); }//for ver 0.2.5.5
                    else if (item.ToString() == "0.2.5.6" && CurrentVersion < item) { updateToVer0256(item.ToString()); }//for ver 0.2.5.6
                    else if (item.ToString() == "0.2.5.7" && CurrentVersion < item) { updateToVer0257(item.ToString()); }//for ver 0.2.5.7
                    else if (item.ToString() == "0.2.5.8" && CurrentVersion < item) { updateToVer0258(item.ToString()); }//for ver 0.2.5.8
                    else if (item.ToString() == "0.2.5.9" && CurrentVersion < item) { updateToVer0259(item.ToString()); }//for ver 0.2.5.9
                    else if (item.ToString() == "0.2.5.10" && CurrentVersion < item) { updateToVer02510(item.ToString()); }//for ver 0.2.5.10
                    else if (item.ToString() == "0.2.6.0" && CurrentVersion < item) { updateToVer0260(item.ToString()); }//for ver 0.2.6.0
                    else if (item.ToString() == "0.2.6.2" && CurrentVersion < item) { updateToVer0262(item.ToString()); }//for ver 0.2.6.2
                    else if (item.ToString() == "0.2.6.6" && CurrentVersion < item) { updateToVer0266(item.ToString()); }//for ver 0.2.6.6
                }
            }
        }

        private void updateToVer0001(string ver, string currentVer)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            wb.Close();
        }



        /// <summary>
        /// This is the first step. It adds brokerage and unit-of-measure conversion tables, new
        /// Sales_header, Sales_invoice and defaults columns, and a Primary item group. It also
        /// rebuilds unit_type and converts Items.unit to unit ids. Unlike the later steps, it makes
        /// every change without first checking the schema.
        /// </summary>
        private void updateToVer0250(string ver)
        {
            // The busy window stays shown for the whole step, including the backup and VACUUMdb.
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            // The backup is taken before this step opens its connection. It runs outside the try
            // block, so a failure here leaves the method and DBMigrate, and no later step runs.
            takeBackupOfDataFile(ver.Replace(".", "-"));
            // Each step uses its own connection. SQLite transactions belong to a connection, so
            // every Execute on dbConn runs inside trans even though trans is not passed to it.
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                // The connection is opened only after takeBackupOfDataFile has returned, so the
                // copy holds the file as it was before any change in this step.
                dbConn.Open();
                // Every statement below, up to Commit, belongs to this transaction. If the using
                // block is left without Commit or Rollback, disposing the transaction rolls it
                // back.
                using (var trans = dbConn.BeginTransaction())
                {
                    // The statements in the try block run in order. The first one that throws
                    // skips all the rest, including the version write near the end.
                    try
                    {
                        // This step checks no columns before altering. ALTER TABLE ADD fails on a
                        // column that already exists, and that rolls back the whole step including
                        // the version. The step therefore relies on running once per database.
                        dbConn.Execute(@"create table if not exists Brokerage (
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
                                                        ); ");
                        // The Item_groups statement below renumbers in two passes so that Primary
                        // can take id 1. Example: groups 1, 2, 3 become 100002, 100003, 100004,
                        // Primary is inserted at 100001, and subtracting 100000 leaves Primary at
                        // 1 and the old groups at 2, 3, 4. SQLite checks the primary key row by
                        // row during an UPDATE, so a single id = id + 1 could collide with the
                        // next row. Every old group also loses its parent, because under is set to
                        // NULL.
                        dbConn.Execute(@"CREATE INDEX if not exists brokerage_coverindex ON Brokerage (
                                                                    name,
                                                                    Head_Id,
                                                                    Type_Id,
                                                                    value );");

                        //add Primary group
                        dbConn.Execute(@"update Item_groups set under=null, id=id+100001;
                                                            INSERT INTO Item_groups(Id, group_name,
                                                                                        classification,
                                                                                        under,
                                                                                        sales_Head_Id,
                                                                                        SalesReturn_Head_Id,
                                                                                        purchase_Head_Id,
                                                                                        purchaseReturn_Head_Id,
                                                                                        stock_type )
                                                                                    VALUES(100001, 'Primary', 'primary group can not be modified', null, 3, 3, 2, 2, 1);
                                                            update Item_groups set id = id - 100000; ");

                        //add new columns
                        dbConn.Execute(@"alter TABLE Sales_header ADD brokerage_Id   INTEGER");
                        // Both brokerage columns start NULL in existing Sales_header rows. This
                        // step gives them no values.
                        dbConn.Execute(@"alter TABLE Sales_header ADD brokerage_amt  NUMERIC");

                        //add Unit_of_measures table
                        dbConn.Execute(@"create table if not exists Unit_of_measures (
                                                                base_Unit INTEGER,
                                                                alt_Unit  INTEGER,
                                                                base_qty  NUMERIC,
                                                                alt_qty   NUMERIC
                                                            );");
                        // This covering index lists all four conversion columns. Like the table
                        // before it, it uses IF NOT EXISTS, unlike the ALTER statements around it.
                        dbConn.Execute(@"CREATE INDEX if not exists converindex_Unit_of_measures ON Unit_of_measures (
                                                                base_Unit,
                                                                alt_Unit,
                                                                base_qty,
                                                                alt_qty
                                                            );");
                        // SQLite's ALTER TABLE cannot change a column's type or constraints, so
                        // unit_type is rebuilt by rename, create, copy and drop. The old type text
                        // fills both name and symbol. Ids are newly assigned rather than carried
                        // over. The Items update near the end of this step turns the unit name
                        // held in Items.unit into the new id, so it must run after this rebuild.
                        // That match uses ut.name's NOCASE collation, so "kg" matches "KG". A unit
                        // name with no match becomes NULL.
                        dbConn.Execute(@"ALTER TABLE unit_type RENAME TO unit_type_temp;
                                                                CREATE TABLE unit_type(
                                                                    Id           INTEGER       PRIMARY KEY AUTOINCREMENT,
                                                                    name         NVARCHAR(50) NOT NULL  COLLATE NOCASE,
                                                                    symbol       NVARCHAR(10) NOT NULL  COLLATE NOCASE,
                                                                    decimal_part REAL
                                                                );
                                                                INSERT INTO unit_type(name, symbol, decimal_part)   SELECT type, type, decimal_part FROM unit_type_temp;
                                                                DROP TABLE unit_type_temp;
                                                                CREATE INDEX if not exists[converindex-unittype] ON unit_type (name,symbol,decimal_part); ");

                        //sales invoice
                        dbConn.Execute(@"alter TABLE Sales_invoice ADD qty_free    INTEGER");
                        // qty_free and uom start NULL in existing invoice lines, and nothing in
                        // this step fills them.
                        dbConn.Execute(@"alter TABLE Sales_invoice ADD uom         INTEGER");

                        //defaults
                        dbConn.Execute(@"alter TABLE defaults ADD salesBill_Format      INTEGER       DEFAULT (1)");
                        // The two prefix columns, currency_decimal_size and the three brokerage
                        // settings below all start NULL in existing defaults rows.
                        dbConn.Execute(@"alter TABLE defaults ADD salesBill_Prefix      VARCHAR (10)");
                        dbConn.Execute(@"alter TABLE defaults ADD creditBill_Prefix     VARCHAR (10)");
                        dbConn.Execute(@"alter TABLE defaults ADD currency_decimal_size INTEGER");
                        dbConn.Execute(@"alter TABLE defaults ADD brokerage_rate_type   INTEGER");
                        dbConn.Execute(@"alter TABLE defaults ADD brokerage_rate        NUMERIC");
                        dbConn.Execute(@"alter TABLE defaults ADD brokerage_label       VARCHAR (50) ");
                        // This writes 1 into salesBill_Format on every existing defaults row. The
                        // column's DEFAULT (1) covers rows inserted later.
                        dbConn.Execute(@"update defaults set salesBill_Format = 1 ");

                        //Backup details
                        dbConn.Execute(@"alter TABLE Backup_details ADD restoreToFileName VARCHAR (100)  ");

                        //company
                        dbConn.Execute(@"alter TABLE company ADD Sales_bill_Summary_Info VARCHAR (100)  ");

                        //items
                        dbConn.Execute(@"alter TABLE Items ADD packing       VARCHAR (30) ");

                        //update unit column in items
                        dbConn.Execute(@"update Items  set Unit =(select id from unit_type ut where ut.name=unit limit 1 )");

                        //update company set version name
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        // The version is written as the last statement in the same transaction. It
                        // is therefore recorded only when all of the step's changes commit. After
                        // a rollback the old version stays, and the step is tried again on the
                        // next start.
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Any exception in the step ends here. All of its changes are undone,
                        // including the version, the busy window is closed and the exception is
                        // passed on, so DBMigrate runs no later entry.
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            // This is called after dbConn is disposed, outside any transaction of this step.
            // SQLite does not allow VACUUM inside a transaction.
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds stock and unit columns to Purchase_invoice and unit-based rates to Items, then
        /// records 0.2.5.1. Each group is skipped when its marker column is already present, so
        /// running the step on a file that already has them changes only the version.
        /// </summary>
        private void updateToVer0251(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //purchase invoice
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Purchase_invoice)");
                        if (result1 != null)
                        {
                            // nil_stock alone guards this group: uom and the index are added only
                            // when nil_stock is absent. The index lists uom and nil_stock, so it
                            // must follow both ALTERs.
                            if (result1.Where(s => s.name == "nil_stock").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD nil_stock INTEGER");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD uom         INTEGER");
                                dbConn.Execute(@"CREATE INDEX if not exists  Purchase_invoice_IX_Purchase_invoice_ItemId ON Purchase_invoice (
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
                                                                    nil_stock );");
                            }
                        }

                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Items)");
                        if (result2 != null)
                        {
                            // uom_selling_rate alone guards both uom_selling_rate and uom_mrp.
                            if (result2.Where(s => s.name == "uom_selling_rate").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Items ADD uom_selling_rate NUMERIC");
                                dbConn.Execute(@"alter TABLE Items ADD uom_mrp NUMERIC");
                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            // VACUUMdb is reached only after a successful commit. A failed step has already thrown
            // from the catch block, so it never compacts the file.
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds item and party codes and eight company currency columns, then fills the currency
        /// settings from the first user's culture. Each column group has its own marker check, but
        /// the currency fill runs on every pass of the step.
        /// </summary>
        private void updateToVer0252(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //items
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Items)");
                        if (result2 != null)
                        {
                            if (result2.Where(s => s.name == "code").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Items ADD code  VARCHAR (30)");
                            }
                        }

                        //heads
                        var result3 = dbConn.Query<dynamic>("PRAGMA table_info(Heads)");
                        if (result3 != null)
                        {
                            if (result3.Where(s => s.name == "cust_code").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Heads ADD cust_code   VARCHAR (30)");
                            }
                        }

                        //add columns
                        var result4 = dbConn.Query<dynamic>("PRAGMA table_info(company)");
                        // Currency_Symbol alone decides whether all eight currency columns below
                        // are added.
                        if (result4 != null)
                        {
                            //company
                            if (result4.Where(s => s.name == "Currency_Symbol").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE company ADD Currency_Symbol  VARCHAR (2)");
                                dbConn.Execute(@"alter TABLE company ADD Currency_Formal_Name                   VARCHAR (50)");
                                dbConn.Execute(@"alter TABLE company ADD Currency_Suffix_Symbol_To_Amount       BOOLEAN");
                                dbConn.Execute(@"alter TABLE company ADD Currency_SpaceBetween_Symbol           BOOLEAN");
                                dbConn.Execute(@"alter TABLE company ADD Currency_ShowAmountInMillion           BOOLEAN");
                                // SQLite keeps the declared type text INTEGER (1) but does not
                                // limit the size of the stored value. The same holds for the
                                // second decimal-place column below.
                                dbConn.Execute(@"alter TABLE company ADD Currency_No_Of_DecimalPlace            INTEGER (1)");
                                dbConn.Execute(@"alter TABLE company ADD Currency_Rep_Word_After_Decimal        VARCHAR (50)");
                                dbConn.Execute(@"alter TABLE company ADD Currency_No_Of_DecimalPlace_AmountWord INTEGER (1)");
                            }
                        }

                        //fill default currency symbol
                        var culture = dbConn.Query<string>("select LocalCulture from Users limit 1").DefaultIfEmpty("en-IN").First();
                        // DefaultIfEmpty supplies "en-IN" only when Users has no rows. A NULL
                        // LocalCulture, or a neutral name such as "en", makes RegionInfo throw,
                        // and the step rolls back. For "en-IN", ISOCurrencySymbol is "INR".
                        var regionInfo = new System.Globalization.RegionInfo(culture);

                        // This runs whether or not the currency columns were just added, so it
                        // overwrites these settings in every company row each time the step runs.
                        // Decimal places are fixed at 2 and the word after the decimal at 'paise',
                        // whatever the region. SQLite does not enforce the VARCHAR(2) length, so a
                        // longer symbol is stored as it is.
                        dbConn.Execute("update company  set Currency_No_Of_DecimalPlace=2, Currency_No_Of_DecimalPlace_AmountWord=2, Currency_Symbol=@CurrencySymbol, Currency_Formal_Name=@ISOCurrencySymbol, Currency_Rep_Word_After_Decimal='paise'  ", new { regionInfo.CurrencySymbol, regionInfo.ISOCurrencySymbol });


                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Ensures that Items.code exists, then adds allow_Nill_Stock to Items and
        /// enable_item_name_edit_in_sales to defaults without any check. The step therefore commits
        /// only on a file that has neither of those two columns yet.
        /// </summary>
        private void updateToVer0253(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {

                        //items
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Items)");
                        if (result2 != null)
                        {
                            // This is the same check and column as in step 0.2.5.2. A file that
                            // has already passed through that step skips this ALTER.
                            if (result2.Where(s => s.name == "code").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Items ADD code  VARCHAR (30)");
                            }
                        }
                        // allow_Nill_Stock is added without a check. If it already exists, the
                        // ALTER fails and the step rolls back.
                        dbConn.Execute(@"alter TABLE Items ADD allow_Nill_Stock BOOLEAN");

                        //defaults
                        dbConn.Execute(@"alter TABLE defaults ADD enable_item_name_edit_in_sales BOOLEAN");

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds a stored item name to sales lines, a note to sales headers and a free quantity to
        /// purchase lines. All three are added only when Sales_invoice lacks item_name.
        /// </summary>
        private void updateToVer0254(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //sales invoice
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_invoice)");
                        if (result2 != null)
                        {
                            // item_name alone guards all three additions, including
                            // Sales_header.note and Purchase_invoice.qty_free.
                            if (result2.Where(s => s.name == "item_name").Count() == 0)
                            {
                                // The new text columns start NULL. Sales lines saved before this
                                // step have no stored item name.
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD item_name  VARCHAR (90)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD note  VARCHAR (500)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD qty_free INTEGER");
                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Introduces discount coupons. It adds coupon columns to sales headers and Heads, the
        /// Discount_Coupon and Discount_Items tables with their indexes, three defaults switches
        /// and two Purchase_header reference fields.
        /// </summary>
        private void updateToVer0255(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //sales header
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_header)");
                        if (result2 != null)
                        {
                            // discount_coupon alone guards this block. The tables inside it are
                            // created without IF NOT EXISTS. System.Data.SQLite runs each
                            // statement in the command text in turn.
                            if (result2.Where(s => s.name == "discount_coupon").Count() == 0)
                            {
                                dbConn.Execute(@"alter TABLE Sales_header ADD discount_coupon  VARCHAR (20)");
                                dbConn.Execute(@"alter TABLE Heads ADD discount_coupon  VARCHAR (20)");
                                // Discount_Items has no key or unique index, so the same coupon
                                // and item pair can be stored more than once. Its two indexes only
                                // speed up lookups by coupon, or by coupon and item.
                                dbConn.Execute(@"CREATE TABLE Discount_Coupon (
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
                                        ); ");
                                // The three new switches are added before the update below that
                                // sets them, since the update names all three columns.
                                dbConn.Execute(@"alter TABLE defaults ADD enable_brokerage BOOLEAN");
                                dbConn.Execute(@"alter TABLE defaults ADD enable_coupon BOOLEAN");
                                dbConn.Execute(@"alter TABLE defaults ADD roundDecimaltoNearValue BOOLEAN");
                                // Existing defaults rows start with all three new options turned
                                // on.
                                dbConn.Execute(@"update defaults set roundDecimaltoNearValue =1, enable_brokerage=1, enable_coupon=1");

                                // po_no and requestion_no start NULL in existing purchase headers.
                                dbConn.Execute(@"alter TABLE Purchase_header ADD po_no  VARCHAR (20)");
                                dbConn.Execute(@"alter TABLE Purchase_header ADD requestion_no  VARCHAR (20)");

                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds purchase-return references and an index on them to Purchase_invoice, and creation
        /// tracking columns to Sales_header. Every change depends on Purchase_invoice lacking
        /// inv_no_forstock.
        /// </summary>
        private void updateToVer0256(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //purchase invoice
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Purchase_invoice)");
                        if (result2 != null)
                        {
                            if (result2.Where(s => s.name == "inv_no_forstock").Count() == 0) //for old db, where invoice no value is stored in seperate column
                            {
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD inv_no_forstock VARCHAR(20)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD inv_dt_forStock DATETIME");
                                // This index names the two columns just added, so it must follow
                                // both ALTER statements. It has no IF NOT EXISTS, so an index of
                                // this name already present makes it fail and rolls the step back.
                                dbConn.Execute(@"CREATE INDEX purcahse_return_purchase_no ON Purchase_invoice (
                                            Item_Id,
                                            inv_no_forstock,
                                            inv_dt_forStock
                                        );");
                                // createdBy and createdOn are filled from modifiedBy and
                                // modifiedOn just below, so earlier bills have creation values.
                                // modifiedCount stays NULL.
                                dbConn.Execute(@"alter TABLE Sales_header ADD createdBy INTEGER");
                                dbConn.Execute(@"alter TABLE Sales_header ADD createdOn   DATETIME ");
                                dbConn.Execute(@"alter TABLE Sales_header ADD  modifiedCount   INTEGER");
                                // A row whose modifiedBy or modifiedOn is NULL keeps NULL in the
                                // matching created column.
                                dbConn.Execute(@"update Sales_header set  createdBy=modifiedBy,createdOn =modifiedOn;");//for old  data null fields
                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// This is the largest step. It links items to groups by id, adds the custom field table
        /// and spare fld columns, and creates the stock register, its header and the Locations
        /// table. It also adds stock journal and verification settings and rebuilds three invoice
        /// indexes to include Loc_Id. Every change depends on Items lacking group_Id.
        /// </summary>
        private void updateToVer0257(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //fix missing group for item in primary [added missing group]
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Items)");
                        if (result1 != null)
                        {
                            if (result1.Where(s => s.name == "group_Id").Count() == 0) //for old db
                            {
                                dbConn.Execute(@"alter TABLE Items ADD group_Id INTEGER");
                                // Each item's gpname text is matched against
                                // Item_groups.group_name. An item whose text has no match gets
                                // NULL. When several groups share a name, limit 1 without ORDER BY
                                // takes whichever row SQLite returns first.
                                dbConn.Execute(@"update Items set group_Id = (select id from Item_groups where item_groups.group_name=items.gpname limit 1);");
                                // Each index is dropped before it is created again. CREATE INDEX
                                // IF NOT EXISTS leaves an existing index of the same name
                                // untouched, so without the drop the old column list would stay.
                                dbConn.Execute(@"DROP INDEX IF EXISTS [item-gpname];");
                                dbConn.Execute(@"DROP INDEX IF EXISTS [CoverIndex-Items];");
                                // The DROP just above removed any index of this name, so this IF
                                // NOT EXISTS always creates the index on group_Id.
                                dbConn.Execute(@"CREATE INDEX if not exists [item-gpname] ON Items (
                                            group_Id
                                        );");
                                dbConn.Execute(@"CREATE INDEX if not exists [CoverIndex-Items] ON Items (
                                            name,
                                            alias,
                                            group_Id,
                                            unit,
                                            vat_head_Id,
                                            rack_no,
                                            barcode,
                                            code
                                        );");

                                //adding columns
                                dbConn.Execute(@"CREATE TABLE Custom_field_master (
                                                            Id    INTEGER      PRIMARY KEY
                                                                               UNIQUE
                                                                               NOT NULL,
                                                            label VARCHAR (80),
                                                            show  BOOLEAN,
                                                            print BOOLEAN
                                                        ); ");
                                // This creates 80 label slots with ids 1 to 80. UNION removes
                                // duplicates, but all 80 values differ. label, show and print
                                // start as NULL.
                                dbConn.Execute(@" insert into Custom_Field_Master (Id)
                                            select 1 union  select 2 union select 3 union  select 4 union select 5 union select 6  union  select 7 union select 8 union select 9 union select 10 union
                                            select 11 union  select 12 union select 13 union  select 14 union select 15 union select 16  union  select 17 union select 18 union select 19 union select 20 union
                                            select 21 union  select 22 union select 23 union  select 24 union select 25 union select 26  union  select 27 union select 28 union select 29 union select 30 union
                                            select 31 union  select 32 union select 33 union  select 34 union select 35 union select 36  union  select 37 union select 38 union select 39 union select 40 union
                                            select 41 union  select 42 union select 43 union  select 44 union select 45 union select 46  union  select 47 union select 48 union select 49 union select 50 union
                                            select 51 union  select 52 union select 53 union select 54 union select 55 union select 56  union select 57 union select 58 union select 59 union select 60 union
                                            select 61 union select 62 union select 63 union select 64 union select 65 union select 66  union select 67 union select 68 union select 69 union select 70  union
                                            select 71 union select 72 union select 73 union select 74 union select 75 union select 76  union select 77 union select 78 union select 79 union select 80 ");
                                // Spare text columns fld1 to fld5 are added to Purchase_header,
                                // Purchase_invoice, company, Heads and Sales_header. Items gets
                                // fld1 to fld10. All of them start NULL.
                                dbConn.Execute(@"alter TABLE Purchase_header ADD fld1 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_header ADD fld2 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_header ADD fld3 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_header ADD fld4 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_header ADD fld5 VARCHAR(30)");
                                // Loc_Id is added here on both invoice tables. It must exist
                                // before the index re-creations further down that list it.
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD Loc_Id    INTEGER");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD fld1 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD fld2 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD fld3 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD fld4 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Purchase_invoice ADD fld5 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE company ADD fld1 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE company ADD fld2 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE company ADD fld3 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE company ADD fld4 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE company ADD fld5 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Heads ADD fld1 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Heads ADD fld2 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Heads ADD fld3 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Heads ADD fld4 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Heads ADD fld5 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld1 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld2 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld3 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld4 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld5 VARCHAR(100)");

                                dbConn.Execute(@"alter TABLE Items ADD fld6 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld7 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld8 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld9 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD fld10 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD fld1 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD fld2 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD fld3 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD fld4 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_header ADD fld5 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD Loc_Id    INTEGER");
                                // The key is the triple ref_no, ref_dt, ledger_type. A second row
                                // with the same triple is rejected.
                                dbConn.Execute(@"CREATE TABLE Stock_register_header (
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
                                                    ledger_type ) ); ");
                                // Stock_register has no key and no foreign key. A line is tied to
                                // its Stock_register_header row only by matching ref_no, ref_dt
                                // and ledger_type, which the first index below covers together
                                // with type.
                                dbConn.Execute(@"CREATE TABLE Stock_register (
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
                                                    fld5            VARCHAR (100) ); ");
                                dbConn.Execute(@"CREATE INDEX [coverindex-stockregister-key] ON Stock_register (
                                                        ref_no,
                                                        ref_dt,
                                                        ledger_type,
                                                        type ); ");
                                dbConn.Execute(@"CREATE INDEX [coverindiex-stock_register] ON Stock_register (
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
                                        uom ); ");//uom is must while calculating closing stock group by mrp or item_name
                                dbConn.Execute(@"alter TABLE defaults ADD stockJournal_no INTEGER");
                                dbConn.Execute(@"alter TABLE defaults ADD physicalStock_no INTEGER");
                                // Both counters start at 1 in the existing defaults rows.
                                dbConn.Execute(@"update defaults set stockJournal_no = 1, physicalStock_no=1  ");
                                // The three enable switches start NULL in existing defaults rows,
                                // unlike the two counters set just above.
                                dbConn.Execute(@"alter TABLE defaults ADD enable_stock_journal BOOLEAN");
                                dbConn.Execute(@"alter TABLE defaults ADD enable_stock_verification BOOLEAN");
                                dbConn.Execute(@"alter TABLE defaults ADD enable_locations BOOLEAN");

                                //update indexes
                                dbConn.Execute(@"DROP INDEX IF EXISTS [Purchase_invoice_IX_Purchase_invoice_Batch];");
                                // This index is rebuilt so that Loc_Id joins the batch lookup
                                // columns mrp, batch_no, batch_dt, Item_Id, qty and rate.
                                dbConn.Execute(@"CREATE INDEX if not exists Purchase_invoice_IX_Purchase_invoice_Batch ON Purchase_invoice (
                                                        mrp,
                                                        batch_no,
                                                        batch_dt,
                                                        Item_Id,
                                                        qty,
                                                        rate,
                                                        Loc_Id  ); ");
                                dbConn.Execute(@"DROP INDEX IF EXISTS [Purchase_invoice_IX_Purchase_invoice_ItemId];");
                                dbConn.Execute(@"CREATE INDEX  if not exists Purchase_invoice_IX_Purchase_invoice_ItemId ON Purchase_invoice (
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
                                            Loc_Id); ");
                                // This is dropped and recreated so that Loc_Id, added to
                                // Sales_invoice above, joins the key.
                                dbConn.Execute(@"DROP INDEX IF EXISTS [Sales_invoice_IX_Sales_Invoice_Item];");
                                dbConn.Execute(@"CREATE INDEX if not exists Sales_invoice_IX_Sales_Invoice_Item ON Sales_invoice (
                                        Item_Id,
                                        mrp,
                                        qty,
                                        type,
                                        batch_no,
                                        batch_dt,
                                        rate,
                                        Loc_Id); ");

                                // Locations is created with no rows.
                                dbConn.Execute(@"CREATE TABLE Locations (
                                                    Id          INTEGER     PRIMARY KEY
                                                                            UNIQUE,
                                                    name        VARCHAR (100),
                                                    is_deleted BOOLEAN); ");
                            }
                        }


                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds a free-quantity switch, a company logo, dob and photo on Heads, lc and photo on
        /// Items, and qty_free on Stock_register. It also creates RegisterationInfo. Every change
        /// depends on defaults lacking enable_free_qty.
        /// </summary>
        private void updateToVer0258(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //defaults
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(defaults)");
                        if (result1 != null)
                        {
                            if (result1.Where(s => s.name == "enable_free_qty").Count() == 0) //for old db
                            {
                                dbConn.Execute(@"alter TABLE defaults ADD enable_free_qty BOOLEAN");
                                // Stock_register is created in step 0.2.5.7. VersionHistory order
                                // runs that step first, so the table exists by the time this ALTER
                                // runs.
                                dbConn.Execute(@"alter TABLE Stock_register ADD qty_free NUMERIC");
                                dbConn.Execute(@"alter TABLE company ADD company_logo BLOB");
                                dbConn.Execute(@"alter TABLE Heads ADD dob DATETIME");
                                dbConn.Execute(@"alter TABLE Heads ADD photo VARCHAR (100) ");
                                dbConn.Execute(@"alter TABLE Items ADD lc NUMERIC ");
                                dbConn.Execute(@"alter TABLE Items ADD photo VARCHAR (100) ");
                                // Every item's lc starts equal to its mrp.
                                dbConn.Execute(@"update items set lc=mrp ");

                                dbConn.Execute(@"CREATE TABLE RegisterationInfo (
                                                RegisteredDate DATETIME,
                                                Serial         VARCHAR (100),
                                                KeyInfo        VARCHAR (500),
                                                Company        VARCHAR (150),
                                                AgentName      VARCHAR (150),
                                                FromDate       DATETIME,
                                                ToDate         DATETIME );");
                            }
                        }


                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds spare text columns to sales lines, an alternate currency on company, alt_net_amount
        /// on sales headers and SupportType on RegisterationInfo. Every change depends on
        /// Sales_header lacking alt_net_amount.
        /// </summary>
        private void updateToVer0259(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //sales header
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_header)");
                        if (result1 != null)
                        {
                            // The marker column is added near the end of this block. The whole
                            // block is in one transaction, so a failure anywhere in it leaves the
                            // marker absent, and the block is tried again on the next start.
                            if (result1.Where(s => s.name == "alt_net_amount").Count() == 0) //for old db
                            {
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD fld1 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD fld2 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD fld3 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD fld4 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD fld5 VARCHAR(30)");
                                dbConn.Execute(@"alter TABLE defaults ADD show_Item_profile_margin_in_Sales BOOLEAN");
                                dbConn.Execute(@"alter TABLE company ADD EnableAltCurrency BOOLEAN");
                                dbConn.Execute(@"alter TABLE company ADD AltCurrencyConvertionRate NUMERIC");
                                // AltCurrency_Symbol uses the same VARCHAR(2) declaration as
                                // Currency_Symbol from step 0.2.5.2. SQLite does not enforce that
                                // length.
                                dbConn.Execute(@"alter TABLE company ADD AltCurrency_Symbol VARCHAR(2)");
                                dbConn.Execute(@"alter TABLE company ADD AltCurrency_Formal_Name  VARCHAR(50)");
                                dbConn.Execute(@"alter TABLE company ADD AltCurrency_Rep_Word_After_Decimal  VARCHAR(50)");
                                dbConn.Execute(@"alter TABLE company ADD AltCurrency_No_Of_DecimalPlace INTEGER");
                                dbConn.Execute(@"alter TABLE Sales_header ADD alt_net_amount NUMERIC");
                                // This relies on RegisterationInfo from step 0.2.5.8.
                                dbConn.Execute(@"alter TABLE RegisterationInfo ADD SupportType INTEGER");
                            }
                        }


                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds item discount, free pack and special field columns, the one-row software_type flag
        /// table and a backup retention interval. It also replaces the Interests table with
        /// Invoice_Payment_Details. Every change depends on Items lacking discount_per.
        /// </summary>
        private void updateToVer02510(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //items
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Items)");
                        if (result1 != null)
                        {
                            if (result1.Where(s => s.name == "discount_per").Count() == 0) //for old db
                            {
                                dbConn.Execute(@"alter TABLE Items ADD discount_per NUMERIC");
                                dbConn.Execute(@"alter TABLE Items ADD discount_max_amt NUMERIC");
                                dbConn.Execute(@"alter TABLE Items ADD free_qty_pack NUMERIC");
                                dbConn.Execute(@"alter TABLE Items ADD free_qty_pack_issue NUMERIC");

                                dbConn.Execute(@"alter TABLE Items ADD splFld1 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD splFld2 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD splFld3 VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Items ADD splFld4 VARCHAR(100)");

                                dbConn.Execute(@"CREATE TABLE software_type ( IsMedical BOOLEAN,IsSupermarket BOOLEAN );");
                                // software_type holds exactly one row, with both flags 0.
                                dbConn.Execute(@" insert into software_type (IsMedical,IsSupermarket) values (0,0)");
                                // retain_Interval starts NULL. The next statement drops Interests
                                // together with its rows and has no IF EXISTS, so a file without
                                // that table fails there and the whole step rolls back.
                                dbConn.Execute(@"alter TABLE Backup_details ADD retain_Interval NUMERIC");

                                //Invoice payment
                                dbConn.Execute(@"DROP TABLE Interests;
                                            CREATE TABLE Invoice_Payment_Details (
                                                party_id   INTEGER (5)   NOT NULL
                                                                         COLLATE NOCASE,
                                                bill_no    NVARCHAR (20) COLLATE NOCASE,
                                                bill_dt    DATETIME,
                                                type       NVARCHAR (1)  COLLATE NOCASE,
                                                ref_type   NVARCHAR (10) COLLATE NOCASE,
                                                amount     NUMERIC,
                                                crdr       NVARCHAR (2)  COLLATE NOCASE,
                                                interest_paid    NUMERIC,
                                                modifiedBy INTEGER,
                                                modifiedOn DATETIME      DEFAULT (datetime('now', 'localtime') ) 
                                            );
                                            CREATE INDEX coverindianIPD ON Invoice_Payment_Details (
                                                party_id,
                                                bill_no,
                                                bill_dt,
                                                type,
                                                ref_type );");
                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds address columns to Heads and trial columns to RegisterationInfo, and replaces
        /// Invoice_Payment_Details with Invoice_payment. It also creates Sales_payment and
        /// Payment_mode and sets each head's Balance_bybill to 0. All of it depends on
        /// RegisterationInfo lacking TrialDuration.
        /// </summary>
        private void updateToVer0260(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(RegisterationInfo)");
                        if (result1 != null)
                        {
                            // TrialDuration alone guards every change in this block, including the
                            // Heads columns and the payment tables.
                            if (result1.Where(s => s.name == "TrialDuration").Count() == 0) //for old db
                            {
                                //adding columns
                                #region heads
                                dbConn.Execute(@"alter TABLE Heads ADD city NVARCHAR (200)");
                                dbConn.Execute(@"alter TABLE Heads ADD state NVARCHAR (200)");
                                dbConn.Execute(@"alter TABLE Heads ADD country NVARCHAR (200)");
                                // zipcode is declared NVARCHAR (6), the same as
                                // Sales_address.zipcode in step 0.2.6.2. SQLite does not enforce
                                // that length.
                                dbConn.Execute(@"alter TABLE Heads ADD zipcode NVARCHAR (6)");
                                #endregion

                                #region registrationInfo
                                // Both trial columns start NULL. TrialDuration is added second,
                                // and it is the column the check above looks for.
                                dbConn.Execute(@"alter TABLE RegisterationInfo ADD TrialFromDate DATETIME");
                                dbConn.Execute(@"alter TABLE RegisterationInfo ADD TrialDuration NUMERIC");
                                #endregion

                                #region Sales Payment Info
                                // Invoice_Payment_Details is dropped with its rows, not copied.
                                // Invoice_payment takes its place with a different column set.
                                dbConn.Execute(@"DROP TABLE Invoice_Payment_Details;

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
                                                vra_type); ");
                                // Sales_payment has no key. Rows for a bill are found through the
                                // index over bill_no, bill_dt, type and payment_mode_id, which
                                // does not require uniqueness.
                                dbConn.Execute(@"  CREATE TABLE Sales_payment (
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
                                                payment_mode_id );");
                                // Payment_mode starts empty, and its id is not declared as a key.
                                dbConn.Execute(@"  CREATE TABLE Payment_mode (
                                                id   INTEGER,
                                                description NVARCHAR (100)  COLLATE NOCASE,
                                                modifiedBy INTEGER,
                                                modifiedOn DATETIME      DEFAULT (datetime('now', 'localtime') ) ); ");
                                // Balance_bybill is set to 0 on every head.
                                dbConn.Execute(@"update Heads set Balance_bybill=0;");
                                #endregion
                            }
                        }

                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }

        /// <summary>
        /// Adds city, state, country and zipcode to Sales_address, in two separately checked
        /// groups, then records 0.2.6.2.
        /// </summary>
        private void updateToVer0262(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //sales  address
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_address)");
                        if (result1 != null)
                        {
                            // city and zipcode are checked separately. A table that already has
                            // city but lacks zipcode still gets zipcode.
                            if (result1.Where(s => s.name == "city").Count() == 0) //for old db
                            {
                                //adding columns
                                dbConn.Execute(@"alter TABLE Sales_address ADD city NVARCHAR (200)");
                                // state and country have no check of their own. They are added
                                // only when city is absent.
                                dbConn.Execute(@"alter TABLE Sales_address ADD state NVARCHAR (200)");
                                dbConn.Execute(@"alter TABLE Sales_address ADD country NVARCHAR (200)");
                            }
                        }

                        // The column list is read again, so it reflects any columns just added
                        // above.
                        var result2 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_address)");
                        if (result2 != null)
                        {
                            if (result2.Where(s => s.name == "zipcode").Count() == 0) //for old db
                            {
                                //adding columns
                                dbConn.Execute(@"alter TABLE Sales_address ADD zipcode NVARCHAR (6)");
                            }
                        }
                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }


        /// <summary>
        /// Moves item pricing and tax into their own tables. It creates Tax_Informations,
        /// Price_Informations, Item_rates, Item_uom and two report tables, builds tax rows from
        /// Items' vat values, and writes one Item_rates row per item. Two later blocks separately
        /// add the Reports_Info columns and rows and Sales_invoice.expire_dt. The three blocks
        /// depend on Heads.price_Id, Reports_Info.file and Sales_invoice.expire_dt.
        /// </summary>
        private void updateToVer0266(string ver)
        {
            Views.WindowBusy wb = Utility.Instance.getBusyDialog("");
            wb.Show();
            takeBackupOfDataFile(ver.Replace(".", "-"));
            using (var dbConn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                dbConn.Open();
                using (var trans = dbConn.BeginTransaction())
                {
                    try
                    {
                        //heads
                        var result1 = dbConn.Query<dynamic>("PRAGMA table_info(Heads)");
                        if (result1 != null)
                        {
                            // price_Id is added first and starts NULL on every head.
                            if (result1.Where(s => s.name == "price_Id").Count() == 0) //for old db
                            {
                                dbConn.Execute(@"alter TABLE Heads ADD price_Id INTEGER");
                                // Id is a plain integer key that this step supplies itself.
                                // tax_head_Id is 4 on every row this step inserts, the Nil Tax row
                                // included.
                                dbConn.Execute(@"CREATE TABLE Tax_Informations (
                                            Id          INTEGER       NOT NULL
                                                                      PRIMARY KEY,
                                            description NVARCHAR (50) COLLATE NOCASE,
                                            percentage  NUMERIC,
                                            tax_head_Id INTEGER,
                                            modifiedBy  INTEGER,
                                            modifiedOn  DATETIME      DEFAULT (datetime('now', 'localtime') ) 
                                        ); ");
                                // Id 1 is kept for Nil Tax. The rates inserted below start at 2,
                                // and items without tax point to 1.
                                dbConn.Execute(@"INSERT INTO Tax_Informations (Id,description,percentage,tax_head_Id,modifiedBy)
                             VALUES(1,'Nil Tax',0,4,1); ");
                                // Id is supplied explicitly here too, starting with the single row
                                // inserted below.
                                dbConn.Execute(@"  CREATE TABLE Price_Informations (
                                            Id          INTEGER       NOT NULL
                                                                      PRIMARY KEY,
                                            description NVARCHAR (50) COLLATE NOCASE,
                                            currency  NVARCHAR (50) COLLATE NOCASE,
                                            sort_order INTEGER,
                                            Currency_Symbol NVARCHAR (2) COLLATE NOCASE,
                                            counter_sales_price BOOLEAN,
                                            modifiedBy  INTEGER,
                                            modifiedOn  DATETIME      DEFAULT (datetime('now', 'localtime') )  ); ");
                                // This creates a single price list with id 1. Every Item_rates row
                                // filled below uses price_Id 1.
                                dbConn.Execute(@"INSERT INTO Price_Informations (Id,description,currency,Currency_Symbol,modifiedBy) VALUES(1,'Selling Rate','INR','Rs',1); ");
                                // Item_rates has no key. The index below covers lookups by item,
                                // price list and tax.
                                dbConn.Execute(@"CREATE TABLE Item_rates (
                                        item_Id          INTEGER,
                                        price_Id         INTEGER,
                                        rate             NUMERIC,
                                        is_tax_inclusive BOOLEAN,
                                        tax_Id           INTEGER,
                                        max_discount_amt     NUMERIC,
                                        discount_amt     NUMERIC,
                                        discount_per     NUMERIC ); ");

                                dbConn.Execute(@"CREATE INDEX coverindiex_item_price ON Item_rates (
                                        item_Id,
                                        price_Id,
                                        tax_Id ); ");

                                // Item_uom is created empty. Nothing in this step copies
                                // Unit_of_measures into it.
                                dbConn.Execute(@"CREATE TABLE Item_uom (
                                            item_Id         INTEGER,
                                            landing_cost       NUMERIC,
                                            selling_rate       NUMERIC,
                                            base_Unit       INTEGER,
                                            alt_Unit        INTEGER,
                                            base_qty        NUMERIC,
                                            alt_qty         NUMERIC ); ");

                                dbConn.Execute(@"CREATE INDEX coverindiex_Item_uom ON Item_uom (
                                            item_Id,
                                            base_Unit,
                                            alt_Unit ); ");

                                //fill the price and tax head id
                                List<long> taxValues = dbConn.Query<long>("select distinct vat from Items where vat>0").ToList();
                                // Tax ids are handed out from 2 upward, one per distinct vat
                                // value. Example: vat values 5, 12 and 18 give ids 2, 3 and 4,
                                // described as "Tax 5%", "Tax 12%" and "Tax 18%". The query has no
                                // ORDER BY, so which id each rate gets follows the order SQLite
                                // returns them in.
                                if (taxValues != null && taxValues.Count > 0)
                                {
                                    // The id advances only when a row is inserted, so the ids stay
                                    // consecutive from 2.
                                    int taxHeadId = 2;//Tax list starts with column Id =2 (1 is reserved for Nil Tax)
                                    foreach (long taxValue in taxValues)
                                    {
                                        if (taxValue > 0)
                                        {
                                            // The percentage is stored as the same integer read
                                            // from Items, so the lookup for each item below finds
                                            // its row by equal percentage.
                                            dbConn.Execute(@"INSERT INTO Tax_Informations (Id,description,percentage,tax_head_Id,modifiedBy)
                                        VALUES(@taxHeadId,@description,@taxValue,4,1); ", new { taxHeadId, description = "Tax " + taxValue + "%", taxValue });
                                            taxHeadId++;
                                        }
                                    }
                                }

                                //fill item_rates and tax_head ids
                                var result = dbConn.Query("select Id, mrp,selling_rate,ifnull(vat,0) as vat,discount, discount_per, discount_max_amt from Items").ToList();
                                // This builds one Item_rates row per item. A failure for any item
                                // is passed on, so the whole step is rolled back as below.
                                foreach (var item in result)
                                {
                                    try
                                    {
                                        // The values come from a dynamic row, so each is converted
                                        // to its typed local at run time. A failed conversion is
                                        // rethrown below and rolls the step back.
                                        long item_id = item.Id;
                                        decimal? selling_rate = item.selling_rate;
                                        long? vat = item.vat;
                                        // Items with vat 0 are linked to id 1, Nil Tax. ifnull
                                        // turns a NULL vat into 0. Items whose vat matches no
                                        // Tax_Informations row also fall back to 1 through
                                        // DefaultIfEmpty(1).
                                        long taxId = 1;
                                        // Example: an item with vat 12 looks up the
                                        // Tax_Informations row whose percentage is 12. If that row
                                        // got Id 3 above, the item's Item_rates row stores tax_Id
                                        // 3.
                                        if (vat > 0)
                                        {
                                            //fill the tax head in  item>rate table
                                            taxId = dbConn.Query<long>("select Id from Tax_Informations where percentage=@vat", new { vat }).DefaultIfEmpty(1).FirstOrDefault();
                                        }
                                        decimal? discount = item.discount;
                                        // discount_per and discount_max_amt on Items come from
                                        // step 0.2.5.10.
                                        decimal? discount_Per = item.discount_per;
                                        decimal? max_Discount_Amt = item.discount_max_amt;
                                        // A NULL rate, discount, discount_per or discount_max_amt
                                        // is stored as 0. is_tax_inclusive is left NULL.
                                        dbConn.Execute(@"INSERT INTO Item_rates (item_Id,price_Id,rate,tax_Id,discount_amt, discount_per, max_discount_amt)
                                        VALUES(@item_id,1,@rate,@taxId,@discount,@discount_Per,@max_Discount_Amt); ", new { item_id, rate = selling_rate ?? 0, taxId, discount = discount ?? 0, discount_Per = discount_Per ?? 0, max_Discount_Amt = max_Discount_Amt ?? 0 });
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }
                                // Reports_Info is created here with three columns only. The block
                                // further down adds the remaining columns and the nine rows,
                                // depending on the file column.
                                dbConn.Execute(@"CREATE TABLE Reports_Info (
                                            Id          INTEGER      PRIMARY KEY,
                                            name        VARCHAR (50),
                                            report_type INTEGER  ); ");
                                dbConn.Execute(@"CREATE TABLE Reports_Info_version (
                                            report_Id  INTEGER,
                                            file       BLOB,
                                            modifiedBy INTEGER,
                                            modifiedOn DATETIME DEFAULT (datetime('now', 'localtime') )  ); ");
                                dbConn.Execute(@"CREATE INDEX coverindex_Reports_Info_version ON Reports_Info_version ( report_Id  ); ");
                            }
                        }

                        // This check runs even when the block above was skipped. A file whose
                        // Reports_Info lacks file therefore still gets the columns and rows.
                        var result4 = dbConn.Query<dynamic>("PRAGMA table_info(Reports_Info)");
                        if (result4 != null)
                        {
                            // The rows inserted below use fixed Ids 1 to 9. report_type is 1 for
                            // the five sales bill layouts, 2 for the two label layouts, 3 for
                            // Voucher and 4 for Adjustment.
                            if (result4.Where(s => s.name == "file").Count() == 0) //for old db
                            {
                                // In the rows inserted below, permission is 1 for Ids 3, 4 and 5
                                // and 0 for the other six.
                                dbConn.Execute(@"alter TABLE Reports_Info ADD permission INTEGER");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD file BLOB");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD draft_file BLOB");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD filename VARCHAR(100)");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD is_draft BOOLEAN");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD modifiedBy  INTEGER");
                                dbConn.Execute(@"alter TABLE Reports_Info ADD modifiedOn  DATETIME ");
                                //insert data
                                dbConn.Execute(@"INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (1, 'Simple Bill', 1, NULL, NULL, NULL, 0, 'SalesBillSimple.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (2, 'Thermal Roll (79mm)', 1, NULL, NULL, NULL, 0, 'SalesBillThermalRole.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (3, 'Classic Template', 1, NULL, NULL, NULL, 1, 'SalesBillClassic.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (4, 'Modern Template', 1, NULL, NULL, NULL, 1, 'SalesBillModern.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (5, 'Thermal receipt (57MM)', 1, NULL, NULL, NULL, 1, 'SalesBill57MM.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (6, 'A4 paper (65 labels)', 2, NULL, NULL, NULL, 0, 'rptLabelA4.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (7, 'Role 1.5x1 inch', 2, NULL, NULL, NULL, 0, 'rptLabelRole.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (8, 'Voucher', 3, NULL, NULL, NULL, 0, 'rptVoucher.repx', 1, '2017-03-26 07:30:19');
                                            INSERT INTO Reports_Info (Id, name, report_type, file, draft_file, is_draft, permission, filename, modifiedBy, modifiedOn) VALUES (9, 'Adjustment', 4, NULL, NULL, NULL, 0, 'rptJournal.repx', 1, '2017-03-26 07:30:19'); ");
                                // This sets salesBill_Format to 1 on every defaults row and
                                // overwrites any other value stored since step 0.2.5.0.
                                dbConn.Execute(@"update defaults set salesBill_Format=1");
                            }
                        }
                        var result3 = dbConn.Query<dynamic>("PRAGMA table_info(Sales_invoice)");
                        if (result3 != null)
                        {
                            // expire_dt is checked on its own, apart from the checks above.
                            if (result3.Where(s => s.name == "expire_dt").Count() == 0) //for old db,
                            {
                                dbConn.Execute(@"alter TABLE Sales_invoice ADD expire_dt  DATETIME ");
                            }
                        }


                        //update  version
                        dbConn.Execute("update company  set application_vershion = @ver", new { ver });
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        wb.Close();
                        throw;
                    }
                }
            }
            DBHelper.Instance.VACUUMdb();
            wb.Close();
        }
        /// <summary>
        /// Copies the data file into the Data folder under the application base directory before a
        /// step changes it. It is called outside the step's try block, so a failed copy stops the
        /// migration before any schema change.
        /// </summary>
        private void takeBackupOfDataFile(string currentVer)
        {
            #region Back up database file
            // The shared connection is closed before the data file is copied.
            DBHelper.Instance.Close();
            string sourceFile = DBHelper.Instance.SqliteDBPath;
            // The company name is read from the first company row returned and goes into the
            // backup name. A NULL name makes the Replace call throw, which ends the step before
            // its transaction starts.
            string name = DBHelper.Instance.DbConnection.ExecuteScalar<string>("select name from company");
            // Example: company "My Shop" and currentVer "0-2-5-1" give
            // "My_Shop-0-2-5-1Migrate.bkp" before GetSafeFilename is applied. The name is then
            // joined to BaseDirectory and "Data\".
            string destinationFile = System.AppDomain.CurrentDomain.BaseDirectory + @"Data\" + Utility.Instance.GetSafeFilename(name.Replace(" ", "_")) + "-" + currentVer + "Migrate.bkp";
            // Because overwrite is true, a step that runs again after a rollback replaces its own
            // earlier copy instead of failing on the existing file.
            System.IO.File.Copy(sourceFile, destinationFile, true);
            #endregion
        }
    }
}
