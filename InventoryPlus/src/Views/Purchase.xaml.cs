/*
 * Runs the purchase and purchase-return entry screen, whose DataContext is a PurchaseViewModel
 * reached through Vm, which holds the header, the PurchaseInvoice lines, SelectedIndex and the
 * default settings. Buttons check the header, ask for confirmation and access, then call
 * view-model methods such as AddNewPurchaseInvoice, Save, loadPurchase, Refresh and ClearScreen.
 * While a line is typed, grdPurchase_KeyDown posts each edit, resolves the item through
 * refreshGridRow against Utility.Instance.ItemsColl, and moves the editor through batch, mrp and
 * qty with BeginEdit. grdPurchase_CellValueChanged recomputes the line amount and VAT, and
 * TotalPurchaseDetailsControlUpdate turns the line sums into the total boxes. The two radio
 * buttons switch between purchase "P" and return "R", which changes the batch checks and brings up
 * a batch picker for returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using InventoryPlus.ViewModel;
using NLog;
using C1.WPF.DataGrid;
using InventoryPlus.DataSet;
using Dapper;
using InventoryPlus.Helpers;
using DevExpress.Xpf.Grid;
using InventoryPlus.Library;
using DevExpress.Xpf.Ripple;
using System.Windows.Media.Effects;
using System.Linq;
using InventoryPlus.Views.Sales;
using InventoryPlus.Views.Others;
using Business.Entities.Entities;
namespace InventoryPlus.Views{
    /// <summary>
    /// Interaction logic for Purchase.xaml
    /// </summary>
    public partial class Purchase{
        /// <summary>
        /// Class-level NLog logger, named after the declaring type found through reflection.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Only builds the XAML and hooks Loaded, so every step that reads Vm or its settings waits
        /// for Purchase_Loaded.
        /// </summary>
        public Purchase()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Purchase_Loaded);
        }
        void Purchase_Loaded(object sender, RoutedEventArgs e)
        {
            //for global language setting
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // onLoad has to run before the lines below, because they read Vm.DefaultSettings to
            // choose which grid columns to show.
            Vm.onLoad();
            
            // Column 0 holds the barcode cell, and the page shows it only when barcode entry is
            // switched on in the settings.
            if (Vm.DefaultSettings.barcode_enabled.Value){
                grdPurchase.Columns[0].Visible = true;
            }

            // A new invoice is dated on the login date, and the picker cannot go past the end of
            // the financial year.
            txtInvDate.DateTime = Utility.Instance.LoginDate;
            txtInvDate.MaxValue = Utility.Instance.FyearEnd;
            this.KeyDown+=new KeyEventHandler(Purchase_KeyDown);
            // Adds a footer that counts the lines by Item_Id, with the localized "Total Items"
            // text in front of the number.
            this.grdPurchase.TotalSummary.Add(DevExpress.Data.SummaryItemType.Count, "Item_Id").DisplayFormat = LocalResources.LabelResources.Total_Items + " {0:N}";

            // Entry starts at the supplier, which btnNew requires before it adds any line.
            cmbTrader.SelectedIndex = 0;
            cmbTrader.Focus();
            // Batch columns start hidden. refreshGridRow shows them for batch-tracked items, and
            // LoadPurchase shows batch_no and batch_dt when loaded lines carry a batch number.
            grdPurchase.Columns["batch_no"].Visible = false;
            grdPurchase.Columns["batch_dt"].Visible = false;
            grdPurchase.Columns["expire_dt"].Visible = false; 

            // The free-quantity column is shown only when the settings allow free quantities.
            if (Vm.DefaultSettings.enable_free_qty) {
                grdPurchase.Columns["qty_free"].Visible = true;
            }
            
            // Also runs on every refresh of the screen, so the custom-field labels follow whatever
            // LoadPurchaseCustomFields returns.
            ConfigureAdditionalFields();
            
        }

        /// <summary>
        /// Page-wide Ctrl+Q jumps to the quantity cell of the focused line, but only while a line
        /// is selected. A SelectedIndex of -1 means no line is focused.
        /// </summary>
        private void Purchase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (Vm.SelectedIndex >= 0)
                {
                    BeginEdit(grdPurchase.View.FocusedRowHandle, grdPurchase.Columns["qty"].FieldName);
                } 
            }     
        }

        /// <summary>
        /// Casts the DataContext on every access. A DataContext of another type throws
        /// InvalidCastException, and a null one gives null.
        /// </summary>
        public PurchaseViewModel Vm
        {
            get
            {
                return (PurchaseViewModel)this.DataContext;
            }
        }

        /// <summary>
        /// Shows header custom fields 1 to 5 by their Id, each with its label text. Fields outside
        /// Ids 1 to 5 are ignored, and this code only ever makes controls visible, never hides
        /// them. The row-level "More" button column appears once any line-level custom field
        /// exists.
        /// </summary>
        void ConfigureAdditionalFields() {
            Vm.LoadPurchaseCustomFields();
            
            foreach (var fld in Vm.CustomfieldPurchaseHeaderColl)
            {
                if (fld.Id == 1)
                {
                    lblFld1.Content = fld.label;
                    lblFld1.Visibility = System.Windows.Visibility.Visible;
                    txtFld1.Visibility = System.Windows.Visibility.Visible;
                }
                if (fld.Id == 2)
                {
                    // Ids 2 to 5 open the custom-field row to 30 units high. Id 1 leaves that row
                    // at its XAML height.
                    this.rowCustomField.Height = new GridLength(30);
                    lblFld2.Content = fld.label;
                    lblFld2.Visibility = System.Windows.Visibility.Visible;
                    txtFld2.Visibility = System.Windows.Visibility.Visible;
                }
                if (fld.Id == 3)
                {
                    this.rowCustomField.Height = new GridLength(30);
                    lblFld3.Content = fld.label;
                    lblFld3.Visibility = System.Windows.Visibility.Visible;
                    txtFld3.Visibility = System.Windows.Visibility.Visible;
                }
                if (fld.Id == 4)
                {
                    this.rowCustomField.Height = new GridLength(30);
                    lblFld4.Content = fld.label;
                    lblFld4.Visibility = System.Windows.Visibility.Visible;
                    txtFld4.Visibility = System.Windows.Visibility.Visible;
                }
                if (fld.Id == 5)
                {
                    this.rowCustomField.Height = new GridLength(30);
                    lblFld5.Content = fld.label;
                    lblFld5.Visibility = System.Windows.Visibility.Visible;
                    txtFld5.Visibility = System.Windows.Visibility.Visible;
                }
            }

            // Line-level custom fields are edited one row at a time through btnMoreRow_Click.
            if (Vm.CustomfieldPurchaseDetailsColl.Count > 0) {
                grdPurchase.Columns["btnMore"].Visible = true;
            }
        }
        void btnNew_Click(object sender, RoutedEventArgs e){
            // A header without a supplier sends focus back to the supplier box and adds no line.
            if (Vm.SelectedPurchaseHeader.Head_Id.GetValueOrDefault() == 0){
                cmbTrader.Focus();
                return;
            }
            // The invoice number is checked twice, once on the bound header value and once on the
            // box's own text. Either being blank stops the new line.
            if (Vm.SelectedPurchaseHeader.bill_no == null || Vm.SelectedPurchaseHeader.bill_no.Trim().Length == 0){
                txtInvNo.Focus();
                return;
            }
            if (txtInvNo.Text.Trim().Length == 0){
                txtInvNo.Focus();
                return;
            }
           

            // A new line is added only when there are no lines or the last line already has an
            // item, so pressing New again on an empty last line just returns to it. The radio
            // button decides whether the line is a purchase "P" or a return "R".
            if (Vm.PurchaseInvoice.Count == 0 || Vm.PurchaseInvoice[Vm.PurchaseInvoice.Count - 1].Item_Id != 0){
                string purchaseType = "P";
                if (rbtnPurchaseReturn.IsChecked.Value)
                {
                    purchaseType = "R";
                }
                Vm.AddNewPurchaseInvoice(purchaseType);
            } 
            // Opens the first entry cell of the last line, either the barcode or the item picker
            // depending on the barcode setting.
            if (Vm.DefaultSettings.barcode_enabled.GetValueOrDefault())
            {
                BeginEdit(Vm.PurchaseInvoice.Count - 1, "barcode");
            }
            else
            {
                BeginEdit(Vm.PurchaseInvoice.Count - 1, "Item_Id");
            }
            grdPurchase.Focus();
            // Adding or revisiting a line turns Save on. Validation_Error can turn it off again.
            Vm.isSaveBtnEnable = true;
        }
        /// <summary>
        /// Removes the focused line. Confirmation is asked only when the line's item is found in
        /// ItemsColl, so lines with no item or an unknown item go without a prompt.
        /// </summary>
        void btnDelete_Click(object sender, RoutedEventArgs e){
            if (Vm.SelectedIndex >= 0 && Vm.SelectedIndex < Vm.PurchaseInvoice.Count){
                var item = Utility.Instance.ItemsColl.Where(s => s.Id == Vm.PurchaseInvoice[Vm.SelectedIndex].Item_Id).FirstOrDefault(); ;
                if (item != null && MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + item.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
                Vm.PurchaseInvoice.RemoveAt(Vm.SelectedIndex);
                grdPurchase.UpdateLayout();
                // With the last line gone, both Delete and Save are disabled until btnNew adds
                // another line.
                if (Vm.PurchaseInvoice.Count == 0)
                {
                    Vm.isDeleteBtnEnable = false;
                    Vm.isSaveBtnEnable = false;
                }
                // Totals are recomputed from the remaining lines after every removal.
                TotalPurchaseDetailsControlUpdate();
            }
        }
        void btnSave_Click(object sender, RoutedEventArgs e){
            // Each rule counts its failing lines across the whole invoice. Each rule that fails
            // shows its own message before Save returns, so two lines with zero quantity give one
            // quantity message and a line with no item and zero rate gives two messages. A null
            // unit counts as zero.
            int itemCount = Vm.PurchaseInvoice.Where(s => s.Item_Id == 0).Count();
            int qtyZero = Vm.PurchaseInvoice.Where(s => s.qty == 0).Count();
            int rateZero = Vm.PurchaseInvoice.Where(s => s.rate == 0).Count();
            int unitZero = Vm.PurchaseInvoice.Where(s => s.uom.GetValueOrDefault(0) == 0).Count();
            if (itemCount > 0 || qtyZero > 0 || rateZero > 0 || unitZero > 0)
            {
                if(itemCount>0)
                    MessageBox.Show(LocalResources.MessageResources.Item_Name_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                if (qtyZero > 0)
                    MessageBox.Show(LocalResources.MessageResources.Quantity_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                if (rateZero > 0)
                    MessageBox.Show(LocalResources.MessageResources.Rate_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
               
                if (unitZero > 0)
                    MessageBox.Show(LocalResources.MessageResources.Select_Unit, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
             
            // A blank invoice number, an unselected supplier or an empty invoice ends Save without
            // any message.
            if (txtInvNo.Text.Trim().Length == 0 || cmbTrader.SelectedIndex == -1){
                return;
            }

            if (Vm.PurchaseInvoice.Count == 0){
                return;
            }
            
            // Saving needs the PurchaseContributor right, which is checked only after the line
            // checks have passed.
            if(!Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // Sets the busy state before the save, then refreshScreen clears the page for the next
            // invoice, and focus goes back to the supplier.
            UiServices.SetBusyState();
            Vm.Save(1);
            refreshScreen();
            cmbTrader.Focus();
        }
        void btnRefresh_Click(object sender, RoutedEventArgs e){
            refreshScreen();
        }
        /// <summary>
        /// Clears the screen for a new invoice. The user is asked first only when lines exist, and
        /// answering No leaves everything as it is.
        /// </summary>
        void refreshScreen()
        {
            if (Vm.PurchaseInvoice.Count > 0 && MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_refresh_the_screen, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            ConfigureAdditionalFields();
            Vm.Refresh();
            Vm.ClearScreen();
            // Resetting Head_Id to 0 is what makes btnNew insist on choosing a supplier again.
            Vm.SelectedPurchaseHeader.Head_Id = 0;
            cmbTrader.Text = "";
            TotalPurchaseDetailsControlClear();
            cmbTrader.Focus();
        }
        /// <summary>
        /// Sums the line amounts and VAT, rounds each to a whole number with Convert.ToInt64, and
        /// builds net = total + VAT + add-others - less-others. Convert.ToInt64 rounds halves to
        /// the even number, so 10.5 gives 10 and 11.5 gives 12. For example, amount 250.4 and VAT
        /// 12.6 give 250 and 13, and with add 5 and less 3 the net is 265. Any exception is caught
        /// and ignored, so the boxes keep whatever had been assigned by then.
        /// </summary>
        public void TotalPurchaseDetailsControlUpdate(){
            try
            {
                var amount = Vm.PurchaseInvoice.Sum(s => s.amount);
                var vat = Vm.PurchaseInvoice.Sum(s => s.vat_amt);

                txtTotalAmount.Value = (amount.HasValue ? Convert.ToInt64(amount.Value) : 0);
                txtVatAmt.Value = (vat.HasValue ? Convert.ToInt64(vat.Value) : 0);
                txtNetAmount.Value = txtTotalAmount.Value + txtVatAmt.Value + txtAddOthers.Value - txtLessOthers.Value;
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Zeroes the total and VAT boxes. The add and less boxes are left alone, so net becomes
        /// add minus less. It also turns Save off and hides the whole-invoice delete button and the
        /// batch columns.
        /// </summary>
        public void TotalPurchaseDetailsControlClear()
        {
            decimal? amount = default(decimal), vat = default(decimal);
            txtTotalAmount.Value = (amount.HasValue ? Convert.ToInt64(amount.Value) : 0);
            txtVatAmt.Value = (vat.HasValue ? Convert.ToInt64(vat.Value) : 0);
            txtNetAmount.Value = txtTotalAmount.Value + txtVatAmt.Value + txtAddOthers.Value - txtLessOthers.Value;
            btnSave.IsEnabled = false;
            btnDeletePurchase.Visibility = Visibility.Hidden;
            grdPurchase.Columns["batch_no"].Visible = false;
            grdPurchase.Columns["batch_dt"].Visible = false;
        }
        /// <summary>
        /// Keeps a line's amount and VAT in step with its cells: amount = qty × rate and VAT =
        /// amount × vat_per / 100. For example, qty 4 at rate 12.50 gives 50.00, and at vat_per 5
        /// the VAT is 2.50. These are nullable values, so a missing qty, rate or vat_per leaves the
        /// result null.
        /// </summary>
        private void grdPurchase_CellValueChanged(object sender, CellValueChangedEventArgs e) {
            int vatCalc = 100;
            var selectedPurchaseItm = e.Row as Purchase_invoice;
            if (selectedPurchaseItm == null) return;

            if (e.Column.FieldName == "Item_Id" && selectedPurchaseItm.Item_Id > 0 && e.OldValue != e.Value)
            {
                // The view model refreshes the line for the newly chosen item before the amount is
                // recomputed, so the figures use the item's values.
                Vm.RefreshPurchaseInvoiceItem(selectedPurchaseItm.Item_Id, true);             

                selectedPurchaseItm.amount = selectedPurchaseItm.qty * selectedPurchaseItm.rate;
                var temp = selectedPurchaseItm.amount * selectedPurchaseItm.vat_per;
                decimal devi = (decimal)vatCalc;

                selectedPurchaseItm.vat_amt = temp / devi;
                TotalPurchaseDetailsControlUpdate();
            }
            if (e.Column.FieldName == "rate" || e.Column.FieldName =="qty") {
                selectedPurchaseItm.amount = selectedPurchaseItm.qty * selectedPurchaseItm.rate;
                var temp = selectedPurchaseItm.amount * selectedPurchaseItm.vat_per;
                decimal devi = (decimal)vatCalc;

                selectedPurchaseItm.vat_amt = temp / devi;
                TotalPurchaseDetailsControlUpdate();
            }

            // Both fills happen only on a zero value, and rate is filled from the old lc before lc
            // is filled. So rate 0, lc 0 and mrp 20 give rate 0 and lc 20, and only a later mrp
            // edit would copy 20 into rate.
            if (e.Column.FieldName == "mrp")
            {
                if (selectedPurchaseItm.rate == 0)
                {
                    selectedPurchaseItm.rate = selectedPurchaseItm.lc;
                }

                if (selectedPurchaseItm.lc == 0)
                {
                    selectedPurchaseItm.lc = selectedPurchaseItm.mrp;
                }
            }
        }

        /// <summary>
        /// Drives keyboard entry along a line. Enter and Tab post the editor and then pick the next
        /// cell to edit. On the last two columns, or with no lines, focus moves to New instead.
        /// </summary>
        void grdPurchase_KeyDown(object sender, KeyEventArgs e){
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (grdPurchase.Columns.Count - 2 >= grdPurchase.CurrentColumn.VisibleIndex  && Vm.PurchaseInvoice.Count > 0)
                {
                    e.Handled = true;
                    int rowIndex = Vm.SelectedIndex;
                    var colIndex = GetColIndex(grdPurchase.CurrentColumn.FieldName);
                    // The edit is posted before reading the line, so p already holds the value
                    // just typed.
                    grdPurchase.View.PostEditor();
                    Purchase_invoice p = Vm.PurchaseInvoice[Vm.SelectedIndex];
                    // After a barcode is typed the item id is cleared, so refreshGridRow looks the
                    // item up by barcode rather than keeping a stale item.
                    if (grdPurchase.CurrentColumn.FieldName == "barcode") {
                        p.Item_Id = 0;
                        refreshGridRow(p);
                    }
                    if (grdPurchase.CurrentColumn.FieldName == "Item_Id" && p.Item_Id>0) {
                        refreshGridRow(p);
                    }
                    if (e.Key == Key.Return)
                    {
                        // The && binds tighter than ||, so this means the line is null, or it has
                        // neither an item nor a barcode. Enter on the first two columns then
                        // reopens the same cell instead of moving on.
                        if ((p == null || p.Item_Id == 0 && string.IsNullOrWhiteSpace(p.barcode)) && (colIndex==0 || colIndex == 1) )
                        {
                            BeginEdit(rowIndex, grdPurchase.CurrentColumn.FieldName);
                            return;
                        }
                    }


                    // The third visible column is checked as the batch cell. For a return, a batch
                    // not found in the purchase ledger asks to continue, and No sends the user
                    // back to the barcode or item cell.
                    if (grdPurchase.CurrentColumn.VisibleIndex == 2)
                    {
                        if (rbtnPurchaseReturn.IsChecked.Value)
                        {
                            if (p.batch_no != null && p.batch_no.Length > 0 && !Vm.ValidateBatchNumberItem())
                            {
                                if (MessageBox.Show(LocalResources.MessageResources.Batch_No_Not_found_in_Purchase_Ledger + "\n" + LocalResources.MessageResources.Do_you_want_to_Continue, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    if (Vm.DefaultSettings.barcode_enabled.GetValueOrDefault())
                                    {
                                        BeginEdit(rowIndex, "barcode");
                                        return;
                                    }
                                    else
                                    {
                                        BeginEdit(rowIndex, "Item_Id");
                                        return;
                                    }
                                }
                            }
                        }

                        //Warn user if batch already exists.
                        if (rbtnPurchase.IsChecked.Value)
                        {
                            // For a purchase, an existing batch number brings a Yes/No warning,
                            // but only when barcode entry is on. No also sends the user back to
                            // the item entry cell.
                            if (p.batch_no != null && p.batch_no.Length > 0)
                            {
                                if (Vm.DefaultSettings.barcode_enabled.Value)
                                {
                                    string ItemName = p.batch_no;

                                    if (Vm.ValidateBatchNumberExists())
                                    {
                                        if (MessageBox.Show(ItemName + " - " + LocalResources.MessageResources.Batch_No_found_in_Purchase_Ledger, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                        {
                                            if (Vm.DefaultSettings.barcode_enabled.GetValueOrDefault())
                                            {
                                                BeginEdit(rowIndex, "barcode");
                                                return;
                                            }
                                            else
                                            {
                                                BeginEdit(rowIndex, "Item_Id");
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
	                }

                    //Check Batch DT Column Enble or Disable
                    if (grdPurchase.CurrentColumn.FieldName == "batch_dt" && !grdPurchase.Columns["expire_dt"].Visible) {
                        // When expiry dates are hidden, the cursor jumps from batch date straight
                        // to mrp.
                        grdPurchase.CurrentColumn = grdPurchase.Columns["mrp"];
                    }

                    // Leaving mrp fills a zero rate from lc and a zero lc from mrp. The cursor
                    // then jumps to qty once both rate and lc have values.
                    if (grdPurchase.CurrentColumn.FieldName == "mrp"){
                        if (p.rate == 0 && p.rate != null){
                            p.rate = p.lc;
                        }

                        if (p.lc == 0 && p.lc != null)
                        {
                            p.lc = p.mrp;
                        }
                        if (p.rate != null && p.lc != null) {
                            grdPurchase.CurrentColumn = grdPurchase.Columns["qty"];
                            BeginEdit(rowIndex, grdPurchase.CurrentColumn.FieldName);
                            return;
                        }
                    }
                    
                    // colIndex was taken before any column change. Leaving qty with a positive
                    // quantity and amount ends the line by focusing New, ready for the next line.
                    if (grdPurchase.Columns[colIndex].FieldName == "qty" && p != null){
                        if (p.qty > 0){
                            if (p.amount > 0){
                                btnNew.Focus();
                                return;
                            }
                        }
                    }
               
                    
                    // If nothing above moved the cursor, it steps to the next column in the
                    // Columns collection, by collection order and not by visible order.
                    if (GetColIndex(grdPurchase.CurrentColumn.FieldName) == colIndex){
                        grdPurchase.CurrentColumn = grdPurchase.Columns[colIndex+1];
                    }
                    BeginEdit(rowIndex, grdPurchase.CurrentColumn.FieldName);
                    
                }
                else{
                    e.Handled = true;
                    btnNew.Focus();
                }
            }
            // Alt key combinations reach the grid as Key.System and are swallowed here.
            if (e.Key == Key.System)
            {
                e.Handled = true;
            }
            // Unlike the page-level Ctrl+Q, this one does not check that a line is selected.
            if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                BeginEdit(Vm.SelectedIndex, grdPurchase.Columns["qty"].FieldName);
            }
            //bring billl item search
            if (e.Key == Key.F2)
            {
                e.Handled = true;
                var s = new ItemsSearch();
                s.Refresh();
                s.ShowDialog();
                if (s.SelectedItem > 0 && Vm.SelectedIndex >= 0) { 
                    Vm.PurchaseInvoice[Vm.SelectedIndex].Item_Id = s.SelectedItem;
                    BeginEdit(Vm.SelectedIndex, grdPurchase.Columns["Item_Id"].FieldName);
                    s = null;
                }
            }

        }

        /// <summary>
        /// Resolves a line's item, by barcode if one was typed and otherwise by Item_Id. It sets
        /// the item and unit, asks the view model to refresh the line, and then places the cursor
        /// by the item's group. Batch-tracked groups (stock_type 2) go to batch_no, other items
        /// with a known mrp go to qty, and an unknown item goes back to Item_Id and has its barcode
        /// and id cleared. The editor is reopened only for items whose purchase_unit is above zero.
        /// </summary>
        void refreshGridRow(Purchase_invoice selectedPurchaseItm) { 
            var selectedItem = (Items)null;
            if (selectedPurchaseItm.barcode != null && selectedPurchaseItm.barcode.Length > 0) { 
                // Items with a blank barcode are skipped, so a blank barcode can never match an
                // item.
                selectedItem = Utility.Instance.ItemsColl.Where(s=> !string.IsNullOrWhiteSpace(s.barcode) && s.barcode == selectedPurchaseItm.barcode).FirstOrDefault();
            }else{
                selectedItem = Utility.Instance.ItemsColl.Where(s => s.Id == selectedPurchaseItm.Item_Id).FirstOrDefault();
            }

            if (selectedItem != null) {
                selectedPurchaseItm.Item_Id = selectedItem.Id;
                selectedPurchaseItm.uom = selectedItem.unit;
                // On a return, a positive quantity typed before the refresh is put back after
                // RefreshPurchaseInvoiceItem, so the user's quantity is not lost.
                var orgQty = selectedPurchaseItm.qty;
                if (selectedPurchaseItm.Item_Id > 0) {
                    Vm.RefreshPurchaseInvoiceItem(selectedPurchaseItm.Item_Id, false);
                    if (rbtnPurchaseReturn.IsChecked.GetValueOrDefault(false) && orgQty.GetValueOrDefault(0) > 0) {
                        selectedPurchaseItm.qty = orgQty;
                    }
                }

                var itemGrp = Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id.GetValueOrDefault(0L)).FirstOrDefault();
                if (itemGrp != null && itemGrp.stock_type == 2) {
                grdPurchase.CurrentColumn = grdPurchase.Columns["batch_no"];
                if (itemGrp.show_expiredt.GetValueOrDefault())
                {
                    grdPurchase.Columns["expire_dt"].Visible = true;
                }
                grdPurchase.Columns["batch_no"].Visible = true;
                grdPurchase.Columns["batch_dt"].Visible = true;
                // For a return, the batch picker fills batch, date, unit, quantity, mrp and rate
                // from the chosen stock row, and the cursor then goes to lc.
                if(rbtnPurchaseReturn.IsChecked.GetValueOrDefault(false)){
                    var selectdBatchRow = ShowBatchStock(selectedItem);
                    if (selectdBatchRow != null) { 
                        selectedPurchaseItm.batch_no=selectdBatchRow.batch_no;
                        selectedPurchaseItm.batch_dt = selectdBatchRow.batch_dt;
                        selectedPurchaseItm.uom = selectdBatchRow.uom;
                        selectedPurchaseItm.qty = selectdBatchRow.qty;
                        selectedPurchaseItm.mrp = selectdBatchRow.mrp;
                        selectedPurchaseItm.rate = selectdBatchRow.rate;
                        grdPurchase.CurrentColumn = grdPurchase.Columns["lc"];
                    }
                }
                }else{
                    if (selectedPurchaseItm.mrp != null && selectedPurchaseItm.mrp > 0) {
                        grdPurchase.CurrentColumn = grdPurchase.Columns["qty"];
                    }
                }
            }else{
                grdPurchase.CurrentColumn = grdPurchase.Columns["Item_Id"];
            }

            TotalPurchaseDetailsControlUpdate();
            if (selectedItem != null && selectedItem.purchase_unit >0) {
                BeginEdit(Vm.SelectedIndex, grdPurchase.CurrentColumn.FieldName);
            }

            if (selectedItem == null){
                selectedPurchaseItm.barcode = "";
                selectedPurchaseItm.Item_Id = 0;
            }

            selectedItem = null;
        }

        /// <summary>
        /// Returns the stock row the user picks for the item, or null when the query finds no
        /// batches. The extra clause passed to the query excludes rows flagged nil_stock. The
        /// dialog then lists only batches with positive stock, so it can still open with an empty
        /// list.
        /// </summary>
        private InventoryPlus.DataSet.Sales_Ledger  ShowBatchStock(Items selectedItem) {
            var lstBatch = GalneVexFunc.getStockByBatch(selectedItem, null, " and ifnull(nil_stock,0)=0 ", "", "");
            if (lstBatch == null || lstBatch.Count == 0)
            {
                return null;
            }
            var batchDialog = new BatchStock()
            {
                DataContext = Vm
            };
            batchDialog.stockLedgerColl = lstBatch.Where(s => s.stock_qty.GetValueOrDefault(0) > 0).ToList();
            batchDialog.Title = LocalResources.TitleResources.Select_Batch_from + " " + selectedItem.name;
                batchDialog.ShowDialog();
                return batchDialog.SelectedRow;
        }

        /// <summary>
        /// Any editor wired to this handler recomputes all the totals from the lines and the add
        /// and less boxes.
        /// </summary>
        private void txtValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            TotalPurchaseDetailsControlUpdate();
        }

        /// <summary>
        /// The background shows the mode, clear for purchase and light pink for return. Switching
        /// mode runs refreshScreen, which may ask before it clears the lines.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e) {
            // Purchase is checked in the XAML, which raises this while the page is being built.
            if (!IsLoaded) return;
            RadioButton rb = sender as RadioButton;
            if (rb.CommandParameter != null && rb.CommandParameter.ToString() == "Purchase") {
                if (rb.IsChecked.Value) {
                    grdDetails.Background = System.Windows.Media.Brushes.Transparent;
                    refreshScreen();
                }
            }
            if (rb.CommandParameter != null && rb.CommandParameter.ToString() == "Purchase_Return")
            {
                if (rb.IsChecked.Value)
                {
                    grdDetails.Background = System.Windows.Media.Brushes.LightPink;
                    refreshScreen();
                }
            }
        }

        /// <summary>
        /// Keeps a running count of binding validation errors in Vm.Errors, adding on Added and
        /// subtracting on Removed. Any error disables Save. Reaching zero does not enable it again
        /// here; btnNew, txtInvNo_LostFocus and LoadPurchase do that.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                Vm.Errors++;
            }
            if (e.Action == ValidationErrorEventAction.Removed)
            {
                Vm.Errors--;
            }

            if (Vm.Errors > 0)
            {
                Vm.isSaveBtnEnable = false;
            }
        }

        /// <summary>
        /// Deletes the loaded invoice. It needs the same contributor right and a confirmation, then
        /// calls the same Save entry point with 2 instead of the 1 used by btnSave.
        /// </summary>
        private void btnDeletePurchase_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.PurchaseInvoice == null || Vm.PurchaseInvoice.Count() == 0)
            {
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + txtInvNo.Text, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.Save(2);
            refreshScreen();
        }

        /// <summary>
        /// Leaving the invoice number loads the matching invoice once a supplier is chosen, and
        /// otherwise clears the totals. Save is enabled in both cases.
        /// </summary>
        private void txtInvNo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtInvNo.Text.Length > 0 && cmbTrader.SelectedItem != null) { 
                LoadPurchase();
            } else{
                TotalPurchaseDetailsControlClear();
            }
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Loads the invoice for the current supplier and number as a purchase or a return,
        /// depending on the radio button. It needs the PurchaseView right. Loaded lines show the
        /// delete button, show the batch columns when any line has a batch, and fill the totals. An
        /// empty result clears the totals instead.
        /// </summary>
        public void LoadPurchase() {
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseView))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            Vm.PurchaseType = "P";
            if (rbtnPurchaseReturn.IsChecked.Value)
            {
                Vm.PurchaseType = "R";
            }
            UiServices.SetBusyState();
            Vm.loadPurchase();
            if (Vm.PurchaseInvoice.Count > 0)
            {
                btnDeletePurchase.Visibility = Visibility.Visible;
                if (Vm.PurchaseInvoice.Where(s=> !string.IsNullOrWhiteSpace(s.batch_no)).Count()>0) { 
                grdPurchase.Columns["batch_no"].Visible = true;
                grdPurchase.Columns["batch_dt"].Visible = true;
                }
                TotalPurchaseDetailsControlUpdate();
                btnSave.IsEnabled = true;
            }
            else{
                TotalPurchaseDetailsControlClear();
            }
            txtRefNo.Focus();
        }

        /// <summary>
        /// A new menu is built on each click, so the checkmarks always show the columns' current
        /// visibility.
        /// </summary>
        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            // Hide/show columns: a menu of the grid's columns, ticked while shown.
            var menu = new ContextMenu { PlacementTarget = btnOptions };
            foreach (GridColumn column in grdPurchase.Columns)
            {
                // Each menu item captures its own column, so clicking it toggles only that column.
                var col = column;
                var item = new MenuItem { Header = col.Header ?? col.FieldName, IsCheckable = true, IsChecked = col.Visible };
                item.Click += (o, a) => col.Visible = item.IsChecked;
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// IndexOf gives -1 when the new row is null or not a Purchase_invoice, and the line
        /// commands check for that.
        /// </summary>
        private void grdPurchase_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // The view model's SelectedIndex is the focused line, which the line commands use.
            Vm.SelectedIndex = Vm.PurchaseInvoice.IndexOf(e.NewRow as Purchase_invoice);
        }

        /// <summary>
        /// The item picker matches text anywhere in the item name, so typing part of a name finds
        /// the item.
        /// </summary>
        private void grdPurchase_BeganEdit(object sender, DataGridBeganEditEventArgs e)
        {
            if (e.Column.Name=="Item_Id")
            {
                ((C1.WPF.C1ComboBox)e.EditingElement).Condition = C1.WPF.Condition.Contains;
            }
        }

        /// <summary>
        /// Edits the line-level custom fields of the clicked row in a dialog. Values fld1 to fld5
        /// go into fields that have a label, by their Id. After the dialog closes, the values are
        /// copied back by Id.
        /// </summary>
        private void btnMoreRow_Click(object sender, RoutedEventArgs e)
        {
            var rowData = (Purchase_invoice)((Button)sender).CommandParameter;
            if (rowData != null) { 
                AdditionalFieldsDlg addDlg = new AdditionalFieldsDlg();
                // ToList makes a new list, but it holds the same field objects as
                // Vm.CustomfieldPurchaseDetailsColl, so fldval is set on those shared objects.
                addDlg.grdCustomFields.ItemsSource = Vm.CustomfieldPurchaseDetailsColl.ToList();

                var fldSource = (addDlg.grdCustomFields.ItemsSource as List<Custom_field_master>).Where(s => !string.IsNullOrWhiteSpace(s.label));
                foreach (var fld in fldSource)
                {
                    if (fld.Id == 1)
                    {
                        fld.fldval = rowData.fld1;
                    }
                    if (fld.Id == 2)
                    {
                        fld.fldval = rowData.fld2;
                    }
                    if (fld.Id == 3)
                    {
                        fld.fldval = rowData.fld3;
                    }
                    if (fld.Id == 4)
                    {
                        fld.fldval = rowData.fld4;
                    }
                    if (fld.Id == 5)
                    {
                        fld.fldval = rowData.fld5;
                    }
                }
                addDlg.ShowDialog();
                
                List<Custom_field_master> lstFld = addDlg.grdCustomFields.ItemsSource as List<Custom_field_master>;                
                
                foreach (var fld in lstFld)
                {
                    if (fld.Id == 1)
                    {
                        rowData.fld1 = fld.fldval;
                    }
                    if (fld.Id == 2)
                    {
                        rowData.fld2 = fld.fldval;
                    }
                    if (fld.Id == 3)
                    {
                        rowData.fld3 = fld.fldval;
                    }
                    if (fld.Id == 4)
                    {
                        rowData.fld4 = fld.fldval;
                    }
                    if (fld.Id == 5)
                    {
                        rowData.fld5 = fld.fldval;
                    }
                }
            }
        }

        /// <summary>
        /// The column and the focused row are set before ShowEditor, so the editor opens on that
        /// exact cell. The row index is used directly as the grid's row handle.
        /// </summary>
        private void BeginEdit(int row, string col)
        {
            grdPurchase.CurrentColumn = grdPurchase.Columns[col];
            grdPurchase.View.FocusedRowHandle = row;
            grdPurchase.View.ShowEditor(true);
        }

        /// <summary>
        /// Finds a column by field name, ignoring case and surrounding spaces, and returns its
        /// position in the Columns collection, not its visible position.
        /// </summary>
        private int GetColIndex(string FieldName)
        {
            var orgCol = grdPurchase.Columns.Where(c => c.FieldName.Trim().ToUpper() == FieldName.Trim().ToUpper()).FirstOrDefault();
            return grdPurchase.Columns.IndexOf(orgCol);
        }

    }
}
