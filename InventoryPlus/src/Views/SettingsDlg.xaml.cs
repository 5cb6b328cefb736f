/*
 * Runs the settings window. It takes a SettingsViewModel from the service locator as its
 * DataContext. On load it fills that view model, shows details of the database file and the
 * financial-year dates, applies access rights and sets the brokerage label. Changing tabs fills
 * the backup frequency buttons, the custom field lists or the company logo the first time each is
 * needed. Each save button asks for confirmation and calls a view-model save method; the company,
 * defaults and financial-year saves then push the change into the owning MainWindow's view model
 * and menus. Backup frequency is held as 0, 1 or 2, and TabSelectionChanged and SaveBackup use the
 * same mapping to read and write it.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using System.Windows.Media.Imaging;
using System.Windows.Input;

using DevExpress.Xpf.Editors;
using Business.Entities.Entities;
using System.Drawing.Imaging;
using CommonServiceLocator;
 
namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// </summary>
    public partial class SettingsDlg : Window
    {
        public SettingsDlg()
        {
            InitializeComponent();
            // Vm gets its view model back by casting DataContext, so this assignment must come
            // before any handler reads Vm; the work that needs loaded controls is left to
            // SettingsDlg_Loaded.
            DataContext = ServiceLocator.Current.GetInstance<SettingsViewModel>();
            this.Loaded += new RoutedEventHandler(SettingsDlg_Loaded);
        }
        private void SettingsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF formats bound dates and numbers with en-US unless Language is set, so this makes
            // the dialog's controls follow the user's current culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // Escape closes the window straight away, without any save or confirmation, so unsaved
            // edits on any tab are dropped.
            this.KeyDown += SettingsDlg_KeyDown;
            Vm.LoadContent();
            LoadGeneralSettings();
            // This must run after LoadGeneralSettings, because it may overwrite the database path
            // label with "--" for users who are not administrators; in the other order the path
            // would stay visible to them.
            AccessRights();
            // The box is filled here, after Vm.LoadContent has run in this handler, rather than at
            // construction.
            cmbBrokerage.Text = Vm.Defaults.brokerage_label;
        }
         private void SettingsDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { this.Close(); }
        }
        /// <summary>
        /// This is a plain cast of DataContext. It is null before the constructor assigns it and
        /// throws InvalidCastException if DataContext is ever set to another type.
        /// </summary>
        public SettingsViewModel Vm { get { return (SettingsViewModel)this.DataContext; } }

        /// <summary>
        /// Acts on tab position: index 1 sets the backup frequency buttons, 2 fills the custom
        /// field lists, and 4 handles company extras and the logo, while other indexes do nothing.
        /// Reordering tabs in the XAML changes which branch runs.
        /// </summary>
        private void TabSelectionChanged()
        {
            if (tbSettings.SelectedIndex == 1)
            {
                // 0 checks every day, 1 every week and 2 every two weeks; any other stored value
                // leaves all three buttons as they were.
                if (Vm.BackupDetails.Frequency.Value == 0)
                {
                    rbtneveryDay.IsChecked = true;
                }
                if (Vm.BackupDetails.Frequency.Value == 1)
                {
                    rbtneveryWeek.IsChecked = true;
                }
                if (Vm.BackupDetails.Frequency.Value == 2)
                {
                    rbtneveryTwoWeek.IsChecked = true;
                }
            }
            if (tbSettings.SelectedIndex == 2)
            {
                loadCustomFields();
            }
            if (tbSettings.SelectedIndex == 4)
            {
                if (Vm.CustomfieldmasterColl != null)
                {
                    // The button appears only when at least one company field (Ids 41 to 45) has a
                    // non-blank label; this method only ever makes it visible and never hides it
                    // again.
                    if (Vm.CustomfieldmasterColl.Count(s => (s.Id >= 41 && s.Id <= 45) && !string.IsNullOrWhiteSpace(s.label)) > 0)
                    {
                        btnaddfieldToCompany.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                // Logo editing is offered only with registered support. Without it, the logo bytes
                // on the company object are cleared and the button is collapsed.
                if (Utility.Instance.SupportRegistered)
                {
                    btnCompanyLogo.Visibility = System.Windows.Visibility.Visible;
                    // A null logo shows the bundled placeholder image; any other value, including
                    // bytes just picked in selectImage, is decoded through setLogoImage.
                    if (Vm.Company.company_logo == null)
                    {
                        this.imgCompanyLogo.Source = new BitmapImage(new Uri("/InventoryPlus;component/Images/no-logo.png", UriKind.Relative));
                    }
                    else
                    {
                        this.setLogoImage();
                    }
                }
                else
                {
                    if (Vm.Company != null)
                    {
                        Vm.Company.company_logo = null;
                    }
                    btnCompanyLogo.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// The defaults and financial-year tabs need MasterEntryContributor and the company tab
        /// needs Administrator. Users without MasterEntryContributor also lose the backup save and
        /// folder buttons.
        /// </summary>
        private void AccessRights()
        {
            this.tbDefaults.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor);
            this.tbCompanyDefaults.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Administrator);
            this.tbFinancialYear.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor);
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                this.lblLocation.Text = "--";
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                this.btnSavebackupDetails.IsEnabled = false;
                this.btnBrowseFolder.IsEnabled = false;
            }
        }
        /// <summary>
        /// Splits one collection by inclusive Id ranges: 0 to 5 feed the items list (six Ids), and
        /// the other lists each take five Ids (11 to 20, 31 to 65). Ids 6 to 10 and 21 to 30 appear
        /// in no list. Each ItemsSource is a deferred LINQ query over the same entry objects, so
        /// edits made in a list change the entries that SaveCustomField later works on.
        /// </summary>
        private void loadCustomFields()
        {
            this.lstItemsFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 0 && s.Id <= 5);
            this.lstSuppliersFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 36 && s.Id <= 40);
            this.lstPurchaseHeaderFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 11 && s.Id <= 15);
            this.lstPurchaseDetailsFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 16 && s.Id <= 20);
            this.lstCustomersFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 31 && s.Id <= 35);
            this.lstCompanyFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 41 && s.Id <= 45);
            this.lstSalesHeaderFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 46 && s.Id <= 50);
            this.lstSalesDetailsFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 51 && s.Id <= 55);
            this.lstStockJournalHeaderFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 56 && s.Id <= 60);
            this.lstStockJournalDetailsFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => s.Id >= 61 && s.Id <= 65);
        }
        private void LoadGeneralSettings()
        {
            // FileInfo is read once, so size and times reflect the moment the window loaded, not
            // later writes.
            FileInfo fi = new FileInfo(DBHelper.Instance.SqliteDBPath);
            var filesizeinString = GetSpaceInString(fi.Length);
            lblLocation.Text = DBHelper.Instance.SqliteDBPath;
            // The "accessed" label shows the last write time; both times use a 12-hour clock with
            // an AM/PM marker.
            lblCreated.Content = fi.CreationTime.ToString("yyyy-MM-dd hh:mm:ss tt");
            lblAccessed.Content = fi.LastWriteTime.ToString("yyyy-MM-dd hh:mm:ss tt");
            lblSize.Content = filesizeinString;
            // Free disk space is shown only for local drives. For network locations, the displayed
            // path instead has every pair of backslashes collapsed to one, including the leading
            // pair of a UNC path.
            if (!IsNetworkPath(fi.DirectoryName))
            {
                DriveInfo dr = new DriveInfo(System.IO.Path.GetPathRoot(fi.DirectoryName));
                lblAvailbleSpaceOnDisk.Content = GetSpaceInString(dr.AvailableFreeSpace) + " free of " + GetSpaceInString(dr.TotalSize);
            }
            else
            {
                lblLocation.Text = DBHelper.Instance.SqliteDBPath.Replace("\\\\", "\\");
            }
            // These are exact DateTime comparisons, time of day included; when they do not match,
            // this code leaves the buttons as they are.
            if (Utility.Instance.LoginDate == Utility.Instance.FyearEnd)
            {
                this.StartNewFinancialYear.IsEnabled = true;
            }
            if (Utility.Instance.LoginDate == Utility.Instance.FyearStart)
            {
                this.UpdateFinancialYear.IsEnabled = true;
            }
            txtFyearFromDate.DateTime = Utility.Instance.FyearStart;
            txtFyearToDate.DateTime = Utility.Instance.FyearEnd;
        }
        /// <summary>
        /// A path that starts with a slash or backslash, such as a UNC path, counts as network
        /// without any drive query. Otherwise the root is checked, so "D:\data" asks DriveInfo for
        /// "D:\", and a mapped network drive also reports Network.
        /// </summary>
        public bool IsNetworkPath(string path)
        {
            if (!path.StartsWith("/") && !path.StartsWith("\\"))
            {
                DriveInfo dr = new DriveInfo(System.IO.Path.GetPathRoot(path));
                return dr.DriveType == DriveType.Network;
            }
            return true;
        }
        /// <summary>
        /// Uses binary units and truncating shifts. For example, 1,572,864 bytes is at least 1
        /// &lt;&lt; 20, and 1572864 &gt;&gt; 20 is 1, giving "1 MB". Anything under 1024 is
        /// returned as the bare number with no unit, such as "512".
        /// </summary>
        private string GetSpaceInString(long size)
        {
            string filesizeinString = size.ToString();
            if (size >= (1 << 30))
                filesizeinString = string.Format("{0} GB", size >> 30);
            else if (size >= (1 << 20))
                filesizeinString = string.Format("{0} MB", size >> 20);
            else if (size >= (1 << 10))
                filesizeinString = string.Format("{0} KB", size >> 10);
            return filesizeinString;
        }
        private void txtCompanyDetailsSave_Click(object sender, RoutedEventArgs e)
        {
            // Only null or empty names are rejected; a name made of spaces passes this check, and
            // so does such a mail name.
            if (Vm.Company.name == null || Vm.Company.name.Length == 0)
            {
              MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (Vm.Company.mail_name == null || Vm.Company.mail_name.Length == 0)
            {
               MessageBox.Show(LocalResources.MessageResources.Mailing_name_Cannot_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " - " + Vm.Company.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.SaveCompany();
            // A hidden company is only removed from the owner's recent list. Otherwise it is
            // removed and then added again, so the entry is refreshed rather than listed twice. If
            // the owner is not a MainWindow, the company is still saved but the recent list is
            // left alone.
            if (Vm.Company.hide_Company.Value)
            {
                MainWindow win = this.Owner as MainWindow;
                if (win != null)
                    win.Vm.DeleteCompanyFromRecentList(DBHelper.Instance.SqliteDBPath);
            }
            else
            {
                MainWindow win = this.Owner as MainWindow;
                if (win != null)
                {
                    win.Vm.DeleteCompanyFromRecentList(DBHelper.Instance.SqliteDBPath);
                    win.Vm.AddCompany(DBHelper.Instance.SqliteDBPath);
                    // The startup company is set only when the flag is present and true; false or
                    // missing leaves the current default in place.
                    if (Vm.Company.IsStartupCompany.HasValue)
                    {
                        if (Vm.Company.IsStartupCompany.Value)
                        {
                            win.Vm.SetDefaultCompany(DBHelper.Instance.SqliteDBPath);
                        }
                    }
                    // The title is built from Utility.Instance.CompanySettings.name followed by
                    // the start year and the end year joined by a hyphen, not from the edited
                    // view-model name.
                    win.Vm.CompanyName = Utility.Instance.CompanySettings.name + " " + Utility.Instance.FyearStart.Year + "-" + Utility.Instance.FyearEnd.Year;
                }

            }
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }
        private void txtDefaultDetailsSave_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.SaveDefaults();
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
            MainWindow win = this.Owner as MainWindow;
            // The menu and report visibility below is read from Utility.Instance.DefaultSettings
            // after the owner's LoadDefaultData call, so each flag shows or collapses its matching
            // menu items in the main window.
            win.Vm.LoadDefaultData();
            if (Utility.Instance.DefaultSettings.enable_brokerage)
            {
                win.mnuBrokerage.Visibility = Visibility.Visible;
                win.rptBrokerage.Visibility = Visibility.Visible;
            }
            else
            {
                win.mnuBrokerage.Visibility = Visibility.Collapsed;
                win.rptBrokerage.Visibility = Visibility.Collapsed;
            }
            if (Utility.Instance.DefaultSettings.enable_coupon)
            {
                win.mnuDiscountCoupon.Visibility = Visibility.Visible;
            }
            else
            {
                win.mnuDiscountCoupon.Visibility = Visibility.Collapsed;
            }
            if (Utility.Instance.DefaultSettings.enable_stock_journal)
            {
                win.mnuStockJournal.Visibility = Visibility.Visible;
            }
            else
            {
                win.mnuStockJournal.Visibility = Visibility.Collapsed;
            }
            if (Utility.Instance.DefaultSettings.enable_stock_verification)
            {
                win.mnuStockVerification.Visibility = Visibility.Visible;
            }
            else
            {
                win.mnuStockVerification.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// There is no confirmation here. The current radio choice and backup details are stored
        /// through SaveBackup before Utility.Instance.Backup(true) runs, and then the view model
        /// content is reloaded.
        /// </summary>
        private void btnBackupNow_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            SaveBackup();
            Utility.Instance.Backup(true);
            Vm.LoadContent();
        }

        private void btnBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            // The WinForms dialog is disposed by the using block. The chosen folder only updates
            // the view model and is not stored until the backup details are saved.
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = "Select folder for backup";
                if (Vm.BackupDetails.backupdir != null && Vm.BackupDetails.backupdir.Length > 0)
                {
                    fbd.SelectedPath = Vm.BackupDetails.backupdir;
                }
                fbd.ShowNewFolderButton = true;
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Vm.BackupDetails.backupdir = fbd.SelectedPath;
                }
            }
        }

        private void btnSavebackupDetails_Click(object sender, RoutedEventArgs e)
        {
            // Directory.Exists returns false for a null or empty folder, so an unset folder gets
            // the not-found message before any confirmation.
            if (!System.IO.Directory.Exists(Vm.BackupDetails.backupdir))
            {
              MessageBox.Show(LocalResources.MessageResources.Directory_Not_Found, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
             MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            UiServices.SetBusyState();
            this.SaveBackup();
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }
        /// <summary>
        /// The buttons are checked in order and the last checked one wins. If none is checked,
        /// Frequency keeps its previous value before SaveBackupDeatils runs.
        /// </summary>
        private void SaveBackup()
        {
            if (rbtneveryDay.IsChecked == true)
            {
                Vm.BackupDetails.Frequency = 0;
            }
            if (rbtneveryWeek.IsChecked == true)
            {
                Vm.BackupDetails.Frequency = 1;
            }
            if (rbtneveryTwoWeek.IsChecked == true)
            {
                Vm.BackupDetails.Frequency = 2;
            }
            UiServices.SetBusyState();
            Vm.SaveBackupDeatils();
        }

        private void btnSaveFinancialyearDate_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
               MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // The global start and end dates are updated after the save and before the title is
            // rebuilt, so the owner's title shows the new years. The start comes from
            // Vm.Company.Period, which the from-date handler sets, and the end comes from the
            // to-date box.
            Vm.SaveFinancialYear();
            Utility.Instance.FyearStart = Vm.Company.Period;
            Utility.Instance.FyearEnd = txtFyearToDate.DateTime;
            MainWindow win = this.Owner as MainWindow;
            win.Vm.AddCompany(DBHelper.Instance.SqliteDBPath);
            win.Vm.CompanyName = Utility.Instance.CompanySettings.name + " " + Utility.Instance.FyearStart.Year + "-" + Utility.Instance.FyearEnd.Year;
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }

        /// <summary>
        /// One handler serves several buttons and tells them apart by the CommandParameter text.
        /// Each known value opens its own modal dialog owned by this window, and an unknown value
        /// does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if ((sender as Button).CommandParameter.ToString() == "CreateNewFinancialYear")
            {
                // The same wizard serves both buttons; IsNewFinancialyear chooses between creating
                // a new year and updating the current one.
                FinancialYearWizard fw = new FinancialYearWizard() { IsNewFinancialyear = true, Owner = this };
                fw.ShowDialog();
            }
            if (btn.CommandParameter.ToString() == "UpdateFinancialYear")
            {
                FinancialYearWizard fw = new FinancialYearWizard() { IsNewFinancialyear = false, Owner = this };
                fw.ShowDialog();
            }
            if (btn.CommandParameter.ToString() == "Manage_Pricing_Schemes")
            {
                PriceInformationDlg dlg = new PriceInformationDlg() { Owner = this };
                dlg.ShowDialog();
            }
            if (btn.CommandParameter.ToString() == "Manage_Tax")
            {
                TaxManagementDlg dlg = new TaxManagementDlg() { Owner = this };
                dlg.ShowDialog();
            }
        }
        private void cmbCurrencyName_SelectedValueChanged(object sender, C1.WPF.PropertyChangedEventArgs<object> e)
        {
        }
        private void cmbCurrencyName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sender's Tag chooses the pair of boxes: "Alt" works on the alternate currency
            // boxes and anything else on the base ones. A currency name not yet in the map is
            // added through AddCurrencyDetailColl before its symbol is looked up.
            if ((sender as ComboBoxEdit).Tag.ToString() != "Alt")
            {
                if (!Vm.CurrencyDetailColl.ContainsKey(cmbCurrencyName.Text))
                {
                    Vm.AddCurrencyDetailColl(cmbCurrencyName.Text);
                }
                // A symbol is filled in only while the base company symbol is blank.
                if (string.IsNullOrWhiteSpace(Vm.Company.Currency_Symbol) && !(string.IsNullOrWhiteSpace(cmbCurrencyName.Text)))
                {
                    if (Vm.CurrencyDetailColl.ContainsKey(cmbCurrencyName.Text))
                    {
                        cmbCurrencySymbol.Text = Vm.CurrencyDetailColl[cmbCurrencyName.Text];
                    }
                }
            }
            else
            {
                if (!Vm.CurrencyDetailColl.ContainsKey(cmbAltCurrencyName.Text))
                {
                    Vm.AddCurrencyDetailColl(cmbAltCurrencyName.Text);
                }
                // This is the same rule as for the base currency, checked against the alternate
                // symbol on the company.
                if (string.IsNullOrWhiteSpace(Vm.Company.AltCurrency_Symbol) && !(string.IsNullOrWhiteSpace(cmbAltCurrencyName.Text)))
                {
                    if (Vm.CurrencyDetailColl.ContainsKey(cmbAltCurrencyName.Text))
                    {
                        cmbAltCurrencySymbol.Text = Vm.CurrencyDetailColl[cmbAltCurrencyName.Text];
                    }
                }
            }
        }
        /// <summary>
        /// A blank currency name stops here. Otherwise the typed symbol is stored for that name
        /// only when no currency in the map already has exactly that symbol; for example, if one
        /// name already maps to "$", typing "$" for another name leaves that name's entry
        /// unchanged.
        /// </summary>
        private void cmbCurrencySymbol_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as ComboBoxEdit).Tag.ToString() != "Alt")
            {
                if (string.IsNullOrWhiteSpace(cmbCurrencyName.Text))
                {
                    return;
                }
                if (!(Vm.CurrencyDetailColl.ContainsValue(cmbCurrencySymbol.Text)))
                {
                    Vm.CurrencyDetailColl[cmbCurrencyName.Text] = cmbCurrencySymbol.Text;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(cmbAltCurrencyName.Text))
                {
                    return;
                }
                if (!(Vm.CurrencyDetailColl.ContainsValue(cmbAltCurrencySymbol.Text)))
                {
                    Vm.CurrencyDetailColl[cmbAltCurrencyName.Text] = cmbAltCurrencySymbol.Text;
                }
            }
        }
        /// <summary>
        /// Label edits made in the custom field lists already sit on the shared entries, so this
        /// only confirms and calls SaveCustomField.
        /// </summary>
        private void btnSaveCustomFieldsDetails_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
           MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            Vm.SaveCustomField();
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }
        private void btnaddfieldToCompany_Click(object sender, RoutedEventArgs e)
        {
            Others.AdditionalFieldsDlg dlg = new Others.AdditionalFieldsDlg();
            dlg.Owner = this;
            // ToList makes one concrete list, which the loops below and the dialog's grid all
            // share. Without it, the casts to List<Custom_field_master> would give null.
            dlg.grdCustomFields.ItemsSource = Vm.CustomfieldmasterColl.Where(s => (s.Id >= 41 && s.Id <= 45) && !string.IsNullOrWhiteSpace(s.label)).ToList();
            foreach (var ct in (dlg.grdCustomFields.ItemsSource as List<Custom_field_master>).Where(s => !string.IsNullOrWhiteSpace(s.label)))
            {
                // Ids 41 to 45 map in order to company fields fld1 to fld5; the same mapping is
                // used to copy the values back after the dialog closes.
                if (ct.Id == 41)
                {
                    ct.fldval = Vm.Company.fld1;
                }
                if (ct.Id == 42)
                {
                    ct.fldval = Vm.Company.fld2;
                }
                if (ct.Id == 43)
                {
                    ct.fldval = Vm.Company.fld3;
                }
                if (ct.Id == 44)
                {
                    ct.fldval = Vm.Company.fld4;
                }
                if (ct.Id == 45)
                {
                    ct.fldval = Vm.Company.fld5;
                }
            }
            dlg.ShowDialog();
            // Values are copied back whatever result the dialog closes with, so edits made in the
            // grid reach the company object without a separate save step here.
            foreach (var item in dlg.grdCustomFields.ItemsSource as List<Custom_field_master>)
            {

                if (item.Id == 41)
                {
                    Vm.Company.fld1 = item.fldval;
                }
                if (item.Id == 42)
                {
                    Vm.Company.fld2 = item.fldval;
                }
                if (item.Id == 43)
                {
                    Vm.Company.fld3 = item.fldval;
                }
                if (item.Id == 44)
                {
                    Vm.Company.fld4 = item.fldval;
                }
                if (item.Id == 45)
                {
                    Vm.Company.fld5 = item.fldval;
                }
            }
        }

        private void btnCompanyLogo_Click(object sender, RoutedEventArgs e)
        {
            selectImage();
        }
        /// <summary>
        /// The filter offers JPEG, PNG and JPG as separate choices, so the dialog lists one
        /// extension at a time. Only OK reads a file; Cancel or any other result only turns a
        /// zero-length logo into null, which makes TabSelectionChanged show the placeholder.
        /// </summary>
        private void selectImage()
        {
            byte[] imageData = null;
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".png";
            dlg.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    byte[] previousLogo = this.Vm.Company.company_logo;
                    try
                    {
                        // The whole file is read into memory and stored as raw bytes. If reading
                        // or decoding fails, the previous logo is kept, the error is shown and
                        // the image on screen stays as it was.
                        FileStream fs = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read);
                        // The buffer is sized from the stream length, and the length is converted
                        // to int for Read, so the whole file is read in one call.
                        imageData = new byte[fs.Length];
                        fs.Read(imageData, 0, Convert.ToInt32(fs.Length));    //put the picture into binary stream
                        fs.Close();
                        this.Vm.Company.company_logo = imageData;
                        this.setLogoImage();
                    }
                    catch (Exception ex)
                    {
                        this.Vm.Company.company_logo = previousLogo;
                        MessageBox.Show(ex.Message, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                default:
                    if (Vm.Company.company_logo != null && Vm.Company.company_logo.Length == 0)
                    {
                        Vm.Company.company_logo = null;
                    }
                    break;
            }
        }
        private void setLogoImage()
        {
            // System.Drawing decodes any format it supports and re-encodes the image as BMP into a
            // new stream for the WPF BitmapImage, so JPEG and PNG logos are shown the same way.
            // Bytes it cannot decode throw here.
            System.Drawing.Image img = System.Drawing.Image.FromStream(new System.IO.MemoryStream(Vm.Company.company_logo));
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // Saving leaves the stream at its end; without rewinding, BitmapImage would read no
            // image data.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            bi.StreamSource = ms;
            bi.EndInit();
            this.imgCompanyLogo.Source = bi;
        }

        private void cmbBrokerage_LostFocus(object sender, RoutedEventArgs e)
        {
            // Lost-focus events that arrive before the window is loaded are ignored, so they
            // cannot write an early box value over the label that SettingsDlg_Loaded sets.
            if (!this.IsLoaded)
            {
                return;
            }
            // The label is replaced only when the typed text is non-blank. Clearing the box keeps
            // the old label.
            if (!string.IsNullOrWhiteSpace(cmbBrokerage.Text))
            {
                Vm.Defaults.brokerage_label = cmbBrokerage.Text;
            }
        }

        private void tbSettings_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            TabSelectionChanged();
        }

        /// <summary>
        /// Only a start in month 4 or month 1 is accepted. The day is moved to the 1st, and the end
        /// becomes one year later minus one day. For example, the 15th of month 4 in year Y gives a
        /// start on the 1st of month 4 in year Y and an end on the last day of month 3 in year Y+1.
        /// Any other month puts the box back to Utility.Instance.FyearStart.
        /// </summary>
        private void txtFyearFromDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                DateTime dt = (DateTime)e.NewValue;
                if (dt.Month == 4 || dt.Month == 1)
                {
                    DateTime OpeningDate = new DateTime(dt.Year, dt.Month, 1);
                    Vm.Company.Period = OpeningDate;
                    this.txtFyearToDate.DateTime = OpeningDate.AddYears(1).AddDays(-1).Date;
                }
                else
                {
                    this.txtFyearFromDate.DateTime = Utility.Instance.FyearStart;
                }
            }
        }

        /// <summary>
        /// Each change first resets the cap to Int32.MaxValue. Index 0 then caps the amount at 100
        /// and sets any positive value to 0, while other indexes keep the current value with the
        /// wide cap.
        /// </summary>
        private void cmbBrokerageType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int brokerageAmountmaxValue = Int32.MaxValue;
            int maximumPercentage = 100;
            brokerageAmount.MaxValue = brokerageAmountmaxValue;
            if (cmbBrokerageType.SelectedIndex == 0)
            {
                if (brokerageAmount.Value > 0)
                {
                    brokerageAmount.Value = 0;
                }
                brokerageAmount.MaxValue = maximumPercentage;
            }
        }
    }
}
