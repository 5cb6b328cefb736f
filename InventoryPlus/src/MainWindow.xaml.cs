/*
 * Runs the main shell window: a ribbon of menus and buttons, the `_mainFrame` frame that hosts
 * pages, and dialogs owned by this window. On load the window opens the recent company flagged as
 * default. If no such company file exists, it only refreshes the menus and allows company
 * creation. Opening a company from the recent list, the open-file dialog or the create flow points
 * `DBHelper.Instance` at an SQLite file, runs migration and default-data loading, and shows the
 * login window. Its `Closed` handler enables menus by access rights and shows feature-flag menus.
 * State is shared through `DBHelper.Instance`, `Utility.Instance`, `Thread.CurrentPrincipal` and
 * the `MainViewModel` in `DataContext`.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using InventoryPlus.Library;
using ModelBase.Bases;
using InventoryPlus.View;
using InventoryPlus.ViewModel;
using InventoryPlus.Views;
using InventoryPlus.Views.Accounts;
using InventoryPlus.Views.Others;

using MessageBox = System.Windows.MessageBox;

namespace InventoryPlus
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Logger tied to this class's type; in this file only `ShowLoginDialog` writes to it, when
        /// migration or data loading throws.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public MainWindow()
        {
            InitializeComponent();
            // Company loading is deferred to the `Loaded` handler instead of running in the
            // constructor, so it starts only once the window has loaded.
            Loaded += MainWindow_Loaded;
            KeyDown += MainWindow_KeyDown;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Ending the whole application when the main window closes means windows it opened,
            // such as a non-modal report, do not keep the process running.
            Application.Current.Shutdown();
            base.OnClosing(e);
        } 

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // The busy state is set on every key press, including keys that match none of the
            // shortcuts below.
            UiServices.SetBusyState();
            if (e.Key == Key.F1)
            {
                StartInventoryPlusHelp();
            }
            // Each modifier is tested with a mask, so Ctrl+Alt+Shift+P also matches. The
            // `IsEnabled` test makes the shortcut obey the same access rights `ValidateMenu`
            // applied to the Purchase menu; the Sales and Payment shortcuts below follow the same
            // pattern.
            if (e.Key == Key.P && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)&& mnuPurchase.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new Purchase());
            }
            if (e.Key == Key.S && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)&& mnuSales.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new SalesEntry());
            }
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)&& mnuPayment.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new Voucher());
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
            // WPF formats bound dates and numbers with the element's `Language` rather than
            // `CurrentCulture`, so the tag is copied here to make bindings follow the user's
            // regional settings.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            LoadCompany();
        }
        public MainViewModel Vm
        {
            // Casts on every access: it gives null if no `DataContext` is set and throws if it
            // holds another type, so callers rely on a `MainViewModel` being assigned.
            get { return (MainViewModel) DataContext; }
        }

        private void LoadCompany()
        {
            // If several entries are flagged default, the first in collection order wins.
            var sel = (Vm.RecentCompanniesColl.Where(s => s.IsDefaultCompany)).FirstOrDefault();
            if (sel != null && sel.IsDefaultCompany && File.Exists(sel.Path))
            {
                // The open database is closed before the path changes so the next operations run
                // against the chosen file.
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = sel.Path;
                OpenCompanyFromRecentList(sel.Path);
            }
            else
            {
                // Menus are set from the current principal's rights, then Create New Company is
                // forced on, so a user with no usable default company can still create one even
                // without Administrator access.
                ValidateMenu();                
                mnuCreateNewCompany.IsEnabled = true;
            }
        }
        public void OpenCompanyFromRecentList(string Path)
        {
            // Users are reset before the path changes, so the previous company's login does not
            // carry over to the new database.
            new AuthenticationService().ResetUsers();
            DBHelper.Instance.SqliteDBPath = Path;
            ShowLoginDialog();
        }
        public void ShowLoginDialog()
        {
            // Owned windows, such as dialogs and report windows opened with `Owner = this`, are
            // closed before a new login.
            if (OwnedWindows.Count > 0)
            {
                foreach (Window win in OwnedWindows)
                {
                    win.Close();
                }
            }
            // Closing can be cancelled by a window's `Closing` handler; if any owned window stays
            // open, the count stays above zero and no migration or login happens.
            if (OwnedWindows.Count == 0)
            {
                try
                {
                    // Migration runs before the financial year update and default-data load so
                    // those read an up-to-date schema. Any exception is logged and the login
                    // window is still shown.
                    MigrateDB.Instance.MigrateDb();
                    Utility.Instance.UpdateFinancialYear();
                    Vm.LoadDefaultData();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "MainWindow.xaml.cs.ShowLoginDialog()");
                }
                // The login window is non-modal, so this method continues at once. `ValidateMenu`
                // therefore applies the pre-login principal's rights until `loginWindow_Closed`
                // runs.
                var myLogin = new LoginWindow {Topmost = true};
                myLogin.Closed += loginWindow_Closed;
                myLogin.Owner = this;
                myLogin.Show();
                ValidateMenu();
                _mainFrame.NavigationService.Navigate(new Home());

            }
        }
        void loginWindow_Closed(object sender, EventArgs e)
        {
            // Only a successful login changes state; if the login is cancelled, the menus keep the
            // restricted state set in `ShowLoginDialog`.
            if ((sender as LoginWindow).LoggedIn)
            {
                // Clearing the history first means back navigation cannot return to pages opened
                // under the previous login.
                ClearNavigationHistory();
                Vm.LoginBackgroundTasks();
                ValidateMenu();
                // Assumes the login placed a `CustomPrincipal` on the thread; its `LocalCulture`
                // drives the language label below.
                var prin = (Thread.CurrentPrincipal as ModelBase.Bases.CustomPrincipal);
                if (Utility.Instance.languageCodsList.ContainsKey(prin.Identity.LocalCulture))
                {
                    mnuLanguage.Label = Utility.Instance.languageCodsList[prin.Identity.LocalCulture];
                }
                else
                {
                    // An unlisted culture is added under `culture.Name` with its display name and
                    // then read back by `LocalCulture`. Later logins with the same culture take
                    // the first branch.
                    var culture = new System.Globalization.CultureInfo(prin.Identity.LocalCulture);
                    Utility.Instance.languageCodsList.Add(culture.Name, culture.DisplayName);
                    mnuLanguage.Label = Utility.Instance.languageCodsList[prin.Identity.LocalCulture];
                }
                // Brokerage toggles both the master menu and its report together; coupons toggle
                // only their menu.
                if (Utility.Instance.DefaultSettings.enable_brokerage)
                {
                    mnuBrokerage.Visibility = Visibility.Visible;
                    rptBrokerage.Visibility = Visibility.Visible;
                }
                else
                {
                    mnuBrokerage.Visibility = Visibility.Collapsed;
                    rptBrokerage.Visibility = Visibility.Collapsed;
                }
                if (Utility.Instance.DefaultSettings.enable_coupon)
                {
                    mnuDiscountCoupon.Visibility = Visibility.Visible;
                }
                else
                {
                    mnuDiscountCoupon.Visibility = Visibility.Collapsed;
                }
                // This handler only ever sets these two menus Visible; nothing in this file
                // collapses them again, so once shown they stay shown for the session.
                if (Utility.Instance.DefaultSettings.enable_stock_journal)
                {
                    mnuStockJournal.Visibility = Visibility.Visible;
                }
                if (Utility.Instance.DefaultSettings.enable_stock_verification)
                {
                    mnuStockVerification.Visibility = Visibility.Visible;
                }
            }
            sender = null;
        }
        public void ValidateMenu()
        {
            // Each menu's enabled state comes straight from one access right. Several menus share
            // `MasterEntryView`, and Create New Company and email sending need Administrator.
            mnuPayment.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.VoucherView);
            mnuPurchase.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseView);
            mnuSales.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.SalesView);
            mnuItemDetails.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView);
            mnuTrader.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.SupplierContributor);
            mnuCustomer.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.CustomerContributor);
            mnuAccountLedger.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView);
            mnuBrokerage.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView);
            mnuDiscountCoupon.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView);
            mnuSettings.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Viewer);
            mnuReportGroup.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView);
            mnuUsers.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView);
            mnuCreateNewCompany.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Administrator);
            mnuPasswordChange.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Viewer);
            Vm.SendEmailEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Administrator);
             // This block must follow the `GrantAccess` assignments. For an authenticated user it
             // overrides them and enables Password Change, Settings and Properties whatever their
             // rights. For an unauthenticated user it only disables Login, leaving the others as
             // granted above.
             if ((Thread.CurrentPrincipal as ModelBase.Bases.CustomPrincipal).Identity.IsAuthenticated)
             {
                 mnuLogin.IsEnabled = true;
                 mnuPasswordChange.IsEnabled = true;
                 mnuSettings.IsEnabled = true;
                 mnuProperties.IsEnabled = true;
             }
             else
             {
                 mnuLogin.IsEnabled = false;
             }
        }
        private void OpenCompanyDlg()
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".ims";
            dlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";
            // The dialog starts in the `data` folder next to the running executable.
            dlg.InitialDirectory =  Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data";
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {                
                string filename = dlg.FileName;
                // The current database is closed and repointed before `AddCompany`, so that call
                // sees the chosen file as the active database.
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = filename;
                // Login only follows when `AddCompany` returns true; otherwise nothing more
                // happens here.
                if (Vm.AddCompany(filename))
                {
                    OpenCompanyFromRecentList(DBHelper.Instance.SqliteDBPath);
                }
            }
        }
      
        /// <summary>
        /// Returns true once a new company file is created and configured, and false if the user
        /// cancels or the name, target file or template check fails.
        /// </summary>
        private bool CreateCompany()
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            var appPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;           
            var inifileName = "InventoryPlus.ini";

            dlg.CheckPathExists = true;
            dlg.CreatePrompt = true;
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "Cap";
            dlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";
            dlg.InitialDirectory = appPath + "\\data";
            dlg.AddExtension = true;
            dlg.RestoreDirectory = true;
            dlg.Title = LocalResources.MessageResources.Enter_Inventoryplus_file_name;
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Only the bare name is kept: any folder the user picked is dropped, and the file
                // is rebuilt in the `data` folder. For example, choosing `Shop.ims` in another
                // folder yields `<app>\data\Shop.ims`.
                string saveFileName = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
                var saveDbName = saveFileName;
                // A quote or dot anywhere in the name is rejected.
                if (saveFileName.IndexOf("'") >= 0 || saveFileName.IndexOf(".") >= 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Do_not_enter_special_charector, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                 // Rebuilding the path with a fixed `.ims` extension makes the existence check and
                 // the copy target the same file.
                 saveFileName = dlg.InitialDirectory + "\\" + saveFileName + ".ims";
                if (File.Exists(saveFileName))
                {
                    MessageBox.Show(LocalResources.MessageResources.File_Exist, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                // `InventoryPlus.ini` in the `data` folder is the template; the new `.ims` file
                // starts as a byte copy of it.
                if (!File.Exists(appPath + "\\data" + "\\" + inifileName))
                {
                    MessageBox.Show(LocalResources.MessageResources.InventoryPlus_initiation_file_does_not_exist_contact_vendor, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                UiServices.SetBusyState();
                File.Copy(appPath + "\\data" + "\\" + inifileName, saveFileName);

                var dbPath = saveFileName;
                DateTime newFinyearFrom;
                // Financial years start on April 1. A company created in April or later gets April
                // 1 of the current year; one created from January to March gets April 1 of the
                // previous year.
                if (DateTime.Now.Month >= 4)
                {
                    newFinyearFrom = new DateTime(DateTime.Now.Year, 4, 1);
                }
                else
                {
                    newFinyearFrom = new DateTime(DateTime.Now.Year - 1, 4, 1);
                }
                // The executing assembly's version string is stored with the new company's
                // details.
                var dbVersion = Assembly.GetExecutingAssembly().GetName().Version;
                // Switching the active database before `UpdateNewCompanyDetails` makes the name,
                // year and version go into the new file and not the previously open one.
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = dbPath;
                Vm.UpdateNewCompanyDetails(saveDbName, newFinyearFrom, dbVersion.ToString());
                Vm.AddCompany(saveFileName);
                Utility.Instance.UpdateFinancialYear();
                Vm.LoadDefaultData();
                // Settings opens modally on the company-defaults tab with the defaults and
                // financial-year tabs enabled, so the new company is configured before it is
                // loaded.
                var settingsDlg = new SettingsDlg();
                settingsDlg.Owner = this;
                settingsDlg.tbCompanyDefaults.IsSelected = true;
                settingsDlg.tbDefaults.IsEnabled = true;
                settingsDlg.tbCompanyDefaults.IsEnabled = true;
                settingsDlg.tbFinancialYear.IsEnabled = true;
                settingsDlg.ShowDialog();
                // `LoadCompany` then opens whichever recent entry is flagged default and, if its
                // file exists, goes to login.
                LoadCompany();
                return true;
            }
            return false;
        }

        private void btnNavigateBack_Click(object sender, RoutedEventArgs e)
        {
            // The guards make the back and forward buttons do nothing at either end of the
            // journal.
            if (_mainFrame.NavigationService.CanGoBack)
            {
                _mainFrame.NavigationService.GoBack();
            }
        }

        private void btnNavigateForward_Click(object sender, RoutedEventArgs e)
        {
            if (_mainFrame.NavigationService.CanGoForward)
            {
                _mainFrame.NavigationService.GoForward();
            }
        }
       
        private void btnItemGroupDetails_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var view = new ItemsGroups {Owner = this};
            view.ShowDialog();
        }
        private void btnUnitTypeDetails_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var view = new ItemsUnits {Owner = this};
            view.ShowDialog();
        }
        private void mnuTrader_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var view = new TradersDlg() {Owner = this};
            // Suppliers and customers share one dialog; `UsersType` chooses which list it manages.
            view.UsersType(Utility.UserTypes.Trader);
            view.ShowDialog();
        }
        private void mnuCustomer_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var view = new TradersDlg { Owner = this };
            view.UsersType(Utility.UserTypes.Customer);
            view.ShowDialog();
        }
        private void mnuUsers_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var userDlg = new frmUsers{ Owner = this};
            userDlg.ShowDialog();
        }
        private void mnuPasswordChange_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            // Unlike the other dialogs here, this one is shown without an `Owner`.
            UsersPasswordChange dlg = new UsersPasswordChange();
            dlg.ShowDialog();
        }
        private void mnuLogin_Click(object sender, RoutedEventArgs e)
        {
            // Re-login repeats the full sequence: owned windows close, then migration and default
            // data run again before the login window appears.
            ShowLoginDialog();
        }
        private void mnuSettings_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var view = new SettingsDlg {Owner = this};
            view.ShowDialog();
        }
        private void mnuOpenCompany_Click(object sender, RoutedEventArgs e)
        {
            OpenCompanyDlg();
        }
        private void mnuCreateNewCompany_Click(object sender, RoutedEventArgs e)
        {
            // Answering No cancels; any other result goes on to `CreateCompany`.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_create_new_company, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            CreateCompany();
        }
        private void lstRecentCompanies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, such as when the list is cleared, is ignored.
            if (lstRecentCompanies.SelectedValue == null)
            {
                return;
            }
            // Every default flag is cleared first, so at most one entry is flagged afterwards. If
            // nothing matches, no entry remains default.
            Vm.RecentCompanniesColl.ToList().ForEach(s => s.IsDefaultCompany = false);
            // Matching is an exact, case-sensitive string comparison between `Path` and the
            // selected value.
            var sel = (Vm.RecentCompanniesColl.Where(s => s.Path == lstRecentCompanies.SelectedValue.ToString())).FirstOrDefault();
            if (sel != null && File.Exists(sel.Path))
            {
                sel.IsDefaultCompany = true;
                // `LoadCompany` finds the entry just flagged and opens it.
                LoadCompany();
            }
            else
            {
                // Reached both when the file is missing and when no recent entry matches the
                // selected path; in the second case sel is null and the selected path is shown.
                MessageBox.Show(LocalResources.MessageResources.Selected_company_doest_not_exist + " : " + sel?.CompanyName + Environment.NewLine + "Path : " + (sel?.Path ?? lstRecentCompanies.SelectedValue.ToString()), LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            sel = null;
        }
        private void mnuAccountLedger_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var dlg = new HeadsDlg {Owner = this};
            dlg.ShowDialog();
        }
        private void mnuExist_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void mnuProperties_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var dlg = new SettingsDlg {Owner = this};
            dlg.ShowDialog();
        }
        private void RibbonLangMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as System.Windows.Controls.Ribbon.RibbonMenuItem;
            // The menu label takes the item's header, while the culture name comes from its
            // `CommandParameter`.
            mnuLanguage.Label = item.Header.ToString();
            UiServices.SetCulture(item.CommandParameter.ToString());
           // Refreshing reloads the current page so its text is rebuilt under the new culture.
           _mainFrame.NavigationService.Refresh();
        }
        private void RibbonOtherReportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as System.Windows.Controls.Ribbon.RibbonMenuItem;
            // Only the `SalesByCashiers` parameter opens anything; other values are ignored. The
            // report opens non-modally.
            if (item.CommandParameter.ToString() == "SalesByCashiers")
            {
                var dlg = new Views.Reports.SalesbyCashier {Owner = this};
                dlg.Show();
            }
        }
        private void RibbonPluginMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as System.Windows.Controls.Ribbon.RibbonMenuItem;
            // A plugin with a view is hosted as a `Host` page in the frame, with the plugin entry
            // as its `DataContext`; otherwise its `Proc` action runs directly.
            if (item != null && (item.DataContext as Library.PluginCollection).ViewPlugin != null)
            {
                var en = new Host();
                en.DataContext = item.DataContext;
                this._mainFrame.Navigate(en);
            }
            else
            {
                (item.DataContext as Library.PluginCollection).Plugin.Proc();
            }

        }
        private void mnuAboutUs_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var dlg = new AboutUSDlg{Owner = this};
            dlg.ShowDialog();
        }
        public void ClearNavigationHistory()
        {
            // With no journal entries, the method returns early and does not navigate Home.
            if (!_mainFrame.CanGoBack && !_mainFrame.CanGoForward)
            {
                return;
            }
            // `RemoveBackEntry` returns null once the back stack is empty, so the loop drains
            // every back entry.
            var entry = _mainFrame.RemoveBackEntry();
            while (entry != null)
            {
                entry = _mainFrame.RemoveBackEntry();
            }
            _mainFrame.NavigationService.Navigate(new Home());
        }
        private void mnuSendEmail_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var dlg = new SendEmailDlg {Owner = this};
            dlg.ShowDialog();
        }
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            StartInventoryPlusHelp();

        }
        private void StartInventoryPlusHelp()
        {
            var appPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            // Opens the CHM help file from the `Help` folder beside the executable, with no parent
            // control.
            System.Windows.Forms.Help.ShowHelp(null, appPath + "\\Help\\InventoryPlus.chm");
        }
        private void menuRecentComanies_Click(object sender, RoutedEventArgs e)
        {
            var filePath = lstRecentCompanies.SelectedValue;
            if (filePath == null)
            {
                return;
            }
            // The confirmation defaults to No and uses `DefaultDesktopOnly`. Only a Yes removes
            // the selected path through the view model.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.No)
            {
                return;
            }
            Vm.DeleteCompanyFromRecentList(filePath.ToString());
           
        }
        private void mnuBrokerage_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            // The title joins the view model's brokerage label and the localized Ledger word.
            string head = Vm.Brokerage_Label + " " + LocalResources.TitleResources.Ledger;
            var dlg = new BrokerageDlg {Owner = this, Title = head };
            dlg.ShowDialog();
        }        
        private void mnuDiscountCoupon_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var dlg = new DiscountMasterDlg { Owner = this };
            dlg.ShowDialog();
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Pages such as Home, Purchase and Sales navigate inside the frame and join its
            // back/forward history, while the import and update tools below open as modal dialogs.
            _mainFrame.NavigationService.Navigate(new Home());
        }

        private void btnPurchase_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new Purchase());
        }

        private void btnSales_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new SalesEntry());
        }

        private void btnSalesQuickLink_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            new SalesQuickLink { Owner = this }.ShowDialog();
        }

        private void btnVoucher_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new Voucher());
        }

        private void mnuStockJournal_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new Views.Inventory.StockJournal());
        }

        private void mnuStockVerification_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new Views.Inventory.PhysicalStock());
        }

        private void btnItemDetails_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            _mainFrame.NavigationService.Navigate(new ItemsDetail());
        }

        private void btnItemsImport_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            new ItemsImport { Owner = this }.ShowDialog();
        }

        private void btnItemsBulkUpdate_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            new ItemsBulkUpdate { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Opens the report page of namespace Views.Reports that the button's Tag names.
        /// </summary>
        private void rptPage_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            // The Tag must hold a type name in this namespace that `Type.GetType` can resolve
            // without an assembly name. For example, a Tag of X resolves to
            // `InventoryPlus.Views.Reports.X`.
            var pageType = Type.GetType("InventoryPlus.Views.Reports." + ((FrameworkElement)sender).Tag);
            // `CreateInstance` needs a public parameterless constructor; the new instance is shown
            // as a page in the frame.
            _mainFrame.NavigationService.Navigate(Activator.CreateInstance(pageType));
        }

        private void rptBarcodeLabelPrinting_Click(object sender, RoutedEventArgs e)
        {
            var view = new Views.Reports.BarcodeLabelPrintingReport { Owner = this };
            // This report opens non-modally, so the main window stays usable while it is open.
            view.Show();
        }
    }
}
