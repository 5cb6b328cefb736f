/*
 * Holds one shared, application-wide session state and the helpers the screens call: company
 * settings, financial-year and login dates, defaults, item groups, units and a lazily loaded item
 * list. CompanySettings stays null until UpdateFinancialYear reads it. UpdateCurrencyFormat,
 * Backup and the date fields all depend on it, so that method has to run before them.
 * UpdateFinancialYear then calls ValidateSupport, which sets RegisterSupport and
 * SupportRegistered. GetReportCollection later filters reports by that registration, and the
 * auto-updater receives the flag. Role checks read the current thread's CustomPrincipal, and the
 * ledger helpers fold debit and credit columns into balances labelled DB or CR. Backups, version
 * checks, item price loading and report lookups all go through DBHelper's shared connection.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using Business.Entities.Entities;
using InventoryPlus.DataSet;
using InventoryPlus.Views;
using C1.C1Zip;
using System.IO;
using System.ServiceModel;
using ModelBase.Bases;
using System.Configuration;
using Hardcodet.Wpf.TaskbarNotification;
using System.Drawing;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AutoUpdaterDotNET;
using Common.Utilities;
using Dapper;
using InventoryPlus.Views.CustomControl;
using Microsoft.Win32;
using NLog.Targets;

namespace InventoryPlus.Library
{
    /// <summary>
    /// Only one object of this class is ever created, through Instance, so every value set here is
    /// seen by every caller in the process.
    /// </summary>
    public class Utility
    {
        #region Fields

        /// <summary>
        /// The single shared object, created on the first read of Instance and returned on every
        /// read after that.
        /// </summary>
        private static Utility instance;

        /// <summary>
        /// Cached software_type row. SoftwareType reloads it while it is null or its rowid is 0.
        /// </summary>
        private software_type _softwaretype;
        /// <summary>
        /// Backing field for ItemsColl. Null means the next read queries the database again, and
        /// LoadDefaults sets it to null for exactly that reason.
        /// </summary>
        private List<Items> _ItemsColl;
        #endregion

        #region Constructors

        /// <summary>
        /// A private constructor means Instance is the only way to obtain an object.
        /// </summary>
        private Utility()
        {
        }
        #endregion

        #region Singleton class

        /// <summary>
        /// Creates the object on first access and reuses it afterwards, so data loaded by one
        /// screen is visible to all others.
        /// </summary>
        public static Utility Instance
        {
            get
            {
                if (instance == null)
                    instance = new Utility();

                return instance;
            }

        }
        #endregion

        #region User-defined enums

        /// <summary>
        /// GrantAccess compares the ToString names of these members with the principal's role
        /// strings. Renaming a member therefore changes which role it matches. The attribute
        /// supplies the resource key for the localized label.
        /// </summary>
        public enum AccessRights
        {
            [Common.Utilities.LocalizedDescription("RoleAdministrator", typeof(LocalResources.LabelResources))]
            Administrator = 1,
            [Common.Utilities.LocalizedDescription("RoleContributor", typeof(LocalResources.LabelResources))]
            Contributor = 2,
            [Common.Utilities.LocalizedDescription("RoleViewer", typeof(LocalResources.LabelResources))]
            Viewer = 3,
            [Common.Utilities.LocalizedDescription("RolePurchaseContributor", typeof(LocalResources.LabelResources))]
            PurchaseContributor = 4,
            [Common.Utilities.LocalizedDescription("RolePurchaseView", typeof(LocalResources.LabelResources))]
            PurchaseView = 5,
            [Common.Utilities.LocalizedDescription("RoleVoucherContributor", typeof(LocalResources.LabelResources))]
            VoucherContributor = 6,
            [Common.Utilities.LocalizedDescription("RoleVoucherView", typeof(LocalResources.LabelResources))]
            VoucherView = 7,
            [Common.Utilities.LocalizedDescription("RoleSalesContributor", typeof(LocalResources.LabelResources))]
            SalesContributor = 8,
            [Common.Utilities.LocalizedDescription("RoleSalesAddNewUser", typeof(LocalResources.LabelResources))]
            SalesAddNewUser = 9,
            [Common.Utilities.LocalizedDescription("RoleSalesView", typeof(LocalResources.LabelResources))]
            SalesView = 10,
            [Common.Utilities.LocalizedDescription("RoleMasterEntryContributor", typeof(LocalResources.LabelResources))]
            MasterEntryContributor = 11,
            [Common.Utilities.LocalizedDescription("RoleMasterEntryView", typeof(LocalResources.LabelResources))]
            MasterEntryView = 12,
            [Common.Utilities.LocalizedDescription("RoleReportsView", typeof(LocalResources.LabelResources))]
            ReportsView = 13,
            [Common.Utilities.LocalizedDescription("RoleCustomerContributor", typeof(LocalResources.LabelResources))]
            CustomerContributor = 14,
            [Common.Utilities.LocalizedDescription("RoleSupplierContributor", typeof(LocalResources.LabelResources))]
            SupplierContributor = 15,
        }

        /// <summary>
        /// Numbered from 1, so the default value 0 is not a member. Each member's label comes from
        /// the resource key in its attribute.
        /// </summary>
        public enum StockType
        {
            [Common.Utilities.LocalizedDescription("Manage_Stock_by_Quantity", typeof(LocalResources.LabelResources))]
            Quantity = 1,
            [Common.Utilities.LocalizedDescription("Manage_Stock_by_Batch", typeof(LocalResources.LabelResources))]
            Batch = 2,
            [Common.Utilities.LocalizedDescription("Manage_Stock_Is_Not_Required", typeof(LocalResources.LabelResources))]
            None =3,
            [Common.Utilities.LocalizedDescription("GroupType_Service", typeof(LocalResources.LabelResources))]
            Service =4
        }

        /// <summary>
        /// Explicit values 1 to 4. Changing them changes any stored number that refers to them.
        /// </summary>
        public enum StockRegisterType
        {
            StockJornal=1,
            StockVerification=2,
            SplitStock=3,
            Sales=4,
        }

        /// <summary>
        /// Trader is 0 and the rest follow implicitly as 1 to 4. Inserting a member in the middle
        /// shifts every later value.
        /// </summary>
        public enum UserTypes
        {
            Trader=0,
            Customer,
            Case_In_Hand,
            CreditCard,
            GiftCard
        }

        /// <summary>
        /// percentage is 1, and amount and qty follow as 2 and 3.
        /// </summary>
        public enum BrokerageType
        {
            [Common.Utilities.LocalizedDescription("BrokerageType_percentage", typeof(LocalResources.LabelResources))]
            percentage=1,
            [Common.Utilities.LocalizedDescription("BrokerageType_amount", typeof(LocalResources.LabelResources))]
            amount,
            [Common.Utilities.LocalizedDescription("BrokerageType_qty", typeof(LocalResources.LabelResources))]
            qty,
        }

        /// <summary>
        /// The save modes the users, ledger and stock journal screens pass: 1 adds, 2 updates,
        /// 3 deletes.
        /// </summary>
        public enum StatusType
        {
            New = 1,
            modify = 2,
            delete = 3
        }
        #endregion
        #region Methods

        #region Properties


        /// <summary>
        ///     Currency used in the system
        /// </summary>
        public static string Currency { get; set; }

        /// <summary>
        /// Keys are culture names such as en-IN and values are the display names. LoadLocalLang
        /// replaces the whole dictionary.
        /// </summary>
        public Dictionary<string, string> languageCodsList { get; set; }

        /// <summary>
        /// Report key mapped to display text. LoadReportOtherDropDownMenu replaces the whole
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> ReportsPluginList { get; set; }

        /// <summary>
        /// This getter and the account getters that follow return fixed ids rather than reading
        /// them from the database. Changing one changes which ledger row every caller of that
        /// property points at.
        /// </summary>
        public long TradeCreditor
        {
            get
            {
                return 44;
            }
        }

        public long TradeDebtor
        {
            get
            {
                return 43;
            }
        }

        public long SundryCreditor
        {
            get
            {
                return 18;
            }
        }

        public long SundryDebtor
        {
            get
            {
                return 31;
            }
        }

        public long CashAccount
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        ///     Account head for purchase transactions
        /// </summary>
        public long AccountPurchase
        {
            get
            {
                return 6;

            }
        }

        public long AccountSales
        {
            get
            {
                return 5;
            }
        }

        public long BankAccount
        {
            get
            {
                return 19;
            }
        }

        /// <summary>
        /// Ledger heads automatically created and updated through transactions
        /// </summary>
        public string[] LedgerExtractonFromTransactions
        {
            get
            {
                // Builds a new array on every read, holding the seven ids as strings ("5" through
                // "42"), so callers compare them as text, not as numbers.
                return ("5,6,11,14,19,20,42").Split(',');
            }
        }

        /// <summary>
        ///     Current login date
        /// </summary>
        public DateTime LoginDate { get; set; }

        /// <summary>
        ///     Financial Year start date
        /// </summary>
        public DateTime FyearStart { get; set; }

        /// <summary>
        /// Financial Year end date
        /// </summary>
        public DateTime FyearEnd { get; set; }

        /// <summary>
        ///     Application default settings
        /// </summary>
        public defaults DefaultSettings { get; set; }

        /// <summary>
        ///     Company settings
        /// </summary>
        public company CompanySettings { get; set; }

        /// <summary>
        ///     Item Categories
        /// </summary>
        public ObservableCollection<Item_groups> ItemsGroups { get; set; }

        /// <summary>
        ///     Item Units
        /// </summary>
        public List<Unit_type> UnitType { get; set; }

        /// <summary>
        /// Not set anywhere in this class. It keeps its default of false until a caller assigns it.
        /// </summary>
        public bool DefectSubmitted { get; set; }

        /// <summary>
        /// Reset to false at the start of ValidateSupport and set to true only when a registration
        /// row matches this machine's serial.
        /// </summary>
        public bool SupportRegistered { get; set; }

        /// <summary>
        /// Stays null until ValidateSupport finds a match. GetReportCollection treats null as
        /// support type 0.
        /// </summary>
        public RegisterationInfo RegisterSupport { get; set; }

        public software_type SoftwareType
        {
            get
            {
                // Lazy load of the first software_type row. If the table is empty, FirstOrDefault
                // returns null and the query runs again on every read.
                if (_softwaretype == null || _softwaretype.rowid == 0)
                {
                    _softwaretype = DBHelper.Instance.DbConnection.Query<software_type>("select rowid,IsMedical from software_type").FirstOrDefault();
                }
                return _softwaretype;
            }
        }

        public bool BatchStockHandlingLIFO { get; set; }

        /// <summary>
        /// Stays null until LoadItemPrice finishes, and doubles as the marker that rates have
        /// already been attached to the items.
        /// </summary>
        public List<Item_rates> ItemsRatesColl { get; set; }

        public List<Items> ItemsColl
        {
            get
            {
                // Loads every item joined to its group, ordered by name, and copies the group name
                // and stock type onto each item. Because the join is inner, items whose group_id
                // has no matching group are left out. The assignment goes through the setter,
                // which fills _ItemsColl.
                if (_ItemsColl == null)
                {
                    ItemsColl = DBHelper.Instance.DbConnection.Query<Items>("select i.*, ig.group_name as gpname, ig.stock_type as stock_type from items i inner join item_groups ig on i.group_id=ig.id order by i.name").ToList();
                }

                return _ItemsColl;
            }
            set { _ItemsColl = value; }
        }

        public CustomIdentity Identity
        {
            // Requires the thread principal to be a CustomPrincipal. Otherwise the as-cast gives
            // null and reading Identity throws NullReferenceException.
            get { return (System.Threading.Thread.CurrentPrincipal as CustomPrincipal).Identity; }
        }
        /// <summary>
        /// Reloads the first defaults row, the groups sorted by name and the units sorted by name,
        /// then clears the item cache so the next ItemsColl read queries again. ItemsRatesColl is
        /// not touched, so LoadItemPrice attaches rates only while that list is still null.
        /// </summary>
        public void LoadDefaults()
        {
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
            ItemsGroups = new ObservableCollection<Item_groups>(DBHelper.Instance.DbConnection.GetList<Item_groups>().OrderBy(s => s.group_name).ToList());
            UnitType = DBHelper.Instance.DbConnection.GetList<Unit_type>().OrderBy(s => s.name).ToList();
            ItemsColl = null;
            LoadLocalLang();
            LoadReportOtherDropDownMenu();
        }

        /// <summary>
        /// Derives the financial year from the company's Period and picks the login date. The end
        /// date is the start plus one year minus one day, so a year starting on the first of a
        /// month ends on the last day of the previous month one year later.
        /// </summary>
        public void UpdateFinancialYear()
        {
            // The first company row is used. If the table is empty, CompanySettings is null and
            // the next line throws.
            CompanySettings = DBHelper.Instance.DbConnection.GetList<company>().FirstOrDefault();

            FyearStart = CompanySettings.Period;
            FyearEnd = CompanySettings.Period.AddYears(1).AddDays(-1);
            // Today is the default login date. It changes only when a last entry date exists and
            // today falls outside the financial year.
            Instance.LoginDate = DateTime.Now.Date;

            if (CompanySettings.last_date_of_entry != null)
            {
                // trip to initial state if user change system date to earlier back date which eventually get the trial alive 
                if ((DateTime.Now.Date < FyearStart.Date) || (DateTime.Now.Date > FyearEnd.Date))
                {
                    // Clamps the last entry date into the financial year. With today outside the
                    // year, a last entry before FyearStart gives FyearStart, one after FyearEnd
                    // gives FyearEnd, and one inside the year is used as it is.
                    if (CompanySettings.last_date_of_entry.Value.Date < Instance.FyearStart.Date)
                        Instance.LoginDate = Instance.FyearStart.Date;
                    else if (CompanySettings.last_date_of_entry.Value.Date > Instance.FyearEnd.Date)
                        Instance.LoginDate = Instance.FyearEnd.Date;
                    else
                        Instance.LoginDate = CompanySettings.last_date_of_entry.Value.Date;
                }

            }
            // Order matters here. The currency format needs CompanySettings, loaded above, and
            // ValidateSupport filters registrations by the LoginDate computed above, so both must
            // come after those steps.
            UpdateCurrencyFormat();
            ValidateSupport();
        }

        /// <summary>
        /// Loads the registrations whose FromDate..ToDate range covers LoginDate, compared as dates
        /// through SQLite's date(). It keeps a row only when both its Serial and its decrypted
        /// KeyInfo equal this machine's serial, and the first such row becomes RegisterSupport. An
        /// exception, for example from decryption, is logged at debug level and leaves
        /// SupportRegistered false.
        /// </summary>
        public void ValidateSupport()
        {
            _logger.Debug("ValidateSupport");
            SupportRegistered = false;
            try
            {
                List<RegisterationInfo> reg = DBHelper.Instance.DbConnection.GetList<RegisterationInfo>("where date(ToDate)>=date(@loginDate) and date(FromDate)<=date(@loginDate)", new { loginDate = Instance.LoginDate.ConvertToDbStringDateOnly() }).ToList();
                var serial = RegisterInventoryPlus.getSerial();
                // The same predicate is applied here and on the next line, so the row stored in
                // RegisterSupport is always one that passed this count.
                if (reg != null && reg.Count(s => s.Serial == serial && EncryptionHelper.Decrypt(s.KeyInfo) == serial) > 0)
                {
                    RegisterSupport = reg.Where(s => s.Serial == serial && EncryptionHelper.Decrypt(s.KeyInfo) == serial).FirstOrDefault();
                    SupportRegistered = true;
                    _logger.Debug("ValidateSupport success");
                }
            }

            catch (Exception e)
            {
                _logger.Debug("ValidateSupport exception" + e.Message);
            }
        }

        public void UpdateCurrencyFormat()
        {
            // Builds a .NET standard numeric format string from the decimal places. A setting of 2
            // gives "N2", which formats 1234.5 as 1,234.50 under en-US culture.
            Currency = "N" + CompanySettings.Currency_No_Of_DecimalPlace.ToString();
        }

        /// <summary>
        /// Walks the list in its given order and keeps a running total of credit minus debit,
        /// counting null as zero. Each row gets the absolute total, a label (negative is DB; zero
        /// or positive is CR) and a 1-based Id. The input objects are changed in place. Example:
        /// credit 100 gives 100 CR, then debit 150 gives 50 DB.
        /// </summary>
        public  List<General_Ledger> GetRunningBalance(List<General_Ledger> lstLedger)
        {
            ulong id = 0;
            decimal balance = 0.00m;
            lstLedger = lstLedger.Select(i =>
            {
                id++;
                balance += (i.credit ?? 0.00m) - (i.debit ?? 0.00m); //negative indicate drcr and positive indicate crdr
                i.type = balance < 0.00m ? "DB" : "CR";
                i.balance = Math.Abs(balance);
                i.Id = id;
                return i;
            }).ToList();
            return lstLedger;
        }

        /// <summary>
        /// Single-row form of GetRunningBalance: credit minus debit for this row alone. Debit 30
        /// with no credit gives a balance of 30 labelled DB, and a zero result is labelled CR.
        /// </summary>
        public  General_Ledger GetBalance(General_Ledger ledger)
        {
            ledger.balance = 0;
            ledger.balance += (ledger.credit ?? 0) - (ledger.debit ?? 0); //negative indicate drcr and positive indicate crdr
            ledger.type = ledger.balance < 0 ? "DB" : "CR";
            ledger.balance = Math.Abs(ledger.balance ?? 0);
            return ledger;
        }

        /// <summary>
        /// Cash form with the opposite sign: a running total of debit minus credit, labelled DB
        /// only while it is above zero. Example: debit 200 and credit 50 give 150 DB, then credit
        /// 300 gives 150 CR.
        /// </summary>
        public  List<General_Ledger> GetRunningBalanceCash(List<General_Ledger> lstLedger)
        {
            ulong id = 0;
            decimal balance = 0.00m;
            lstLedger = lstLedger.Select(i =>
            {
                id++;
                balance += (i.debit ?? 0.00m) - (i.credit ?? 0.00m);
                i.type = balance > 0.00m ? "DB" : "CR";
                i.balance = Math.Abs(balance);
                i.Id = id;
                return i;
            }).ToList();
            return lstLedger;
        }
        public  General_Ledger GetBalanceCash(General_Ledger ledger)
        {
            ledger.balance = 0;
            // Debit minus credit for this row alone; a positive result is labelled DB, as in
            // GetRunningBalanceCash.
            ledger.balance += (ledger.debit ?? 0.00m) - (ledger.credit ?? 0.00m);
            // A zero result is labelled CR, because only a strictly positive value counts as DB.
            ledger.type = ledger.balance > 0.00m ? "DB" : "CR";
            ledger.balance = Math.Abs(ledger.balance??0.00m);
            return ledger;
        }

        /// <summary>
        /// Builds a fresh dictionary every call. Dictionary.Add throws on a repeated key, so each
        /// culture name may appear only once in this list.
        /// </summary>
        public void LoadLocalLang()
        {
            //default languages
            languageCodsList = new Dictionary<string, string>();
            languageCodsList.Add("en-IN", "English - India");
            languageCodsList.Add("kn-IN", "ಕನ್ನಡ");
            languageCodsList.Add("gu-IN", "ગુજરાતી");
            languageCodsList.Add("ml-IN", "മലയാളം");
            languageCodsList.Add("en-US", "English - United States");
            languageCodsList.Add("en-GB", "English - United Kingdom");
            languageCodsList.Add("hi-IN", "हिन्दी");
            languageCodsList.Add("te-IN", "తెలుగు");
            languageCodsList.Add("ta-IN", "தமிழ்");
            languageCodsList.Add("fr-FR", "French");
            languageCodsList.Add("de-DE", "Germany");
            languageCodsList.Add("ru-RU", "Russia");
            languageCodsList.Add("es-ES", "Spain");
            languageCodsList.Add("it-IT", "Italian");
            languageCodsList.Add("zh-CN", "Chinese");
            languageCodsList.Add("ar-SA", "Arabic");
            languageCodsList.Add("ja-JP", "Japanese");
            languageCodsList.Add("nl-NL", "Dutch");
            languageCodsList.Add("en-PH", "Philippines");
            languageCodsList.Add("el-GR", "Greece");
        }
        public void LoadReportOtherDropDownMenu()
        {
            // Replaced on every call, so entries added elsewhere are lost when LoadDefaults runs
            // again.
            ReportsPluginList = new Dictionary<string, string>();
            ReportsPluginList.Add("SalesByCashiers", "Sales by Cashiers");
        }

        /// <summary>
        /// Returns false when the thread principal is not a CustomPrincipal. Each request type has
        /// its own block of role checks. The Administrator request needs the Administrator role
        /// alone, while the Administrator and Contributor roles satisfy every other listed request.
        /// Requests for Contributor or Viewer match no block and always return false.
        /// </summary>
        public bool GrantAccess(AccessRights requestType)
        {
            var isAllowed = false;
            var cp = System.Threading.Thread.CurrentPrincipal as CustomPrincipal;
            if (cp != null)
            {
                if (requestType == AccessRights.Administrator)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()))
                        isAllowed = true;

                // View requests also accept the Viewer role and the matching contributor role, so
                // a PurchaseContributor can view purchases.
                if (requestType == AccessRights.PurchaseView)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.Viewer.ToString()) || cp.IsInRole(AccessRights.PurchaseContributor.ToString()) || cp.IsInRole(AccessRights.PurchaseView.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.PurchaseContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.PurchaseContributor.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.VoucherView)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.Viewer.ToString()) || cp.IsInRole(AccessRights.VoucherContributor.ToString()) || cp.IsInRole(AccessRights.VoucherView.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.VoucherContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.VoucherContributor.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.SalesView)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.Viewer.ToString()) || cp.IsInRole(AccessRights.SalesContributor.ToString()) || cp.IsInRole(AccessRights.SalesAddNewUser.ToString()) || cp.IsInRole(AccessRights.SalesView.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.SalesContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.SalesContributor.ToString()))
                        isAllowed = true;

                // SalesContributor implies SalesAddNewUser, and SalesAddNewUser in turn satisfies
                // SalesView, the block above.
                if (requestType == AccessRights.SalesAddNewUser)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.SalesContributor.ToString()) || cp.IsInRole(AccessRights.SalesAddNewUser.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.MasterEntryView)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.Viewer.ToString()) || cp.IsInRole(AccessRights.MasterEntryContributor.ToString()) || cp.IsInRole(AccessRights.MasterEntryView.ToString()))
                        isAllowed = true;

                if (requestType == AccessRights.MasterEntryContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.MasterEntryContributor.ToString()))
                        isAllowed = true;

                // Unlike the other view requests, ReportsView does not accept the plain Viewer
                // role.
                if (requestType == AccessRights.ReportsView)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.ReportsView.ToString()))
                        isAllowed = true;
                // Customer and supplier editing are also open to MasterEntryContributor, in
                // addition to their own roles.
                if (requestType == AccessRights.CustomerContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.MasterEntryContributor.ToString()) || cp.IsInRole(AccessRights.CustomerContributor.ToString()))
                        isAllowed = true;
                if (requestType == AccessRights.SupplierContributor)
                    if (cp.IsInRole(AccessRights.Administrator.ToString()) || cp.IsInRole(AccessRights.Contributor.ToString()) || cp.IsInRole(AccessRights.MasterEntryContributor.ToString()) || cp.IsInRole(AccessRights.SupplierContributor.ToString()))
                        isAllowed = true;
            }
            return isAllowed;
        }

        /// <summary>
        /// Loads every Reports_Info row and filters in memory, keeping reports of the given type
        /// whose permission is at or below the registration's SupportType. With no registration,
        /// only reports with permission 0 or lower remain. Convert.ToInt16 throws OverflowException
        /// for an Id above 32767.
        /// </summary>
        public  List<ChoiceList> GetReportCollection(int report)
        {
            long supportType = 0;
            if (Instance.RegisterSupport != null)
                supportType = Instance.RegisterSupport.SupportType;
            return DBHelper.Instance.DbConnection.GetList<Reports_Info>().Where(s => s.report_type == report && s.permission <= supportType).Select(s => new ChoiceList() { Id = Convert.ToInt16(s.Id), DisplayName = s.name }).ToList();
        }

        /// <summary>
        ///     Creates a hashed version of the password.
        /// </summary>
        /// <param name="clearTextPassword">The password from the login screenPlay.</param>
        /// <param name="salt">The user's Salt</param>
        /// <returns>A hashed representation of the password.</returns>
        public string CalculateHash(string clearTextPassword, string salt)
        {
            // The salt is appended after the password before UTF-8 encoding. Any comparison with a
            // stored hash needs the same salt and the same order. The SHA-256 digest is 32 bytes,
            // which Base64 turns into 44 characters.
            var saltedClearTextPassword = Encoding.UTF8.GetBytes(clearTextPassword + salt);
            var hashAlgorithm = new SHA256Managed();
            return Convert.ToBase64String(hashAlgorithm.ComputeHash(saltedClearTextPassword));
        }

        /// <summary>
        /// Returns false only when the backup is not forced and the scheduled next date has not yet
        /// arrived. It returns true otherwise, including when no Backup_details row exists or
        /// autobackup is off and nothing is written.
        /// </summary>
        public bool Backup(bool IsForcedBackup)
        {
            DateTime dtNow = DateTime.Now;
            string strBackfile = GetSafeFilename(CompanySettings.name.Replace(" ", "_"));
            string strBackupFolder = "";
            Backup_details bckp = DBHelper.Instance.DbConnection.GetList<Backup_details>().FirstOrDefault();
            ;
            if (bckp != null && (bckp.autobackup == true || IsForcedBackup))
            {
                // Frequency 0, 1 and 2 put the next allowed backup 1, 7 or 14 days after the last
                // one. Any other value, or no previous date, leaves dtNow at the current time, so
                // the schedule check below passes.
                if (bckp.Frequency == 0)
                {
                    if (bckp.lst_bkp_date != null)
                        dtNow = ((DateTime)bckp.lst_bkp_date).AddDays(1);
                }
                if (bckp.Frequency == 1)
                {
                    if (bckp.lst_bkp_date != null)
                        dtNow = ((DateTime)bckp.lst_bkp_date).AddDays(7);
                }
                if (bckp.Frequency == 2)
                {
                    if (bckp.lst_bkp_date != null)
                        dtNow = ((DateTime)bckp.lst_bkp_date).AddDays(14);
                }


                // A forced backup ignores the schedule.
                if (System.DateTime.Now < dtNow && !IsForcedBackup)
                    return false;


                // This exact setting text puts a day-month-name-year prefix before the file name.
                // Any other setting text is trimmed and appended as a suffix. A company named "My
                // Shop" becomes "My_Shop" first.
                if (bckp.backupfile == "Long Date with .bkp extension")
                    strBackfile = System.DateTime.Now.ToString("dd-MMMM-yyyy") + "-" + strBackfile;
                else
                    strBackfile = strBackfile + bckp.backupfile.Trim();
                //compact then backup
                if (bckp.lst_compac_date == null || DateTime.Now >= ((DateTime)bckp.lst_compac_date).AddDays(7))
                {
                    // Compaction runs at most once every 7 days. The new compaction date is
                    // committed on its own connection, and that connection is disposed before
                    // VACUUMdb runs.
                    using (SQLiteConnection cn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        cn.Open();
                        using (SQLiteTransaction txn = cn.BeginTransaction())
                        {
                            try
                            {
                                //update and update the current data
                                cn.Execute("update Backup_details set lst_compac_date=datetime('" + DateTime.Now.ConvertToDbString() + "')", null, txn);
                                txn.Commit();
                            }
                            catch (Exception )
                            {
                                txn.Rollback();
                                throw;
                            }
                        }
                    }
                    DBHelper.Instance.VACUUMdb();//compact
                }

                // A folder that does not exist, including a null setting, falls back to the
                // application's startup directory. Otherwise a trailing backslash is added so the
                // file name can be appended directly.
                if (!Directory.Exists(bckp.backupdir))
                {
                    strBackupFolder = System.Windows.Forms.Application.StartupPath + @"\";
                }
                else
                {
                    strBackupFolder = bckp.backupdir;

                    if (!string.IsNullOrEmpty(strBackupFolder) && strBackupFolder.Substring(strBackupFolder.Length - 1, 1) != @"\")
                        strBackupFolder = strBackupFolder + @"\";
                }

                // A null compression flag counts as false, giving a plain .bkp copy.
                if (bckp.compresebackup != null && (bool)bckp.compresebackup)
                    strBackfile = strBackupFolder + strBackfile + ".zip";
                else
                    strBackfile = strBackupFolder + strBackfile + ".bkp";
                // The last-backup date and restoreToFileName (the current database path) are
                // committed before the copy or zip is made.
                try
                {
                    //update back up date to current date
                    using (SQLiteConnection cn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        cn.Open();
                        using (SQLiteTransaction txn = cn.BeginTransaction())
                        {
                            try
                            {
                                //update and update the current data
                                cn.Execute("update Backup_details set lst_bkp_date=datetime(@backupDate), restoreToFileName=@restoreFile", new { backupDate = DateTime.Now.ConvertToDbString(), restoreFile = DBHelper.Instance.SqliteDBPath }, txn);
                                txn.Commit();
                            }
                            catch (Exception )
                            {
                                txn.Rollback();
                                throw;
                            }
                        }
                    }
                    if (bckp.compresebackup != null && (bool)bckp.compresebackup) //zip
                    {
                        // Creates the archive at the target path, adds the database file as its
                        // only entry and closes it.
                        C1ZipFile file = new C1ZipFile();
                        file.Create(strBackfile);
                        file.Open(strBackfile);
                        file.Password = "<backup-zip-password>";
                        file.Entries.Add(DBHelper.Instance.SqliteDBPath);
                        file.Close();
                    }
                    else
                        File.Copy(DBHelper.Instance.SqliteDBPath, strBackfile, true);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Access and missing-directory errors are shown to the user, and the method
                    // still returns true. Every other exception is logged and rethrown.
                    MessageBox.Show(ex.Message);
                }
                catch (DirectoryNotFoundException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (Exception e)
                {
                    _logger.Error(e, e.Message);
                    throw e;
                }
            }
            return true;
        }
        /// <summary>
        /// Splits on every character Windows forbids in file names and rejoins the pieces with
        /// underscores, so "A/B:C" becomes "A_B_C".
        /// </summary>
        public  string GetSafeFilename(string filename)
        {

            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));

        }

        public long SalesCountForTrialPeriod()
        {
            // Passes an empty condition, so every Sales_header row is counted.
            return DBHelper.Instance.DbConnection.RecordCount<Sales_header>("");
        }

        /// <summary>
        /// Appends "?getVersion=true" to the given URL and disables caching so each call reaches
        /// the server. Any failure to get a response returns an empty string, which
        /// CheckVersionFound treats as no update. The body is returned whole and untrimmed.
        /// </summary>
        public string GetVersion(string AppCastURL)
        {
            WebRequest request = WebRequest.Create(AppCastURL + (@"?getVersion=true"));
            request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (Exception)
            {
                return "";
            }
            System.IO.Stream receiveStream = response.GetResponseStream();
            System.IO.StreamReader readStream = new System.IO.StreamReader(receiveStream);
            var strVersion = readStream.ReadToEnd();
            response = null;
            return strVersion;
        }

        /// <summary>
        /// Logger named after this class's type, used by ValidateSupport, Backup and getItem.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returns the first attribute of the given type on the assembly, or null if there is none.
        /// </summary>
        private System.Attribute GetAttribute(System.Reflection.Assembly assembly, System.Type attributeType)
        {
            object[] attributes = assembly.GetCustomAttributes(attributeType, false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return (System.Attribute)attributes[0];

        }
        /// <summary>
        /// Runs only for administrators. It reads the auto-updater's remind-later time from the
        /// current user's registry and stops while that time is still ahead. Otherwise it compares
        /// the server version with the entry assembly's version and shows a tray balloon when the
        /// server's is higher. Any exception ends the check silently.
        /// </summary>
        public void CheckVersionFound()
        {
            if (!Instance.GrantAccess(AccessRights.Administrator)) return;
            try
            {
                System.Reflection.Assembly mainAssembly = System.Reflection.Assembly.GetEntryAssembly();

                AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)GetAttribute(mainAssembly, typeof(AssemblyCompanyAttribute));
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)GetAttribute(mainAssembly, typeof(AssemblyTitleAttribute));


                string appTitle = titleAttribute != null ? titleAttribute.Title : mainAssembly.GetName().Name;
                string appCompany = companyAttribute != null ? companyAttribute.Company : string.Empty;

                // Company "X" and title "Y" give Software\X\Y\AutoUpdater. With no company
                // attribute, the path is Software\Y\AutoUpdater.
                string registryLocation = !string.IsNullOrEmpty(appCompany)
                                                  ? string.Format(@"Software\{0}\{1}\AutoUpdater", appCompany, appTitle)
                                                  : string.Format(@"Software\{0}\AutoUpdater", appTitle);

                RegistryKey appKey = Registry.CurrentUser.OpenSubKey(registryLocation);
                if (appKey != null)
                {
                    const string remindLaterTimeCacheKey = "remindlater";
                    object remindLaterTimeCache = appKey.GetValue(remindLaterTimeCacheKey);
                    if (remindLaterTimeCache != null)
                    {
                        // Parsed with en-US rules. While the stored time is later than now, the
                        // method returns without checking the server.
                        DateTime remindLaterTime = Convert.ToDateTime(remindLaterTimeCache.ToString(), CultureInfo.CreateSpecificCulture("en-US"));
                        if (DateTime.Compare(DateTime.Now, remindLaterTime) < 0)
                            return;
                    }
                    appKey.Close();
                }


                Version version = mainAssembly.GetName().Version;

                var strVersion = Instance.GetVersion(ConfigurationManager.AppSettings["UpgradeURL"].ToString());
                if (strVersion.Length > 0 && new Version(strVersion) > version)
                {
                    // The balloon, icon and window are created through the UI dispatcher because
                    // WPF objects must be built on that thread, and this method may be called from
                    // another one.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        UCTNotificationWindow toastWindow = new UCTNotificationWindow();
                        toastWindow.BalloonText = "Upgrade InventoryPlus";
                        toastWindow.BalloonTextDescription = string.Format(LocalResources.LabelResources.AutoUpdateNotificationMessage, strVersion);
                        TaskbarIcon tb = new TaskbarIcon
                        {
                            Icon = new System.Drawing.Icon(
                                Application.GetResourceStream(new Uri("pack://application:,,,/Images/InventoryPlus.ico")).Stream),
                            ToolTipText = string.Format(LocalResources.LabelResources.AutoUpdateNotificationMessage, strVersion)
                        };

                        // A click on the toast, a left or right click on the tray icon, and a
                        // click on the balloon all start the updater.
                        toastWindow.MouseDown += new MouseButtonEventHandler((sender, e) =>
                        {
                             StartAutoUpdater();
                        });
                        tb.TrayLeftMouseDown += new RoutedEventHandler(delegate(object senderTP, RoutedEventArgs eTp)
                        {
                            StartAutoUpdater();
                           
                        });
                        tb.TrayRightMouseDown += new RoutedEventHandler(delegate(object senderTP, RoutedEventArgs eTp)
                        {
                            StartAutoUpdater();
                         
                        });
                        tb.TrayBalloonTipClicked += new RoutedEventHandler(delegate(object senderTP, RoutedEventArgs eTp)
                        {
                            StartAutoUpdater();
                        });
                        // The balloon slides in and stays for 15000 ms, which is 15 seconds.
                        tb.ShowCustomBalloon(toastWindow, PopupAnimation.Slide, 15000);

                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        private void StartAutoUpdater()
        {
            UiServices.SetBusyState();
            // The same UpgradeURL setting used for the version check is passed on, along with the
            // current SupportRegistered flag.
            AutoUpdater.Start(ConfigurationManager.AppSettings["UpgradeURL"].ToString(), "InventoryPlus", InventoryPlus.Library.Utility.Instance.SupportRegistered);
        }


        /// <summary>
        /// Returns a borderless busy window without showing it. The default message text is
        /// replaced only when msg is non-empty.
        /// </summary>
        public WindowBusy getBusyDialog(string msg)
        {
            WindowBusy win = new WindowBusy();
            win.WindowStyle = WindowStyle.None;
            if (!String.IsNullOrEmpty(msg))
                win.txtMessage.Text = msg;
            return win;
        }


        /// <summary>
        /// Loads the item by key, then its rate rows and unit-of-measure rows for that id. A
        /// missing item returns null and no child lists are loaded.
        /// </summary>
        public Items getItem(long Id)
        {
            _logger.Debug("Started getItem");
            Items itm = DBHelper.Instance.DbConnection.Get<Items>(Id);
            if (itm != null)
            {
                itm.item_rates = DBHelper.Instance.DbConnection.Query<Item_rates>("select * from Item_rates where item_Id=" + Id).ToList(); //get latest price
                itm.item_uom = DBHelper.Instance.DbConnection.Query<Item_uom>("select * from Item_uom where item_Id=" + Id).ToList(); // get uom levels
            }
            _logger.Debug("Completed getItem");
            return itm;
        }

        /// <summary>
        /// Searches the item's in-memory rates first, so item_rates must not be null. If there is
        /// no row for priceId, it queries the database for price id 1 instead, and returns null
        /// when that row is missing too.
        /// </summary>
        public Item_rates getItemRate(Items itm, long priceId)
        {
            Item_rates itmRate = itm.item_rates.Where(s => s.item_Id == itm.Id && s.price_Id == priceId).FirstOrDefault();
            if (itmRate == null)
            {
                long selectedPriceId = 1;
                itmRate = DBHelper.Instance.DbConnection.Query<Item_rates>("select * from Item_rates where item_Id=" + itm.Id + " and price_Id=" + selectedPriceId).FirstOrDefault(); //then get the purchase/normal price
            }
            return itmRate;
        }

        public decimal getSellingRate(Items itm, long priceId)
        {
            if (itm == null || itm.item_rates == null)
                return 0.00m;
            // Unlike getItemRate there is no database fallback. No matching row, or a matching row
            // with a null rate, gives 0.
            decimal defValue = 0.00m; return (from s in itm.item_rates where s.item_Id == itm.Id && s.price_Id == priceId select s.rate).DefaultIfEmpty(defValue).FirstOrDefault() ?? 0.00m; //get the price level
        }

        public decimal getItemUOM(Items itm, long uomId)
        {
            // Returns the alt_qty of the first row for that alternate unit. No row, or a quantity
            // of 0, gives 1, so a box of 12 returns 12 and callers never receive zero.
            var ret = (from s in itm.item_uom where s.alt_Unit == uomId select s.alt_qty).DefaultIfEmpty(1.00m).FirstOrDefault();
            if (ret == 0) ret = 1;
            return ret;
        }
        /// <summary>
        /// Does its work only while ItemsRatesColl is null. It loads all rates once and gives each
        /// item its own filtered list. The parallel loop writes only to the item it is handling,
        /// and reading ItemsColl may trigger the item query first.
        /// </summary>
        public void LoadItemPrice()
        {
            if (ItemsRatesColl == null)
            {
                List<Item_rates> _ItemsRatesColl = DBHelper.Instance.DbConnection.GetList<Item_rates>().ToList();
                System.Threading.Tasks.Parallel.ForEach(ItemsColl, objItm =>
                {
                    objItm.item_rates = (from s in _ItemsRatesColl where s.item_Id == objItm.Id select s).ToList();
                });
                // Set only after every item has its rates, so a non-null value means the
                // attachment finished.
                ItemsRatesColl = _ItemsRatesColl;
            }
        }

        /// <summary>
        /// Prefers report bytes stored in the database and otherwise uses the embedded resource
        /// "InventoryPlus.Reports." plus the filename. It returns null when neither exists or the
        /// resource name is not found. rpt is used without a null check, so the id must exist.
        /// </summary>
        public Stream GetReportFile(long Id)
        {
            Stream strm = null;
           Reports_Info rpt = DBHelper.Instance.DbConnection.Get<Reports_Info>(Id);
            if (rpt.file != null && rpt.file.Length != 0)
            {
                strm = new MemoryStream(rpt.file);
            }
            else
                if ((rpt.filename != null && rpt.filename.Length > 0))
                {
                    strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports." + rpt.filename);
                }
            return strm;

        }
        #endregion

        #endregion
    }
}
