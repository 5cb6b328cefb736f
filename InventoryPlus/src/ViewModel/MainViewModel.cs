/*
 * Backs the main window: it tracks which page is shown, keeps the list of recently opened company
 * databases, and starts the work that loads and updates a company. The recent list lives in
 * RecentCompanniesColl. It is loaded at construction and written back to RecentCompannies.xml in
 * the data folder beside the executing assembly each time AddCompany, SetDefaultCompany,
 * DeleteCompanyFromRecentList or UpdateLastLoginDate changes it. AddCompany sets
 * DBHelper.Instance.SqliteDBPath before anything reads the company row, so the database calls made
 * afterwards use that file. LoadDefaultData and LoginBackgroundTasks run their steps on background
 * tasks and return at once without waiting for them.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using LocalResources;
using NLog;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using Business.Entities.Entities;
using InventoryPlusPlugIn;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _CompanyName;
        private ObservableCollection<RecentCompannies> _RecentCompanniesColl;

        public const string CurrentSelectedPagePropertyName = "CurrentSelectedPage";
        private RelayCommand<object> menuItemClickCommand;
        private Dictionary<string, string> _LangColl;
        private Dictionary<string, string> _ReportsColl;
        private bool _SendEmailEnabled;
        private string _Brokerage_Label;
        private ObservableCollection<PluginCollection> _Plugins;
        private bool _ShowReportPlugin;

        /// <summary>
        /// Starting page, shown until a menu click or binding assigns another value.
        /// </summary>
        private string currentSelectedPage = "Home.xaml";

        public string CompanyName
        {
            get { return _CompanyName; }
            set
            {
                _CompanyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }


        public ObservableCollection<RecentCompannies> RecentCompanniesColl
        {
            get { return _RecentCompanniesColl; }
            set
            {
                _RecentCompanniesColl = value;
                RaisePropertyChanged("RecentCompanniesColl");
            }
        }






        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {

            // In design mode LoadContent is skipped, so the designer never reads the
            // recent-company file or calls into Utility.
            if (!IsInDesignMode)
            {
                LoadContent();
            }
        }

        public string CurrentSelectedPage
        {
            get
            {
                return currentSelectedPage;
            }
            set
            {
                // A null value is ignored, so the page shown and the property stay as they were
                // and no change is raised.
                if (value == null)
                    return;
                // Removes either pack-style prefix and keeps the page name, for example
                // "InventoryPlus;component/views/Sales.xaml" becomes "Sales.xaml". Replace matches
                // case exactly, so any other casing passes through unchanged.
                value = value.Replace("views/inventoryplus;component/views/", "").Replace("InventoryPlus;component/views/", "");
                currentSelectedPage = value;
                RaisePropertyChanged(CurrentSelectedPagePropertyName);
            }
        }


        public ICommand MenuItemClick
        {
            get
            {
                // The command is created on the first read and cached, so every binding shares one
                // instance.
                return menuItemClickCommand ??
                       (menuItemClickCommand = new RelayCommand<object>((o) =>
                       {
                           HandleMenuItemClick(o);
                       }));
            }
        }

        public Dictionary<string, string> LangColl
        {
            get { return _LangColl; }
            set
            {
                _LangColl = value;
                RaisePropertyChanged("LangColl");
            }
        }

        public Dictionary<string, string> ReportsColl
        {
            get { return _ReportsColl; }
            set
            {
                _ReportsColl = value;
                RaisePropertyChanged("ReportsColl");
            }
        }

        public bool SendEmailEnabled
        {
            get { return _SendEmailEnabled; }
            set
            {
                _SendEmailEnabled = value; RaisePropertyChanged("SendEmailEnabled");
            }
        }

        public String Brokerage_Label
        {
            get
            {
                // Falls back to the resource text whenever the stored label is null or empty. That
                // includes after LoadDefaultData assigns an empty brokerage_label, and no change
                // notification is raised for the fallback.
                if (string.IsNullOrEmpty(_Brokerage_Label))
                {
                    _Brokerage_Label = ButtonResources.Brokerage_Brokers;
                }
                return _Brokerage_Label;
            }
            set
            {
                _Brokerage_Label = value;
                RaisePropertyChanged("Brokerage_Label");
            }
        }

        public ObservableCollection<PluginCollection> Plugins
        {
            get { return _Plugins; }
            set
            {
                // Notifies only when a different collection reference is assigned. An empty
                // collection leaves ShowReportPlugin as it was, and nothing here ever sets it back
                // to false.
                if (_Plugins != value)
                {
                    _Plugins = value;
                    RaisePropertyChanged("Plugins");
                    if (_Plugins.Count > 0)
                    {
                        ShowReportPlugin = true;
                        RaisePropertyChanged("ShowReportPlugin");
                    }
                }
            }
        }

        public bool ShowReportPlugin
        {
            get { return _ShowReportPlugin; }
            set
            {
                _ShowReportPlugin = value; RaisePropertyChanged("ShowReportPlugin");
            }
        }


        private void HandleMenuItemClick(object e)
        {
            // The busy state is set before the page changes, so it is already active while the new
            // page loads. The parameter's ToString result is passed through the
            // CurrentSelectedPage setter, which strips the prefixes.
            UiServices.SetBusyState();
            CurrentSelectedPage = e.ToString();
        }

        public void LoadContent()
        {
            // The recent list is loaded before the language and report data. LangColl and
            // ReportsColl read Utility's lists only after LoadLocalLang and
            // LoadReportOtherDropDownMenu have run.
            CompanyName = "";
            LoadAllCompany();

            Utility.Instance.LoadLocalLang();
            Utility.Instance.LoadReportOtherDropDownMenu();
            LangColl = Utility.Instance.languageCodsList;
            ReportsColl = Utility.Instance.ReportsPluginList;
        }

        public void LoadAllCompany()
        {
            RecentCompanniesColl = new ObservableCollection<RecentCompannies>();

            RecentCompanniesColl =
                (ObservableCollection<RecentCompannies>)
                    (Serializer.DeserializeFromFile<ObservableCollection<RecentCompannies>>("RecentCompannies.xml",
                        Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data",
                        SerializationFormat.Xml));
            // A null result from deserialization is replaced with an empty collection, so later
            // LINQ calls on RecentCompanniesColl have a list to work on.
            if (RecentCompanniesColl == null)
            {
                RecentCompanniesColl = new ObservableCollection<RecentCompannies>();
            }
        }


        public bool AddCompany(string file)
        {
            bool reply = false;
            // Set first, so DbConnection below reads the company row from the file being added.
            DBHelper.Instance.SqliteDBPath = file;
            try
            {
                //Clear existing company designated as startup company
                if (RecentCompanniesColl.Where(s => s.Path.Trim() == file.Trim()).Count() > 0)
                {
                    // An entry whose trimmed path matches is removed and saved first, so the file
                    // appears at most once after it is re-added.
                    DeleteCompanyFromRecentList(file);
                }
                // Only one entry may be the default. All flags are cleared here, and the new entry
                // takes its flag from the database's IsStartupCompany.
                RecentCompanniesColl.ForEach(s => s.IsDefaultCompany = false);

                var company = DBHelper.Instance.DbConnection.GetList<company>().FirstOrDefault();
                // A hidden company is not added, but it still returns true. By this point any
                // earlier entry for the same path has already been removed and saved.
                if (company.hide_Company == true)
                {
                    return true;
                }

                var _item = new RecentCompannies
                {
                    CompanyName = company.name,
                    Path = file,
                    IsDefaultCompany = company.IsStartupCompany == true ? true : false
                };
                if (company.last_date_of_entry != null)
                {
                    _item.LastAccessed = company.last_date_of_entry.Value;
                }
                // Builds the year span from Period and the day before its anniversary. A period
                // starting in April of year N gives "N-N+1", while one starting on the first of
                // January gives "N-N".
                _item.FinancialYear = company.Period.Year.ToString() + "-" + company.Period.AddYears(1).AddDays(-1).Year.ToString();

                RecentCompanniesColl.Add(_item);
                //reorder list with last access date
                RecentCompanniesColl = RecentCompanniesColl.OrderByDescending(s => s.LastAccessed).ToList().ToObservableCollection();

                Serializer.SerializeToFile(RecentCompanniesColl.ToArray(),
                           "RecentCompannies.xml",
                           Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");

                return true;
            }
            catch (Exception)
            {
            }
            // Reached only when an exception is thrown above; any failure returns false.
            return reply;
        }


        public bool SetDefaultCompany(string file)
        {
            // Flags are cleared before the lookup, so an unknown path leaves no default in memory
            // and nothing is saved. The method returns true whether or not the path matched or the
            // save worked.
            RecentCompanniesColl.ForEach(s => s.IsDefaultCompany = false);
            var item = RecentCompanniesColl.Where(s => s.Path.Trim() == file.Trim()).FirstOrDefault();
            if (item != null)
            {
                try
                {
                    item.IsDefaultCompany = true;
                    Serializer.SerializeToFile(RecentCompanniesColl.ToArray(),
                            "RecentCompannies.xml",
                            Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");
                }
                catch (Exception)
                {

                }
            }
            return true;
        }

        public bool DeleteCompanyFromRecentList(string file)
        {
            try
            {
                // The filtered list is saved before the in-memory collection is replaced. If
                // saving throws, RecentCompanniesColl keeps the entry. Entries are kept unless
                // their Path equals the trimmed argument.
                Serializer.SerializeToFile(RecentCompanniesColl.Where(s => s.Path != file.Trim()).ToList(),
                        "RecentCompannies.xml",
                        Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");

                RecentCompanniesColl = RecentCompanniesColl.Where(s => s.Path != file.Trim()).ToObservableCollection();
            }
            catch (Exception)
            {

            }
            return true;
        }

        public void UpdateNewCompanyDetails(string companyName, DateTime fyear, string AppVersion)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                // Has no WHERE clause, so every row of the company table gets the new name, mail
                // name, startup flag and period, and last_date_of_entry is cleared.
                conn.Execute("update company set name=@name, mail_name=@name, IsStartupCompany=1, period= date(@period), application_vershion = @version, last_date_of_entry= null",
                    new { name = companyName, period = fyear.ConvertToDbStringDateOnly(), version = AppVersion });
                // If no default printer is found, both printer columns are set to an empty string.
                var printer = GetDefaultPrinterName();
                conn.Execute("update defaults set bill_printer_name=@printer, voucher_printer_name=@printer", new { printer = printer });
            }
        }

        public static string GetDefaultPrinterName()
        {
            try
            {
                // Asks WMI for installed printers and returns the Name of the first one whose
                // Default property is true.
                ManagementObjectSearcher objPrinters = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_Printer"));

                foreach (ManagementObject p in objPrinters.Get())
                {
                    if (p["Default"] as bool? == true)
                    {
                        return (p["Name"] as String);
                    }
                }
            }
            catch { }
            // Returned when no printer is marked default, when Default is not a bool, or when the
            // query throws.
            return "";
        }

        public void LoadDefaultData()
        {
            Task backgroundTask = new Task(delegate(object obj)
            {
                // LoadDefaults runs first because the title, the brokerage label and the plugin
                // list below all read settings it fills.
                Utility.Instance.LoadDefaults();
                // Title in the form "name N-M", built from the start and end years of the
                // financial year.
                CompanyName = Utility.Instance.CompanySettings.name + " " + Utility.Instance.FyearStart.Year.ToString() + "-" + Utility.Instance.FyearEnd.Year.ToString();
                Brokerage_Label = Utility.Instance.DefaultSettings.brokerage_label;
                if (App.Plugins != null)
                {
                    // Each loaded plugin is wrapped together with the current connection string.
                    // The Plugins setter then shows the report plugin menu when the list is not
                    // empty.
                    Plugins = new ObservableCollection<PluginCollection>(App.Plugins.Select(x => new PluginCollection(x, DBHelper.Instance.ConnectionString)));
                }

            }, "StartLoadInProgress");
            backgroundTask.Start();
        }

        public void LoginBackgroundTasks()
        {
            Task backgroundTask = new Task(delegate(object obj)
            {
                // These steps run in order on one background task: the login date is stored before
                // the backup and the version check start.
                UpdateLastLoginDate();
                Utility.Instance.Backup(false);
                Utility.Instance.CheckVersionFound();
            }, "StartBackgroundTasks");
            backgroundTask.Start();
        }

        public void RegisterApp(string serial)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                // Has no WHERE clause, so the serial is written to company_meta on every company
                // row.
                conn.Execute("update company set company_meta=@serial", new { serial = serial });
            }
        }

        public void UpdateLastLoginDate()
        {
            // Does nothing until a user identity is set, because the Users update needs the
            // identity's Id.
            if (Utility.Instance.Identity != null)
            {
                try
                {
                    // Adds the current time of day to LoginDate. A login date at midnight with the
                    // clock at 14:05:09 is stored as that day at 14:05:09.
                    string loginDate = Utility.Instance.LoginDate.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second).ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        conn.Execute("update company set last_date_of_entry=  datetime('" + loginDate + "');" +
                                     "update Users set Last_login_date = datetime('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "') where Id=" + Utility.Instance.Identity.Id);
                    }

                    // Finds the recent-list entry for the open database by exact path and stamps
                    // it with the same computed time. The list is then saved in its current order.
                    var objToUpdateDeserialized = RecentCompanniesColl.Where(s => (s.Path == DBHelper.Instance.SqliteDBPath)).FirstOrDefault();
                    objToUpdateDeserialized.LastAccessed = Utility.Instance.LoginDate.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second);

                    Serializer.SerializeToFile(RecentCompanniesColl,
                           "RecentCompannies.xml",
                           Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");

                }
                catch (Exception)
                {

                }
            }
        }


    }


}
