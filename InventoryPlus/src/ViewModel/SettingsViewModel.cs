/*
 * Backs the settings screen. LoadContent fills the company, default and backup records, plus the
 * ledger, price, tax and custom-field lists, from the database, then starts loadAsyncData to build
 * the printer and currency lists on a background task. Each save method opens its own SQLite
 * connection and transaction, writes one record or collection, and rolls back and rethrows on
 * failure. The price and tax master methods pick insert, update or delete from a numeric code and
 * then call LoadContent, so every list is rebuilt afterwards. LoadContent has to run before any
 * save, since the saves work on the objects it loads.
 */
using Business.Entities.Entities;
using Common.Utilities;
using GalaSoft.MvvmLight;
using InventoryPlus.DataSet;
using static InventoryPlus.Library.Utility;
using LocalResources;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Dapper;
using System.Globalization;
using System.Reflection;
using System.Drawing.Printing;
using System.Threading.Tasks;
using ModelBase;

namespace InventoryPlus.ViewModel
{
    public class SettingsViewModel : ViewModelBase
    {

        #region Private Variable
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private company _Company;
        private defaults _Defaults;
        private Backup_details _BackupDetails;

        /// <summary>
        /// These four lists are cut from one ordered read of the heads table in LoadContent.
        /// </summary>
        private List<Heads> _BankAccountLedger;
        private List<Heads> _ExpenseLedger;
        private List<Heads> _IncomeLedger;
        private List<Heads> _CashAccountLedger;
        private List<string> _printerColl;
        private List<ChoiceList> _PrinterPaperColl;
        private List<string> _BrokerageLabel;
        private List<ChoiceList> _BrokerageType;
        private ObservableCollection<Business.Entities.Entities.Custom_field_master> _customfieldmasterColl;
        /// <summary>
        /// Maps ISO currency codes to a currency symbol. It is filled on a background task, so it
        /// stays null until that task assigns it.
        /// </summary>
        private Dictionary<string, string> _CurrencyDetails;
        private Price_Informations _SelectedPriceInformations;
        /// <summary>
        /// Replaced on every LoadContent, so the view rebinds to fresh rows after each price save.
        /// </summary>
        private ObservableCollection<Price_Informations> _PriceInformationsColl;

        private Tax_Informations _SelectedTaxInformations;
        private ObservableCollection<Tax_Informations> _TaxInformationsColl;
        private List<Heads> _VatLedgerColl;

        #endregion

        #region Constructor

        /// <summary>
        /// Nothing is loaded here; the view calls LoadContent before the properties hold data.
        /// </summary>
        public SettingsViewModel()
        {
        }
        #endregion

        #region Property Service

        public company Company
        {
            get
            {
                return _Company;
            }

            set
            {
                _Company = value;
                RaisePropertyChanged("Company");
            }
        }

        public defaults Defaults
        {
            get
            {
                return _Defaults;
            }

            set
            {
                _Defaults = value;
                RaisePropertyChanged("Defaults");
            }
        }

        public Backup_details BackupDetails
        {
            get
            {
                return _BackupDetails;
            }

            set
            {
                _BackupDetails = value;
                RaisePropertyChanged("BackupDetails");
            }
        }

        public List<Heads> BankAccountLedger
        {
            get
            {
                return _BankAccountLedger;
            }

            set
            {
                _BankAccountLedger = value;
                RaisePropertyChanged("BankAccountLedger");
            }
        }

        public List<Heads> ExpenseLedger
        {
            get
            {
                return _ExpenseLedger;
            }

            set
            {
                _ExpenseLedger = value;
                RaisePropertyChanged("ExpenseLedger");
            }
        }

        public List<Heads> IncomeLedger
        {
            get
            {
                return _IncomeLedger;
            }

            set
            {
                _IncomeLedger = value;
                RaisePropertyChanged("IncomeLedger");
            }
        }

        public List<Heads> CashAccountLedger
        {
            get
            {
                return _CashAccountLedger;
            }

            set
            {
                _CashAccountLedger = value;
                RaisePropertyChanged("CashAccountLedger");
            }
        }

        public List<string> PrinterColl
        {
            get
            {
                return _printerColl;
            }

            set
            {
                _printerColl = value;
                RaisePropertyChanged("PrinterColl");
            }
        }

        public List<ChoiceList> PrinterPaperColl
        {
            get
            {
                return _PrinterPaperColl;
            }

            set
            {
                _PrinterPaperColl = value;
                RaisePropertyChanged("PrinterPaperColl");
            }
        }

        public List<string> BrokerageLabel
        {
            get
            {
                return _BrokerageLabel;
            }

            set
            {
                _BrokerageLabel = value;
                RaisePropertyChanged("BrokerageLabel");
            }
        }

        public List<ChoiceList> BrokerageType
        {
            get
            {
                return _BrokerageType;
            }

            set
            {
                _BrokerageType = value;
                RaisePropertyChanged("BrokerageType");
            }
        }

        public ObservableCollection<Business.Entities.Entities.Custom_field_master> CustomfieldmasterColl
        {
            get
            {
                return _customfieldmasterColl;
            }

            set
            {
                _customfieldmasterColl = value;
                RaisePropertyChanged("CustomfieldmasterColl");
            }
        }

        public Dictionary<string, string> CurrencyDetailColl
        {
            get
            {
                return _CurrencyDetails;
            }

            set
            {
                _CurrencyDetails = value;
                RaisePropertyChanged("CurrencyDetailColl");
            }
        }

        public Price_Informations SelectedPriceInformations
        {
            get
            {
                return _SelectedPriceInformations;
            }

            set
            {
                // A null assignment is ignored, but the notification still fires, so the binding
                // reads the previous selection back. The save methods therefore keep the last
                // chosen entry as their target.
                if (value != null)
                {
                    _SelectedPriceInformations = value;
                }
                RaisePropertyChanged("SelectedPriceInformations");
            }
        }

        public ObservableCollection<Price_Informations> PriceInformationsColl
        {
            get
            {
                return _PriceInformationsColl;
            }

            set
            {
                _PriceInformationsColl = value;
                RaisePropertyChanged("PriceInformationsColl");
            }
        }

        public Tax_Informations SelectedTaxInformations
        {
            get
            {
                return _SelectedTaxInformations;
            }

            set
            {
                // Like the price selection, null is ignored so the tax save methods keep a target.
                if (value != null)
                {
                    _SelectedTaxInformations = value;
                }
                RaisePropertyChanged("SelectedTaxInformations");
            }
        }

        public ObservableCollection<Tax_Informations> TaxInformationsColl
        {
            get
            {
                return _TaxInformationsColl;
            }

            set
            {
                _TaxInformationsColl = value;
                RaisePropertyChanged("TaxInformationsColl");
            }
        }

        public List<Heads> VatLedgerColl
        {
            get
            {
                return _VatLedgerColl;
            }

            set
            {
                _VatLedgerColl = value;
                RaisePropertyChanged("VatLedgerColl");
            }
        }
        #endregion

        #region Public Function
        /// <summary>
        /// Order matters here. LoadDefaults refreshes the shared settings before Company and
        /// Defaults are taken from them. Company has to be set before loadAsyncData, because its
        /// task reads the company's currency fields.
        /// </summary>
        public void LoadContent()
        {
            LoadBrokerageLabel();
            // Builds one choice per BrokerageType enum value, using the integer value as Id and
            // its description as the display text.
            BrokerageType = Enum.GetValues(typeof(BrokerageType)).Cast<BrokerageType>().Select(_BrokerageType => new ChoiceList { Id = (int)_BrokerageType, DisplayName = _BrokerageType.GetDescription() }).ToList();
            PrinterPaperColl = Library.Utility.Instance.GetReportCollection(1);
            RaisePropertyChanged("BrokerageType");
            InventoryPlus.Library.Utility.Instance.LoadDefaults();
            Company = InventoryPlus.Library.Utility.Instance.CompanySettings;
            Defaults = InventoryPlus.Library.Utility.Instance.DefaultSettings;
            // FirstOrDefault leaves BackupDetails null when the table has no rows.
            BackupDetails = DBHelper.Instance.DbConnection.GetList<Backup_details>().FirstOrDefault();
            // One ordered read of all heads serves the four ledger lists below, each filtered in
            // memory by group id and keeping the head order. VatLedgerColl is read separately,
            // with its group id passed as a query filter.
            var headcoll = DBHelper.Instance.DbConnection.GetList<Heads>().OrderBy(s => s.head).ToList();
            CustomfieldmasterColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>().ToObservableCollection();
            PriceInformationsColl = DBHelper.Instance.DbConnection.GetList<Price_Informations>().ToObservableCollection();
            TaxInformationsColl = DBHelper.Instance.DbConnection.GetList<Tax_Informations>().ToObservableCollection();
            VatLedgerColl = DBHelper.Instance.DbConnection.GetList<Heads>(new { group_id = 42 }).ToList();
            BankAccountLedger = new List<Heads>();
            BankAccountLedger.AddRange(headcoll.Where(s => s.Group_Id == 19));
            ExpenseLedger = new List<Heads>();
            ExpenseLedger.AddRange(headcoll.Where(s => s.Group_Id == 11));
            IncomeLedger = new List<Heads>();
            IncomeLedger.AddRange(headcoll.Where(s => s.Group_Id == 14));
            CashAccountLedger = new List<Heads>();
            // The cash group id comes from the shared utility instance rather than a literal.
            CashAccountLedger.AddRange(headcoll.Where(s => s.Group_Id == InventoryPlus.Library.Utility.Instance.CashAccount));

            loadAsyncData();
            // These notifications repeat ones the setters already raised, so bound controls
            // refresh once more after every list is set.
            RaisePropertyChanged("BackupDetails");
            RaisePropertyChanged("Defaults");
            RaisePropertyChanged("Company");
            RaisePropertyChanged("BankAccountLedger");
            RaisePropertyChanged("ExpenseLedger");
            RaisePropertyChanged("IncomeLedger");
            RaisePropertyChanged("CashAccountLedger");
        }

        /// <summary>
        /// Starts a thread-pool task and returns at once, so LoadContent does not wait for printers
        /// or currencies. Both properties are assigned on that task, and the notifications at its
        /// end tell bindings to read them again.
        /// </summary>
        public void loadAsyncData()
        {
            Task _task = new Task(obj =>
            {
                try
                {
                    // The list is assigned before it is filled, so a binding that reads it early
                    // can see it partly built.
                    PrinterColl = new List<string>();
                    //add print list of names to coll
                    foreach (String printer in PrinterSettings.InstalledPrinters)
                    {
                        PrinterColl.Add(printer);
                    }
                    // Takes every specific (non-neutral) culture and skips any whose LCID cannot
                    // form a RegionInfo. It keeps one entry per ISO currency code, with the symbol
                    // from the first culture found, so the many cultures that use EUR give a
                    // single "EUR" key.
                    CurrencyDetailColl = (from c in CultureInfo.GetCultures(CultureTypes.AllCultures)
                                          where !c.IsNeutralCulture
                                          let ri = (new Func<RegionInfo>(delegate ()
                                          {
                                              try
                                              {
                                                  return new RegionInfo(c.LCID);
                                              }
                                              catch { return null; }
                                          }))()
                                          where ri != null
                                          group ri by ri.ISOCurrencySymbol into g
                                          select new { g.Key, First = g.First().CurrencySymbol })
                                         .ToDictionary(x => x.Key, x => x.First);
                    // Adds the company's saved currency code with its saved symbol when no culture
                    // supplied it, so the stored choice can still be selected.
                    if (!CurrencyDetailColl.ContainsKey(Company.Currency_Formal_Name) && !String.IsNullOrWhiteSpace(Company.Currency_Formal_Name))
                    {
                        CurrencyDetailColl.Add(Company.Currency_Formal_Name, Company.Currency_Symbol);
                    }
                }
                catch (Exception exx)
                {
                    // A failure is logged and swallowed, leaving whichever lists were already
                    // assigned; the notifications below still run.
                    _logger.Error(exx, exx.Message);
                }

                //Must fire when thread is completed to refresh data.
                RaisePropertyChanged("PrinterColl");
                RaisePropertyChanged("CurrencyDetailColl");

            }, "StartBackgroundTasks");
            _task.Start();

        }

        /// <summary>
        /// Fills the four brokerage labels from localized button resources, in this fixed order.
        /// </summary>
        private void LoadBrokerageLabel()
        {
            BrokerageLabel = new List<string>();
            BrokerageLabel.Add(ButtonResources.Brokerage_Brokers);
            BrokerageLabel.Add(ButtonResources.Brokerage_Salesman);
            BrokerageLabel.Add(ButtonResources.Brokerage_Brokerage);
            BrokerageLabel.Add(ButtonResources.Brokerage_Commission);

            RaisePropertyChanged("BrokerageLabel");
        }

        /// <summary>
        /// Adds a currency code with an empty symbol. Dictionary.Add throws ArgumentException when
        /// the code is already present, and that case also skips the notification.
        /// </summary>
        public void AddCurrencyDetailColl(string key)
        {
            CurrencyDetailColl.Add(key, "");
            RaisePropertyChanged("CurrencyDetailColl");
        }

        /// <summary>
        /// Updates the company record read by LoadContent in its own transaction.
        /// </summary>
        public void SaveCompany()
        {
            using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Update(Company);

                        transaction.Commit();
                        // Runs only after a successful commit, so the shared currency formatting
                        // follows the stored values.
                        Library.Utility.Instance.UpdateCurrencyFormat();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the Defaults object loaded from the shared settings; any failure rolls back and
        /// reaches the caller.
        /// </summary>
        public void SaveDefaults()
        {
            using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Update(Defaults);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the backup record read by LoadContent; BackupDetails is null when that table was
        /// empty.
        /// </summary>
        public void SaveBackupDeatils()
        {
            using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Update(BackupDetails);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the Period column, passing the converted string through SQLite date(). With
        /// no WHERE clause, it applies to every company row.
        /// </summary>
        public void SaveFinancialYear()
        {
            using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Execute("update company set Period = date(@Period)", new { Period = Company.Period.ConvertToDbStringDateOnly() });
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Updates each custom field definition in one transaction, so either every change is
        /// stored or none is. Rows are only updated, never inserted or deleted.
        /// </summary>
        public void SaveCustomField()
        {
            using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var item in CustomfieldmasterColl)
                        {
                            conn.Update(item);
                        }
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// saveType 1 inserts, 2 updates and 3 deletes the selected price entry. A null selection
        /// or any other code writes nothing but still reloads. Each branch opens its own connection
        /// and transaction and rethrows after rollback.
        /// </summary>
        public void SavePriceInformationMaster(int saveType)
        {
            if (saveType == 1 && SelectedPriceInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Insert(SelectedPriceInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (saveType == 2 && SelectedPriceInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Update(SelectedPriceInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (saveType == 3 && SelectedPriceInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Delete(SelectedPriceInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
            // refreshing listview
            LoadContent();
        }

        /// <summary>
        /// Uses the same codes as the price method. LoadContent replaces the collection but leaves
        /// SelectedTaxInformations pointing at the object just written or deleted.
        /// </summary>
        public void SaveTaxInformationMaster(int saveType)
        {
            if (saveType == 1 && SelectedTaxInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Insert(SelectedTaxInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (saveType == 2 && SelectedTaxInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Update(SelectedTaxInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (saveType == 3 && SelectedTaxInformations != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Delete(SelectedTaxInformations);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
            // refreshing listview
            LoadContent();
        }
        #endregion
    }
}
