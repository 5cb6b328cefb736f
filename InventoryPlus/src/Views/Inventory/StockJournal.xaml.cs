/*
 * Drives a page that builds a stock journal as two item lists, a source list and a target list,
 * both held on the view model that the service locator supplies. Items are picked in a combo box
 * by selection, barcode or code, and turned into ledger rows by addItem. Source rows are first
 * checked against stock in a different way for each group stock type (normal, batch or serial),
 * while target rows are added without any check. Typing a journal number loads an existing
 * journal. Save, update and delete all go through Vm.Save with a status code, and each is followed
 * by RefreshScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Business.Entities;
using InventoryPlus.Library;

using InventoryPlus.ViewModel;
using InventoryPlus.DataSet;

using Business.Entities.Entities;
using DevExpress.Xpf.Grid;
using InventoryPlus.Views.Others;
using LocalResources;
using InventoryPlus.Views.Sales;
using InventoryPlus.Helpers;
using CommonServiceLocator;
namespace InventoryPlus.Views.Inventory
{
    /// <summary>
    /// Interaction logic for StockJournal.xaml
    /// </summary>
    public partial class StockJournal : Page
    {
        public StockJournal()
        {
            // The view model is assigned before InitializeComponent so that the XAML bindings
            // resolve against it as soon as the elements are created. The remaining setup waits
            // for the Loaded event.
            DataContext = ServiceLocator.Current.GetInstance<StockJournalViewModel>();
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(StockJournal_Loaded);
        }

        void StockJournal_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: the view model loads first, RefreshScreen then resets the journal and
            // hides the delete button, and only then are the custom field captions applied.
            Vm.onLoad();
            RefreshScreen();
            ConfigureAdditionalFields();

            txtNumber.Focus();
            
        }

        public InventoryPlus.ViewModel.StockJournalViewModel Vm
        {
            // Every handler reaches the view model through this cast, so replacing DataContext
            // with another type makes them throw InvalidCastException.
            get { return (InventoryPlus.ViewModel.StockJournalViewModel)DataContext; }
        }

        private void ConfigureAdditionalFields()
        {
            // Counts the header fields shown so far, so that only the first visible label after
            // lblFld1 gets a minimum width.
            int NoOfVisibleFields = 0;
            Vm.LoadCustomFields();

            // The per-row "more" button column is only ever shown here, never hidden, so it stays
            // visible for as long as any detail field exists.
            if (Vm.CustomfieldDetailsColl.Count > 0)
                grdSource.Columns["btnMore"].Visible = true;
         
            foreach (var itm in Vm.CustomfieldHeaderColl)
            {

                // Header field ids 6 to 10 map in order to lblFld1/txtFld1 through
                // lblFld5/txtFld5. Any other id is ignored, and each matching id makes the shared
                // panel visible.
                if (itm.Id == 6)
                {
                    panelField.Visibility = System.Windows.Visibility.Visible;
                    lblFld1.Visibility = System.Windows.Visibility.Visible;
                    txtFld1.Visibility = System.Windows.Visibility.Visible;
                    lblFld1.Content = itm.label;
                    NoOfVisibleFields += 1;
                }

                if (itm.Id == 7)
                {
                    panelField.Visibility = System.Windows.Visibility.Visible;
                    lblFld2.Visibility = System.Windows.Visibility.Visible;
                    txtFld2.Visibility = System.Windows.Visibility.Visible;
                    lblFld2.Content = itm.label;
                    // Example: if the headers hold only ids 8 and 9, lblFld3 is seen while the
                    // count is 0 and gets MinWidth 100, then the count becomes 1 and lblFld4 keeps
                    // its default width. lblFld1 never receives a minimum width here.
                    if (NoOfVisibleFields == 0)
                        lblFld2.MinWidth = 100;
                    NoOfVisibleFields += 1;
                }

                if (itm.Id == 8)
                {
                    panelField.Visibility = System.Windows.Visibility.Visible;
                    lblFld3.Visibility = System.Windows.Visibility.Visible;
                    txtFld3.Visibility = System.Windows.Visibility.Visible;
                    lblFld3.Content = itm.label;
                    if (NoOfVisibleFields == 0)
                        lblFld3.MinWidth = 100;
                    NoOfVisibleFields += 1;
                }

                if (itm.Id == 9)
                {
                    panelField.Visibility = System.Windows.Visibility.Visible;
                    lblFld4.Visibility = System.Windows.Visibility.Visible;
                    txtFld4.Visibility = System.Windows.Visibility.Visible;
                    lblFld4.Content = itm.label;
                    if (NoOfVisibleFields == 0)
                        lblFld4.MinWidth = 100;
                    NoOfVisibleFields += 1;
                }

                if (itm.Id == 10)
                {
                    panelField.Visibility = System.Windows.Visibility.Visible;
                    lblFld5.Visibility = System.Windows.Visibility.Visible;
                    txtFld5.Visibility = System.Windows.Visibility.Visible;
                    lblFld5.Content = itm.label;
                    if (NoOfVisibleFields == 0)
                        lblFld5.MinWidth = 100;
                    NoOfVisibleFields += 1;
                }
            }
        }

       

        private void cmbItemsSource_KeyDown(object sender, KeyEventArgs e)
        {
            // Both Return and Tab commit the entry, so a scanner that sends either key after a
            // barcode adds the item straight away.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                string txtEntered = cmbItemsSource.Text;

                // The lookup runs only when text was typed but nothing was selected. It matches a
                // non-blank barcode or the item code, ignoring case under the current culture, and
                // takes the first match.
                if (!string.IsNullOrWhiteSpace(txtEntered) && cmbItemsSource.SelectedItem == null)
                {
                    // When nothing matches, this assigns the id 0, which selects no item.
                    cmbItemsSource.EditValue = Library.Utility.Instance.ItemsColl.Where(s =>
                        (!string.IsNullOrWhiteSpace(s.barcode) && string.Equals(s.barcode, txtEntered, StringComparison.CurrentCultureIgnoreCase)) ||
                        (string.Equals(s.code, txtEntered, StringComparison.CurrentCultureIgnoreCase))).Select(s => s.Id).DefaultIfEmpty(0).FirstOrDefault();
                }

                if (cmbItemsSource.SelectedItem != null)
                {
                    // On success the selection is cleared and the key is marked handled, so focus
                    // stays in the combo for the next item. If the add fails, the key is not
                    // handled and Tab moves focus on as usual.
                    if (addItemToSource(Convert.ToInt64(cmbItemsSource.EditValue)))
                    {
                        cmbItemsSource.SelectedItem = null;

                        e.Handled = true;
                        cmbItemsSource.Focus();
                        return;
                    }
                }
                else if (txtEntered != null)
                {
                    e.Handled = true;
                    cmbItemsSource.Focus();
                }
            }
        }

        private void cmbItemsTarget_KeyDown(object sender, KeyEventArgs e)
        {
            // Works like cmbItemsSource_KeyDown, but the found item goes through addItemToTarget,
            // which has no stock prompts.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                string txtEntered = cmbItemsTarget.Text;

                if (!string.IsNullOrWhiteSpace(txtEntered) && cmbItemsTarget.SelectedItem == null)
                {
                    cmbItemsTarget.EditValue = Library.Utility.Instance.ItemsColl.Where(s =>
                        (!string.IsNullOrWhiteSpace(s.barcode) && string.Equals(s.barcode, txtEntered, StringComparison.CurrentCultureIgnoreCase)) ||
                        (string.Equals(s.code, txtEntered, StringComparison.CurrentCultureIgnoreCase))).Select(s => s.Id).DefaultIfEmpty(0).FirstOrDefault();
                }

                if (cmbItemsTarget.SelectedItem != null)
                {
                    if (addItemToTarget(Convert.ToInt64(cmbItemsTarget.EditValue)))
                    {
                        cmbItemsTarget.SelectedItem = null;
                        e.Handled = true;
                        cmbItemsTarget.Focus();
                        return;
                    }
                }
                else if (txtEntered != null)
                {
                    e.Handled = true;
                    cmbItemsTarget.Focus();
                }
            }
        }

        private void btnDeleteSourceRow_Click(object sender, RoutedEventArgs e)
        {
            // The source grid reaches the row through the button's GridCellData, while the target
            // grid uses the button's CommandParameter. Either way, a row that is not a
            // Stock_Register_Ledger is skipped silently.
            var rowHandle = (((sender as Button)).DataContext as GridCellData).RowData;

            Stock_Register_Ledger selectItem = rowHandle.Row as Stock_Register_Ledger;

            if (selectItem != null)
            {
                // The dialog defaults to No, so pressing Enter keeps the row. Focus goes back to
                // the combo box on every path.
                if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " : " + selectItem.item_name, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    cmbItemsSource.Focus();
                    return;
                }

                Vm.StockLedgerSource.Remove(selectItem);
            }

            cmbItemsSource.Focus();
        }

        private void btnDeleteTargetRow_Click(object sender, RoutedEventArgs e)
        {
            // The row arrives as the button's CommandParameter. If it is not a
            // Stock_Register_Ledger, nothing is removed and only focus is restored.
            Stock_Register_Ledger selectItem = ((sender as Button)).CommandParameter as Stock_Register_Ledger;

            if (selectItem != null)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " : " + selectItem.item_name, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    cmbItemsTarget.Focus();
                    return;
                }

                Vm.StockLedgerTarget.Remove(selectItem);
            }

            cmbItemsTarget.Focus();
        }

        private bool addItemToSource(Int64 Id)
        {
            // Int32.MaxValue is stored as stock_qty when the quantity should have no practical cap
            // in grdSource_ValidateCell.
            int NilStock = Int32.MaxValue;
            int UnitStock = 1;
            // Returns false when the item is not found or the user refuses nil stock. It returns
            // true in every other case, including a batch prompt that yields no batch or a stock
            // type other than 1 to 3, where no row is added.
            UiServices.SetBusyState();

            var selectedItem = Library.Utility.Instance.getItem(Id);
            if (selectedItem == null)
                return false;

            var selectdGrp = Library.Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id.GetValueOrDefault(0)).FirstOrDefault();

            // The group's stock type is copied onto the item before the switch, so the item object
            // carries the same value the row will carry.
            selectedItem.stock_type = selectdGrp.stock_type;

            switch (selectdGrp.stock_type)
            {
               
                case 2: // Batch
                    // The batch dialog shows only when the item has batches with positive stock,
                    // and the selected batch supplies the row's values.
                    Sales_Ledger selectBatch = ShowBatchStock(selectedItem, selectdGrp.show_expiredt.GetValueOrDefault(false));

                    if (selectBatch != null)
                    {
                        // addItem builds the base row, and the batch values then override it.
                        // Quantity and stock_qty both take the batch quantity, so the whole batch
                        // is moved by default and cannot be exceeded. Example: rate 12.5 and batch
                        // quantity 4 give an amount of 50.
                        Stock_Register_Ledger ledgerBatch = addItem(selectedItem);
                        ledgerBatch.batch_no = selectBatch.batch_no;
                        ledgerBatch.batch_dt = selectBatch.batch_dt;
                        ledgerBatch.expire_dt = selectBatch.expire_dt;
                        ledgerBatch.uom = selectBatch.uom;
                        ledgerBatch.qty = selectBatch.qty;
                        ledgerBatch.stock_qty = selectBatch.qty;
                        ledgerBatch.lc = selectedItem.lc;
                        ledgerBatch.mrp = selectBatch.mrp;
                        ledgerBatch.rate = selectBatch.rate;
                        ledgerBatch.amount = ledgerBatch.rate.GetValueOrDefault(0) * ledgerBatch.qty.GetValueOrDefault(0);
                        ledgerBatch.expire_dt = selectBatch.expire_dt;
                        ledgerBatch.stock_type = selectdGrp.stock_type;

                        Vm.StockLedgerSource.Add(ledgerBatch);
                    }

                    // The batch columns are revealed even when no batch was chosen. The expiry
                    // column depends on the group flag being true.
                    grdSource.Columns["batch_no"].Visible = true;
                    grdSource.Columns["batch_dt"].Visible = true;
                    if (selectdGrp.show_expiredt == true)
                        grdSource.Columns["expire_dt"].Visible = true;

                    break;

                case 1: // Normal
                    decimal stock = GalneVexFunc.getStockByQty(selectedItem);

                    // The computed stock is stored on the item because addItem copies item.qty
                    // into the row's stock_qty, which caps the quantity that can be entered.
                    selectedItem.qty = stock;

                    // Zero or negative stock is refused outright unless the item allows nil stock,
                    // in which case the user must confirm. A No, or a refusal, returns false with
                    // no row added.
                    if (stock <= 0)
                    {
                        if (selectedItem.allow_Nill_Stock)
                        {
                            if (MessageBox.Show(MessageResources.Stock_is_NILL + Environment.NewLine + MessageResources.Do_you_want_to_Continue, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) 
                                == MessageBoxResult.No)
                            {
                                cmbItemsSource.Focus();
                                return false;
                            }
                        }
                        else
                        {
                            MessageBox.Show(MessageResources.Stock_is_NILL, selectedItem.name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            cmbItemsSource.Focus();
                            return false;
                        }
                    }
                    if (selectedItem.reorder_level.HasValue)
                    {
                        // The reorder warning is informational and the row is still added.
                        // Example: reorder level 10 and stock 7 show a warning when the default
                        // setting show_stock_warning is true, while stock 12 shows nothing.
                        if (stock <= Convert.ToDecimal(selectedItem.reorder_level.Value))
                        {
                            if (Library.Utility.Instance.DefaultSettings.show_stock_warning ?? false)
                            {
                                MessageBox.Show(MessageResources.Stock_is_less_than_Re_Order_Level + Environment.NewLine + LabelResources.Re_Order_level + " : " + selectedItem.reorder_level.ToString()
                                    + Environment.NewLine + LabelResources.Qty + " : " + stock.ToString(),
                                    MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }

                    Stock_Register_Ledger ledger = addItem(selectedItem);

                    ledger.stock_type = selectdGrp.stock_type;
                    // For an allowed nil-stock item the cap is lifted. Without this, stock of -3
                    // would make grdSource_ValidateCell reject any positive quantity.
                    if (stock <= 0 && selectedItem.allow_Nill_Stock == true)
                        ledger.stock_qty = NilStock;

                    Vm.StockLedgerSource.Add(ledger);

                    break;

                case 3: // Serial
                    // A serial item is treated as a single unit, and its stock_qty is then
                    // replaced by the uncapped value.
                    selectedItem.qty = UnitStock;

                    Stock_Register_Ledger ledger_serial = addItem(selectedItem);
                    ledger_serial.stock_qty = NilStock;
                    ledger_serial.stock_type = selectdGrp.stock_type;
                    Vm.StockLedgerSource.Add(ledger_serial);
                    break;

            }
            return true;
        }

        private Sales_Ledger ShowBatchStock(Business.Entities.Entities.Items selectedItem, bool displayExpireDate)
        {
            // Returns null without a dialog when the item has no batches at all. The dialog shares
            // this page's view model as its DataContext.
            var stockBatch = GalneVexFunc.getStockByBatch(selectedItem, null, null, string.Empty, string.Empty);

            if (stockBatch == null || stockBatch.Count == 0)
                return null;

            BatchStock wdw = new BatchStock();

            wdw.DisplayExpireDate = displayExpireDate;

            wdw.DataContext = Vm;
            // Only batches with positive stock are offered. The caller receives whatever the
            // dialog exposes as SelectedRow after it closes.
            wdw.stockLedgerColl = stockBatch.Where(s => s.stock_qty.GetValueOrDefault(0) > 0).ToList();
            wdw.Title = TitleResources.Select_Batch_from + " " + selectedItem.name;
            wdw.ShowDialog();

            return wdw.SelectedRow;
        }

        private Stock_Register_Ledger addItem(Business.Entities.Entities.Items selectedItem)
        {
            // Builds a fresh row with quantity 1 and with both mrp and rate set to the selling
            // rate, or 0 when that is null. Example: a selling rate of 45 gives an amount of 45.
            // IsNewEntry true is what lets grdSource_ShowingEditor open editors on the row.
            // Callers add the row to a list themselves.
            int UnitStock = 1;

            var ledger = new Stock_Register_Ledger();

            ledger.Item_Id = selectedItem.Id;
            ledger.item_name = selectedItem.name;
            ledger.qty = UnitStock;
            ledger.lc = selectedItem.lc;
            ledger.mrp = selectedItem.selling_rate.GetValueOrDefault(0);
            ledger.rate = selectedItem.selling_rate.GetValueOrDefault(0);
            ledger.stock_qty = selectedItem.qty;
            ledger.IsNewEntry = true;
            ledger.item = selectedItem;
            ledger.uom = selectedItem.unit;
            ledger.amount = ledger.rate.GetValueOrDefault(0) * ledger.qty.GetValueOrDefault(0);
            return ledger;
            
        }

        private bool addItemToTarget(Int64 Id)
        {
            // Target rows need no stock check, so the method returns false only when the item id
            // is not found. stock_qty is whatever the item's qty holds at that moment.
            UiServices.SetBusyState();

            var selectedItem = Library.Utility.Instance.getItem(Id);
            if (selectedItem == null)
                return false;

            var selectdGrp = Library.Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id.GetValueOrDefault(0)).FirstOrDefault();

            selectedItem.stock_type = selectdGrp.stock_type;

            Stock_Register_Ledger ledgerBatch = addItem(selectedItem);

            ledgerBatch.stock_type = selectdGrp.stock_type;
            Vm.StockLedgerTarget.Add(ledgerBatch);

            // Batch columns appear for batch groups. The expiry column follows the group's flag
            // alone, whatever the stock type.
            if (selectdGrp.stock_type == 2)
            {
                grdTarget.Columns["batch_no"].Visible = true;
                grdTarget.Columns["batch_dt"].Visible = true;
            }

            if (selectdGrp.show_expiredt.GetValueOrDefault(false))
                grdTarget.Columns["expire_dt"].Visible = true;

            return true;
        }

        private void txtNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            // The batch columns are hidden first, so a journal loaded next does not inherit
            // columns revealed for the previous one. The expiry column is not reset here.
            grdSource.Columns["batch_no"].Visible = false;
            grdSource.Columns["batch_dt"].Visible = false;

            grdTarget.Columns["batch_no"].Visible = false;
            grdTarget.Columns["batch_dt"].Visible = false;


            // The typed number is converted to Int64 and passed to FindJournal. If no journal is
            // found, the columns stay hidden and the delete button is left as it was.
            if (Vm.FindJournal(Convert.ToInt64(txtNumber.EditValue)))
            {
                btnDeleteTransaction.Visibility = System.Windows.Visibility.Visible;

                foreach (var itm in Vm.StockLedgerSource)
                {
                    // The batch columns are revealed when any loaded row refers to an item in the
                    // cached item list whose stock type is 2.
                    var existItem = Library.Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id && s.stock_type == 2).Count();

                    if (existItem > 0)
                    {
                        grdSource.Columns["batch_no"].Visible = true;
                        grdSource.Columns["batch_dt"].Visible = true;
                    }
                }

                foreach (var itm in Vm.StockLedgerTarget)
                {
                    var existItem = Library.Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id && s.stock_type == 2).Count();

                    if (existItem > 0)
                    {
                        grdTarget.Columns["batch_no"].Visible = true;
                        grdTarget.Columns["batch_dt"].Visible = true;
                    }
                }
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is cleared unless the user confirms.
            if (MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            RefreshScreen();
        }

        public void RefreshScreen()
        {
            // Called after every successful save, update or delete, and on load. It hides the
            // delete button until FindJournal loads a journal again.
            btnDeleteTransaction.Visibility = System.Windows.Visibility.Collapsed;

            Vm.RefreshJournal();
            txtNumber.Focus();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Both sides of the journal must have at least one row. Otherwise the click is ignored
            // without any message.
            if (Vm.StockLedgerSource == null || Vm.StockLedgerSource.Count == 0)
                return;

            if (Vm.StockLedgerTarget == null || Vm.StockLedgerTarget.Count == 0)
                return;

            if (!InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A selected header with a positive Id means an existing journal, so the modify status
            // is used. Any other case falls through to a new save.
            if (Vm.SelectedStockheader != null && Vm.SelectedStockheader.Id > 0)
            {

                if (MessageBox.Show(MessageResources.Do_you_want_to_Update + " " + Vm.SelectedStockheader.ref_no.ToString(), MessageResources.Message,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Utility.StatusType dbOPeration = Utility.StatusType.modify;

                Vm.Save((int)dbOPeration);

                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);

                RefreshScreen();

                return;
            }

            if (MessageBox.Show(MessageResources.Do_you_want_to_Save, MessageResources.Message, 
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            Vm.Save((int)Utility.StatusType.New);

            MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);

            RefreshScreen();
        }

        private void btnDeleteTransaction_Click(object sender, RoutedEventArgs e)
        {
            // A journal that has not been saved yet has nothing to delete.
            if (Vm.IsNew)
                return;

            if (!InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedStockheader.ref_no.ToString(), MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                    == MessageBoxResult.No)
                return;

            // Deletion uses the same Save entry point with the delete status code.
            Vm.Save((int)Utility.StatusType.delete);

            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);

            RefreshScreen();
        }

        private void btnMoreRow_Click(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the button's CommandParameter is a Stock_register. For
            // any other parameter type it does nothing.
            Stock_register selectItem = ((sender as Button)).CommandParameter as Stock_register;

            if (selectItem != null)
            {
                var customfors = new AdditionalFieldsDlg();
                // The dialog edits a new list built from the view model's detail field collection.
                // Detail ids 1 to 5 map to the row's fld1 to fld5.
                customfors.grdCustomFields.ItemsSource = Vm.CustomfieldDetailsColl.ToList();

                // Only fields with a non-blank label are filled from the row before the dialog
                // opens.
                foreach (var itm in (customfors.grdCustomFields.ItemsSource as List<Custom_field_master>).Where(s => !string.IsNullOrWhiteSpace(s.label)))
                {

                    if (itm.Id == 1)
                        itm.fldval = selectItem.fld1;

                    if (itm.Id == 2)
                        itm.fldval = selectItem.fld2;

                    if (itm.Id == 3)
                        itm.fldval = selectItem.fld3;

                    if (itm.Id == 4)
                        itm.fldval = selectItem.fld4;

                    if (itm.Id == 5)
                        itm.fldval = selectItem.fld5;

                }

                customfors.ShowDialog();

                // Values are copied back after the dialog closes, whatever result it returned.
                // Entries with a blank label are also written back with the fldval they hold.
                foreach (var itm in customfors.grdCustomFields.ItemsSource as List<Custom_field_master>)
                {

                    if (itm.Id == 1)
                        selectItem.fld1 = itm.fldval;

                    if (itm.Id == 2)
                        selectItem.fld2 = itm.fldval;

                    if (itm.Id == 3)
                        selectItem.fld3 = itm.fldval;

                    if (itm.Id == 4)
                        selectItem.fld4 = itm.fldval;

                    if (itm.Id == 5)
                        selectItem.fld5 = itm.fldval;

                }

            }
        }

        private void grdSource_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            // Runs when the current row changes and recomputes the amount of the newly selected
            // row when the focused column is qty or rate. Example: qty 3 and rate 20 give 60.
            if (grdSource.SelectedItem != null)
            {
                if (grdSource.CurrentColumn.FieldName == "qty" || grdSource.CurrentColumn.FieldName == "rate")
                {
                    Stock_Register_Ledger row = (grdSource.SelectedItem as Stock_Register_Ledger);

                    row.amount = row.qty.GetValueOrDefault(0) * row.rate.GetValueOrDefault(0);
                }
            }
        }

        private void grdSource_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            Stock_Register_Ledger row = (grdSource.SelectedItem as Stock_Register_Ledger);

            // Rows loaded from a saved journal cannot be edited in the source grid. Only rows
            // added through addItem in this session open editors.
            if (row.IsNewEntry == false)
            {
                e.Cancel = true;
                return;
            }
        }

        private void grdSource_ValidateCell(object sender, GridCellValidationEventArgs e)
        {
            if (e.Column.FieldName == "qty")
            {
                Stock_Register_Ledger row = (grdSource.SelectedItem as Stock_Register_Ledger);

                // The typed quantity may not exceed the row's stock_qty. Example: with stock_qty
                // 5, entering 6 is rejected and the message shows 5. Rows given Int32.MaxValue
                // accept any realistic quantity. A null stock_qty converts to 0, so any positive
                // quantity is rejected.
                if (Convert.ToDouble(e.Value) > Convert.ToDouble(row.stock_qty))
                {
                    e.ErrorContent = "Maximum allowed Qty " + row.stock_qty.GetValueOrDefault(0).ToString();
                    e.IsValid = false;
                }
            }
        }

        private void grdTarget_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            // Keeps the target row's amount equal to qty times rate, the same way
            // grdSource_CurrentItemChanged does for the source grid.
            if (grdTarget.SelectedItem != null)
            {
                if (grdTarget.CurrentColumn.FieldName == "qty" || grdTarget.CurrentColumn.FieldName == "rate")
                {
                    Stock_Register_Ledger row = (grdTarget.SelectedItem as Stock_Register_Ledger);

                    row.amount = row.qty.GetValueOrDefault(0) * row.rate.GetValueOrDefault(0);
                }
            }
        }
    }
}
