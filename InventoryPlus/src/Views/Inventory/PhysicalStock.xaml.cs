/*
 * Runs a physical stock count page where the user scans or types item codes into a combo, reviews
 * the resulting ledger lines in a grid and saves, updates or deletes the whole count through
 * StockVerificationViewModel. Each entered item goes through addItemToSource, which reads the
 * item's group stock_type to decide how the line's stock quantity is filled: from a batch picker
 * (type 2), from the current stock total (type 1) or as 1 (type 3). Typing a count number and
 * leaving that box loads an existing count through the view model. Only lines added in this
 * session can be edited in the grid. After every save, update, delete or refresh, RefreshScreen
 * resets the view model and returns focus to the number box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using C1.WPF;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using CommonServiceLocator;
using LocalResources;

namespace InventoryPlus.Views.Inventory
{
    /// <summary>
    /// Interaction logic for PhysicalStock.xaml
    /// </summary>
    public partial class PhysicalStock : Page
    {
        public PhysicalStock()
        {
            // The view model is assigned before InitializeComponent, so the XAML bindings find it
            // as soon as the elements are created.
            DataContext = ServiceLocator.Current.GetInstance<StockVerificationViewModel>();
            InitializeComponent();
            this.Loaded += PhysicalStock_Loaded;
        }

        void PhysicalStock_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is loaded first, then RefreshScreen resets it to a blank count, and
            // only then is the unit list bound, sorted by name.
            Vm.onLoad();
            RefreshScreen();
            cmbUnitSource.ItemsSource = InventoryPlus.Library.Utility.Instance.UnitType.OrderBy(s => s.name);
            txtNumber.Focus();
        }

        public StockVerificationViewModel Vm
        {
            get { return (StockVerificationViewModel)DataContext; }
        }

        private void cmbItemsSource_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab is handled along with Enter so that a scanner ending in Tab adds the item
            // instead of moving focus off the combo.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                string txtEntered = ((C1.WPF.C1TextBoxBase)e.OriginalSource).C1Text;
                // A lookup runs only when text was typed and nothing was picked from the list; it
                // matches a non-blank barcode or the item code, ignoring case.
                if (String.IsNullOrWhiteSpace(txtEntered) == false && cmbItemsSource.SelectedValue == null)
                {
                    // DefaultIfEmpty(0) means an unmatched code sets the value to 0 rather than
                    // null, so addItemToSource is still called, with Id 0.
                    cmbItemsSource.SelectedValue = InventoryPlus.Library.Utility.Instance.ItemsColl.Where(s => (!string.IsNullOrWhiteSpace(s.barcode) && string.Equals(s.barcode, txtEntered, StringComparison.CurrentCultureIgnoreCase)) || string.Equals(s.code, txtEntered, StringComparison.CurrentCultureIgnoreCase)).Select(s => s.Id).DefaultIfEmpty(0).FirstOrDefault();
                }

                if (cmbItemsSource.SelectedValue != null)
                {
                    // The selection is cleared only when a line was added, which leaves the combo
                    // ready for the next scan; when getItem finds nothing, the typed entry stays.
                    if (addItemToSource(Convert.ToInt64(cmbItemsSource.SelectedValue)) == true)
                    {
                        cmbItemsSource.SelectedValue = null;
                        e.Handled = true;
                        cmbItemsSource.Focus();
                    }

                }
                else if (txtEntered != null)
                {
                    // Handled keeps the Tab from moving focus even when nothing could be added.
                    e.Handled = true;
                    cmbItemsSource.Focus();
                }
            }
        }

        private void btnDeleteSourceRow_Click(object sender, RoutedEventArgs e)
        {
            InventoryPlus.DataSet.Stock_Register_Ledger row = (InventoryPlus.DataSet.Stock_Register_Ledger)((Button)sender).CommandParameter;
            if (row != null)
            {
                // The prompt defaults to No, so pressing Enter on it keeps the line.
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + row.item_name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    cmbItemsSource.Focus();
                    return;
                }
                // The line is removed only from the view model's in-memory ledger; the stored
                // count changes only through Save.
                Vm.StockLedger.Remove(row);
            }
            cmbItemsSource.Focus();
        }

        private bool addItemToSource(long Id)
        {
            // This quantity of 1 is used only for stock_type 3 items.
            int qty = 1;
            UiServices.SetBusyState();
            Business.Entities.Entities.Items selectedItem = Vm.getItem(Id);
            if (selectedItem == null)
            {
                return false;
            }
            Business.Entities.Entities.Item_groups group = InventoryPlus.Library.Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id.GetValueOrDefault(0)).FirstOrDefault();
            // The group's stock_type is copied onto the item object returned by getItem before any
            // line is built from it.
            selectedItem.stock_type = group.stock_type;
            if (group.stock_type == 2)
            {
                //show batch list here
                InventoryPlus.DataSet.Sales_Ledger batchRow = ShowBatchStock(selectedItem);
                // The line is added even if the batch dialog returns no row; it then keeps the
                // defaults from addItem.
                InventoryPlus.DataSet.Stock_Register_Ledger row = addItem(selectedItem);
                if (batchRow != null)
                {
                    row.batch_no = batchRow.batch_no;
                    row.batch_dt = batchRow.batch_dt;
                    row.expire_dt = batchRow.expire_dt;
                    row.uom = batchRow.uom;
                    row.qty = batchRow.qty;
                    // For a batch item, both qty and stock_qty take the chosen batch's quantity,
                    // e.g. a batch holding 12 gives qty 12 and stock_qty 12.
                    row.stock_qty = batchRow.qty;
                    row.lc = selectedItem.lc;
                    row.mrp = batchRow.mrp;
                    row.rate = batchRow.rate;
                    row.expire_dt = batchRow.expire_dt;
                }
                row.stock_type = group.stock_type;
                Vm.StockLedger.Add(row);
                // Once a batch item is added, the batch columns stay visible until the number box
                // next loses focus; expire_dt is shown only when the group asks for it.
                grdSource.Columns["batch_no"].Visibility = System.Windows.Visibility.Visible;
                grdSource.Columns["batch_dt"].Visibility = System.Windows.Visibility.Visible;
                if (group.show_expiredt.GetValueOrDefault(false))
                {
                    grdSource.Columns["expire_dt"].Visibility = System.Windows.Visibility.Visible;
                }
            }

            if (group.stock_type == 1)
            {
                // The item's total stock goes into selectedItem.qty because addItem copies that
                // field into the line's stock_qty.
                decimal stockqty = GalneVexFunc.getStockByQty(selectedItem);
                selectedItem.qty = stockqty;
                InventoryPlus.DataSet.Stock_Register_Ledger row = addItem(selectedItem);

                row.stock_type = group.stock_type;
                Vm.StockLedger.Add(row);
            }

            if (group.stock_type == 3)
            {
                selectedItem.qty = qty;
                InventoryPlus.DataSet.Stock_Register_Ledger row = addItem(selectedItem);
                row.stock_type = group.stock_type;
                Vm.StockLedger.Add(row);
            }
            // True is returned for any item that getItem finds, even when its stock_type is none
            // of 1, 2 or 3 and no line was added; the caller then still clears the selection.
            return true;
        }

        private InventoryPlus.DataSet.Sales_Ledger ShowBatchStock(Business.Entities.Entities.Items selectedItem)
        {
            // When the item has no batches at all, no dialog is shown and null is returned.
            List<InventoryPlus.DataSet.Sales_Ledger> stockcoll = GalneVexFunc.getStockByBatch(selectedItem, null, null,"","");
            if (stockcoll == null || stockcoll.Count == 0)
            {
                return null;
            }
            InventoryPlus.Views.Sales.BatchStock win = new Sales.BatchStock();
            win.DataContext = this.Vm;
            // The dialog lists only batches with stock left; if all are empty, it opens with an
            // empty list.
            win.stockLedgerColl = stockcoll.Where(s => s.stock_qty > 0).ToList();
            win.Title = LocalResources.TitleResources.Select_Batch_from + " " + selectedItem.name;
            win.ShowDialog();
            // The result is whatever the dialog left in SelectedRow after it closed.
            return (InventoryPlus.DataSet.Sales_Ledger)win.SelectedRow;
        }

        private InventoryPlus.DataSet.Stock_Register_Ledger addItem(Business.Entities.Entities.Items selectedItem)
        {
            int qty = 1;
            InventoryPlus.DataSet.Stock_Register_Ledger row = new InventoryPlus.DataSet.Stock_Register_Ledger();
            row.Item_Id = selectedItem.Id;
            row.item_name = selectedItem.name;
            row.qty = qty;
            row.lc = selectedItem.lc;
            row.mrp = selectedItem.selling_rate;
            // mrp keeps a null selling rate, but rate falls back to 0 so later amount sums have a
            // value.
            row.rate = selectedItem.selling_rate ?? 0.00M;
            // stock_qty comes from selectedItem.qty, which each caller sets first according to the
            // stock type.
            row.stock_qty = selectedItem.qty;
            // IsNewEntry marks the line as added in this session, which is what lets
            // grdSource_BeginningEdit allow editing it.
            row.IsNewEntry = true;
            row.item = selectedItem;
            row.uom = selectedItem.unit;
            // Amount is rate times verified quantity with nulls counted as 0, e.g. rate 20 and
            // verified 3 give 60.
            row.amount = row.rate.GetValueOrDefault(0) * row.qty_verified.GetValueOrDefault(0);
            return row;
        }

        private void txtNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            // The columns are hidden before the lookup, so columns shown for a previous count
            // don't carry over when the number is not found.
            grdSource.Columns["batch_no"].Visibility = System.Windows.Visibility.Collapsed;
            grdSource.Columns["batch_dt"].Visibility = System.Windows.Visibility.Collapsed;
            // Loading an existing count shows Delete. The batch columns are shown when any line's
            // item is a batch item (stock_type 2).
            if (Vm.FindJournal(Convert.ToInt64(txtNumber.Value)))
            {
                btnDeleteTransaction.Visibility = System.Windows.Visibility.Visible;
                foreach (Stock_Register_Ledger itm in Vm.StockLedger)
                {
                    // Each line's item is looked up by Item_Id in the cached item collection, and
                    // its stock_type there decides; one match is enough to show the columns.
                    if (InventoryPlus.Library.Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id && s.stock_type == 2).Count() > 0)
                    {
                        grdSource.Columns["batch_no"].Visibility = System.Windows.Visibility.Visible;
                        grdSource.Columns["batch_dt"].Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void grdSource_BeginningEdit(object sender, C1.WPF.DataGrid.DataGridBeginningEditEventArgs e)
        {
            InventoryPlus.DataSet.Stock_Register_Ledger row = e.Row.DataItem as InventoryPlus.DataSet.Stock_Register_Ledger;
            // Lines loaded from a saved count have IsNewEntry false and are read-only; only newly
            // added lines can be edited.
            if (row.IsNewEntry == false)
            {
                e.Cancel = true;
                return;
            }
        }

        private void grdSource_CommittedEdit(object sender, C1.WPF.DataGrid.DataGridCellEventArgs e)
        {
            if (grdSource.CurrentRow != null)
            {
                // Amount is recalculated only after the verified quantity or the rate changes,
                // e.g. verified 4 at rate 12.50 gives 50.00.
                if (grdSource.CurrentColumn.Name == "qty_verified" || grdSource.CurrentColumn.Name == "rate")
                {
                    // The selected item is taken as the row that was just edited.
                    InventoryPlus.DataSet.Stock_Register_Ledger row = grdSource.SelectedItem as InventoryPlus.DataSet.Stock_Register_Ledger;
                    row.amount = row.qty_verified.GetValueOrDefault(0) * row.rate.GetValueOrDefault(0);
                }
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            RefreshScreen();
        }

        public void RefreshScreen()
        {
            // Delete is hidden until a saved count is loaded again through the number box.
            btnDeleteTransaction.Visibility = System.Windows.Visibility.Collapsed;
            Vm.RefreshJournal();
            txtNumber.Focus();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: no ledger, then access rights, then an empty ledger, so a
            // user without rights sees the denial even before adding lines.
            if (Vm.StockLedger == null)
                return;
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                System.Windows.MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            if (Vm.StockLedger != null && Vm.StockLedger.Count == 0)
                return;
            // A header with an Id above 0 means a loaded count, so it is saved with mode 2 and
            // reported as updated; otherwise mode 1 adds a new one.
            if (Vm.SelectedStockheader != null && Vm.SelectedStockheader.Id > 0)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Update + " " + Vm.SelectedStockheader.ref_no.ToString(), MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.Save(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
                RefreshScreen();
                return;
            }
            //Save.
            if (MessageBox.Show(MessageResources.Do_you_want_to_Save, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            Vm.Save(1);
            MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
            RefreshScreen();
        }

        private void btnDeleteTransaction_Click(object sender, RoutedEventArgs e)
        {
            // A count that has not been saved yet has nothing to delete.
            if (Vm.IsNew)
                return;
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                System.Windows.MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedStockheader.ref_no.ToString(), MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            // Mode 3 is the delete path of the same Save call used for add (1) and update (2).
            Vm.Save(3);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            RefreshScreen();
        }
    }
}
