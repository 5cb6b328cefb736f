/*
 * Loads items from a comma-separated file into a preview grid, checks the rows against the
 * existing items, and passes the whole list to the view model's BulkImportItem. The user picks a
 * file and starts the import. The import turns each line after the header into an Items object,
 * substitutes defaults for missing or unknown groups, units and numbers, and writes a note about
 * each substitution to the progress list. The user may then delete rows before saving.
 * ImportedItems is the single list shared by parsing, the grid, deletion and saving; Refresh
 * replaces it with an empty list and disables Delete and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Business.Entities.Entities;
using System.Reflection;
using NLog;
using System.Windows.Markup;
using System.IO;
using System.Text.RegularExpressions;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;
using System.Data;
using CommonServiceLocator;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsImport.xaml
    /// </summary>
    public partial class ItemsImport : Window
    {

        /// <summary>
        /// NLog logger named after this class; it records the exceptions raised while parsing
        /// individual lines.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Null until Start Import or Refresh creates a list.
        /// </summary>
        private List<Items> _importedItems;
        public ItemsImport()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<ItemDetailsViewModel>();
            this.Loaded += ItemsDetail_Loaded;
        }
    
        void ItemsDetail_Loaded(object sender, RoutedEventArgs e)
        {
            // When contributor rights are not granted, the view right is requested instead;
            // neither result stops the window from loading.
            if (!Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor))
            {
                Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryView);
            }
            // Gives the window the current culture's language, so bound numbers and dates use the
            // user's separators instead of the WPF default of en-US.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            Vm.onLoad();
        }

        public ItemDetailsViewModel Vm
        {
            get
            {
                ItemDetailsViewModel vModel = (ItemDetailsViewModel)this.DataContext;
                return vModel;
            }
        }

        public List<Items> ImportedItems
        {
            get
            {
                return _importedItems;
            }
            set
            {
                _importedItems = value;
            }
        }


        /// <summary>
        /// The Close button sets this to false before closing.
        /// </summary>
        public bool IsSaved { get; set; }

        /// <summary>
        /// RefreshData makes the grid re-read the list after rows are added or removed, because
        /// List&lt;T&gt; raises no change notifications.
        /// </summary>
        private void bindItem()
        {
            grdItems.ItemsSource = ImportedItems;
            grdItems.Visibility = Visibility.Visible;
            grdItems.RefreshData();

        }

        /// <summary>
        /// Appends one line to the on-screen progress log; entries build up until the next import
        /// clears them.
        /// </summary>
        private void ImportProgress(string comment)
        {
            ListBoxItem li = new ListBoxItem();
            li.Content = comment;
            lstProgress.Items.Add(li);
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms file dialog. Only the chosen path is stored; the file is not
            // read until Start Import.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.DefaultExt = ".csv"; // Default file extension
            ofd.Filter = @"Material Import File (*.csv)|*.csv"; // Filter files by extension
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtFileName.Text = ofd.FileName;
            }
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.IsSaved = false;
            this.Close();
        }


        #region CSV File Parsing

        private void btnStartImport_Click(object sender, RoutedEventArgs e)
        {
            // An empty path does nothing. The path is not checked in any other way before
            // ReadAllLines, whose failures land in the outer catch.
            if (txtFileName.Text.Length <= 0)
            {
                return;
            }
            else
            {
                UiServices.SetBusyState();

                lstProgress.Items.Clear();
                ImportProgress("Loading materials from csv file started");
                // At 0 the first line is treated as the header. After the header the counter is 1
                // and rises by one for each loaded row, so it counts the header plus loaded rows,
                // not file lines.
                int totalRead = 0;
                // Counts lines that threw something other than IndexOutOfRangeException; any
                // nonzero value shows the failure message after the preview.
                int error = 0;

                ImportedItems = new List<Items>();
                try
                {
                   

                    // A file held open by another process fails here, and the outer catch reports
                    // it.
                    string[] lines = System.IO.File.ReadAllLines(txtFileName.Text);
                    foreach (string line in lines)
                    {


                        try
                        {
                            // Splits on commas followed by an even number of double quotes up to
                            // the end of the line, which means commas outside quoted fields. For
                            // example, a,"b,c",d gives a, "b,c" and d. The quotes are kept here
                            // and stripped field by field below.
                            string[] values = System.Text.RegularExpressions.Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

                            // The first line is the header and is skipped whatever it holds.
                            if (totalRead == 0)
                            {
                                totalRead = totalRead + 1;
                                continue;
                            }

                            // The name is checked before quotes are stripped, so a field of two
                            // quotes passes here and becomes an empty name, which Save rejects.
                            // The reported line number is totalRead, which counts only the header
                            // and loaded rows.
                            if (values[0] == null || values[0].Length == 0)
                            {
                                ImportProgress(String.Format("Item name is required field, Line no {0} failed to load material ", totalRead.ToString()));
                                continue;
                            }

                            // Group matching here is exact and case-sensitive. An empty or unknown
                            // group becomes Primary and adds a note, so the row still loads.
                            values[1] = values[1].Replace("\"", "");
                            if (values[1] == null || values[1].Length == 0)
                            {
                                ImportProgress(String.Format("Item {0}, Group is required field, select group before save ", values[0]));
                                values[1] = "Primary";
                            }
                            else if (Library.Utility.Instance.ItemsGroups.Where(s => s.group_name == values[1]).Count() == 0)
                            {
                                ImportProgress(String.Format("Group Name {0} is not found in items group screen for item {1}, Default Primary group selected, Select the group before saving", values[1], values[0]));
                                values[1] = "Primary";
                            }



                            Items impItm = new Items();
                            impItm.name = values[0].Replace("\"", "").Replace("'", "");
                            impItm.gpname = values[1].Replace("\"", "");
                            // group_Id is set only when the exact name is found, and the Id is
                            // then taken with a trimmed, case-insensitive match. If no group named
                            // Primary exists, rows that were defaulted to it keep group_Id at its
                            // default value.
                            if (Library.Utility.Instance.ItemsGroups.Where(s => s.group_name == impItm.gpname).Count() > 0)
                            {
                                impItm.group_Id = Library.Utility.Instance.ItemsGroups.Where(s => s.group_name.Trim().ToUpper() == impItm.gpname.Trim().ToUpper()).FirstOrDefault().Id;
                            }
                            impItm.code = values[2].Replace("\"", "");


                            // Numbers parse with decimal.TryParse under the current culture. A
                            // failed lc, selling rate, purchase unit or quantity becomes 0, while
                            // a failed discount or discount percentage becomes null. Each failure
                            // adds a note and the row still loads.
                            decimal lc_value;
                            if (decimal.TryParse(values[3].Replace("\"", ""), out lc_value))
                                impItm.lc = lc_value;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse lc '{0}' for item {1}", values[3].Replace("\"", ""), values[0]));
                                impItm.lc = 0m;
                            }


                            decimal import_rate;
                            if (decimal.TryParse(values[4].Replace("\"", ""), out import_rate))
                                impItm.import_rate = import_rate;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse Selling Rate '{0}' for item {1}", values[4].Replace("\"", ""), values[0]));
                                impItm.import_rate = 0m;
                            }

                            decimal discount;
                            if (decimal.TryParse(values[5].Replace("\"", ""), out discount))
                                impItm.discount = discount;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse discount '{0}' for item {1}", values[5].Replace("\"", ""), values[0]));
                                impItm.discount = null;
                            }

                            decimal discount_per;
                            if (decimal.TryParse(values[6].Replace("\"", ""), out discount_per))
                                impItm.discount_per = discount_per;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse discount Percentage '{0}' for item {1}", values[6].Replace("\"", ""), values[0]));
                                impItm.discount_per = null;
                            }

                            decimal purchase_unit;
                            if (decimal.TryParse(values[7].Replace("\"", ""), out  purchase_unit))
                                impItm.purchase_unit = purchase_unit;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse Purchase Unit '{0}' for item {1}", values[7].Replace("\"", ""), values[0]));
                                impItm.purchase_unit = 0;
                            }

                            decimal qty;
                            if (decimal.TryParse(values[8].Replace("\"", ""), out qty))
                                impItm.qty = qty;
                            else
                            {
                                ImportProgress(String.Format("Unable to parse Quantity '{0}' for item {1}", values[8].Replace("\"", ""), values[0]));
                                impItm.qty = 0;
                            }

                            impItm.barcode = values[9].Replace("\"", "");

                            // The unit follows the group rule: an empty name or an unknown one
                            // (exact, case-sensitive match) falls back to Number and adds a note.
                            values[10] = values[10].Replace("\"", "");
                            if (values[10] == null || values[10].Length == 0)
                            {
                                ImportProgress(String.Format("Item {0}, Unit is required field, select group before save ", values[0]));
                                values[10] = "Number";
                            }
                            else if (Library.Utility.Instance.UnitType.Where(s => s.name == values[10]).Count() == 0)
                            {
                                ImportProgress(String.Format("Unit Name {0} is not found in unit screen for item {1}, Default Unit is selected, Select the valid unit before saving", values[10], values[0]));
                                values[10] = "Number";
                            }
                            // If no unit named Number exists either, DefaultIfEmpty supplies Id 1.
                            impItm.unit = Library.Utility.Instance.UnitType.Where(s => s.name == values[10]).Select(s => s.Id).DefaultIfEmpty(1).First();



                            decimal vat_per;
                            if (decimal.TryParse(values[11].Replace("\"", ""), out vat_per))
                            {
                                impItm.vat = vat_per;
                                // A parsed tax rate is tied to the first ledger in VatLedgerColl,
                                // or to 0 when that collection is empty. On a failed parse vat
                                // becomes 0 and vat_head_Id is left unset.
                                impItm.vat_head_Id = Vm.VatLedgerColl.Select(s => s.Id).DefaultIfEmpty(0).FirstOrDefault();
                            }
                            else
                            {
                                ImportProgress(String.Format("Unable to parse tax '{0}' for item {1}", values[11].Replace("\"", ""), values[0]));
                                impItm.vat = 0;
                            }


                            // Thirteen columns are read in all (0 to 12). A line with fewer fields
                            // throws IndexOutOfRangeException at the first missing one, and the
                            // empty catch below drops it with no note and no error count.
                            impItm.alias = values[12].Replace("\"", "");
                            
                            ImportedItems.Add(impItm);
                            ImportProgress("Material loaded successfully - " + values[0]);
                            totalRead = totalRead + 1;
                        }
                        catch (IndexOutOfRangeException)
                        {

                        }
                        catch (Exception ex)
                        {
                            // Any other exception skips the line, logs it and raises the error
                            // count.
                            error = error + 1;
                            _logger.Error(ex, ex.Message);
                            continue;
                        }


                    }
                    // Subtracts 1 for the header: a header plus 5 loaded rows leaves totalRead at
                    // 6 and reports 5.
                    ImportProgress("Total loaded materials " + (totalRead - 1).ToString());
                }
                catch (Exception ex)
                {
                    // Only errors whose message contains the file-in-use text are shown. Other
                    // failures here end parsing silently, and any rows already added still reach
                    // the grid below.
                    if (ex.Message.Contains("The process cannot access the file"))
                    {
                        MessageBox.Show(ex.Message, LocalResources.MessageResources.Message,MessageBoxButton.OK);
                        ImportProgress("Import failed with error " + ex.Message);
                    }                    
                }
              
               // The grid is bound and the buttons are enabled before the error message below, so
               // rows that did load stay visible.
               bindItem();
                // The buttons are only enabled here; they stay enabled even if later deletions
                // empty the list.
                if (ImportedItems.Count() > 0)
                {
                    btnDelete.IsEnabled = true;
                    btnSave.IsEnabled = true;
                }
                if (error > 0)
                {
                    // Shown after the preview, so the rows that did load can still be saved.
                    MessageBox.Show("Import Failed with exception", LocalResources.MessageResources.Message, MessageBoxButton.OK);
                    return;
                }

                // This hint appears only when no line threw.
                ImportProgress("Click on Save button to start loaded Items import");

            }

        }

        #endregion




        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save stays enabled after every row is deleted, so an empty list is caught here.
            if (ImportedItems.Count() == 0)
                return;

            #region Validation

            

            // Validation stops at the first failing row with a message and saves nothing. The view
            // model is called only when every row passes and the user confirms.
            foreach (var itm in ImportedItems)
            {
                if (itm.name == null || itm.name.Length == 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Item_Name_can_not_be_blank, LocalResources.MessageResources.NotSaved, MessageBoxButton.OK);
                    return;
                }
                else 
                {
                    // Names are compared to existing items ignoring case. Answering Yes goes on to
                    // the group, unit and barcode checks of this row and the rows after it.
                    if (itm.name != null && itm.name.Length > 0 && Library.Utility.Instance.ItemsColl.Where(s => s.name.ToUpper() == itm.name.ToUpper()).Count() > 0)
                    {
                        if (MessageBox.Show(LocalResources.MessageResources.Material_already_exist + " : " + itm.name + System.Environment.NewLine + LocalResources.MessageResources.Do_you_want_to_Continue, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.No)
                            return;
                    }
                }

                if (itm.gpname == null ||  itm.gpname.Length==0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Group_Name_CannotBe_Blank + " : " + itm.name, LocalResources.MessageResources.NotSaved);
                    return;
                }
                // unit is nullable; null or an Id of 0 or less fails.
                if (itm.unit.GetValueOrDefault(0) <= 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Select_Unit + " : " + itm.name, LocalResources.MessageResources.NotSaved);
                    return;
                }

                // A clash is an existing item with the same trimmed, case-insensitive barcode but
                // a different name. Existing items with blank barcodes are ignored, so an empty
                // imported barcode never clashes.
                if (itm != null && itm.barcode != null && Library.Utility.Instance.ItemsColl.Where(s=>s.barcode!= null && s.barcode.Trim().Length>0 && s.barcode.Trim().ToUpper() == itm.barcode.Trim().ToUpper() && s.name.ToUpper() != itm.name.ToUpper()).Count() > 0)
                {

                    // The message names the first existing item with that barcode, found by
                    // barcode alone.
                    string itemName = Library.Utility.Instance.ItemsColl.Where(s => s.barcode!=null && s.barcode.Trim().ToUpper() == itm.barcode.Trim().ToUpper()).FirstOrDefault().name;
                    MessageBox.Show(LocalResources.MessageResources.Barcode_Already_Assignedto_Material + " : " + itemName, LocalResources.MessageResources.NotSaved);
                    return;
                }
            }
            #endregion
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.No)
                return;
            UiServices.SetBusyState();
            // The whole list goes to the view model in one call, including rows the user kept
            // despite a name clash.
            Vm.BulkImportItem(ImportedItems);
            this.Close();
        }

      
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only the grid's current row is removed, by reference, from ImportedItems, and then
            // the grid re-reads the list. A selected row whose name is null is not removed.
            Items itm = grdItems.SelectedItem as Items;
            if (itm != null)
            {
                if (itm.name != null)
                {
                    if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + itm.name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No) == MessageBoxResult.No)
                        return;
                    else
                    {
                        ImportedItems.Remove(itm);
                        bindItem();

                    }
                }
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Discards the preview, but the progress log and the chosen file path are kept.
            ImportedItems = new List<Items>();
            bindItem();
            btnDelete.IsEnabled = false;
            btnSave.IsEnabled = false;
        }

        private void btnOpenSampleCSVFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens Help\FileImport.csv, found beside the running assembly, with whatever program
            // the shell associates with .csv files.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\Help\\FileImport.csv") { UseShellExecute = true });
        }
    }
}
