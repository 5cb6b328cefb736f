/*
 * Drives a point-of-sale entry screen: text typed or scanned into the search box is resolved to an
 * item master record, checked against stock, and appended as a Sales_Ledger line to
 * Vm.SalesInvoice, which the C1 grid grdSales displays and edits. After every line change, grid
 * edit or deletion, the per-line and total amounts are recomputed through the view model, and
 * saving or deleting hands the whole invoice to Vm.Save. Vm only exists after Sales_Loaded has set
 * DataContext, so every other handler relies on that load having run first. Two access-right flags
 * read at load time decide which columns, buttons and save paths an add-new-only user may use.
 * Function keys, toolbar buttons and modal dialogs that share the same view model all feed the
 * same invoice, and nearly every path ends by returning focus to the item search box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using AutoComplete.core;
using Business.Entities.Entities;
using C1.WPF;
using C1.WPF.DataGrid;
using C1.WPF.DataGrid.Summaries;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using InventoryPlus.Views.Sales;

namespace InventoryPlus.Views;

/// <summary>
/// Interaction logic for SalesEntry.xaml
/// </summary>
public partial class SalesEntry : Page
{
    /// <summary>
    /// When true, this page is hosted in the SalesDlg window opened by OpenNewSalesWindow, and a
    /// successful save closes that host window instead of leaving the page open for the next bill.
    /// </summary>
    public bool IsPopupWindow = false;

    /// <summary>
    /// Attached to txtItemSearch in ConfigAutoSearchItem to offer item name suggestions while the
    /// user types.
    /// </summary>
    AutoCompleteManager _acmItemsSuggestion;
    private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Only the control tree is built here; all view model and grid setup waits for the Loaded
    /// event, because grid columns and DataContext are set up there.
    /// </summary>
    public SalesEntry()
    {
        InitializeComponent();
        this.Loaded += new RoutedEventHandler(Sales_Loaded);
    }

    /// <summary>
    /// Returns the page's DataContext as a SalesViewModel; it is only meaningful after Sales_Loaded
    /// has assigned a new view model, and the cast throws if DataContext holds any other type.
    /// </summary>
    public SalesViewModel Vm
    {
        get { return ((SalesViewModel)(this.DataContext)); }
    }

    /// <summary>
    /// Builds the view model and configures the grid in a fixed order: the sales type must be set
    /// before LoadRefreshInfo and onLoad run, and the access flags must be set before
    /// setGridColumnStatus, which reads them to lock the item name column.
    /// </summary>
    private void Sales_Loaded(object sender, RoutedEventArgs e)
    {
        // Applies the current culture to the page so that dates and numbers shown through bindings
        // follow the user's regional format rather than the WPF default language.
        this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

        // The item_name column footer shows a count of lines and the qty column footer the sum of
        // quantities, each prefixed with a localized label, e.g. three lines of 2, 1 and 5 units
        // show a count of 3 and a quantity total of 8.
        var q_col = grdSales.Columns["item_name"];
        DataGridAggregate.SetAggregateFunctions(q_col, new DataGridAggregatesCollection
        {
            new DataGridAggregateCount {ResultFormat = LocalResources.LabelResources.Total_Items + " {0}"}
        });

        var chrg_col = grdSales.Columns["qty"];
        DataGridAggregate.SetAggregateFunctions(chrg_col, new DataGridAggregatesCollection
        {
            new DataGridAggregateSum {ResultFormat = LocalResources.LabelResources.Total_Qty + " {0}"}
        });

        lblLoginUser.Text = LocalResources.LabelResources.User + " : " + Thread.CurrentPrincipal.Identity.Name;
        // The status bar shows the long date in the current culture followed by a 12-hour clock
        // time taken at load, so it records when the screen opened and does not update afterwards.
        lblStatusBarDate.Text = "Login Date : " + DateTime.Now.ToString("D", Thread.CurrentThread.CurrentCulture) + " " + DateTime.Now.ToString("hh:mm:ss tt");

        var vm = new SalesViewModel();
        this.DataContext = vm;

        // The sales type decides which validation path addItemToSalesRegister takes and is stamped
        // onto every new ledger line by addItem.
        Vm.SalesType = "S"; //"S" = Sales
        Vm.LoadRefreshInfo(true, true);
        vm.onLoad();

        vm.BuildReportLayout();

        this.KeyDown += new KeyEventHandler(SalesEntry_KeyDown);

        ConfigAutoSearchItem();

        txtItemSearch.KeyDown += new KeyEventHandler(txtItemSearch_KeyDown);
        txtItemSearch.Focus();

        // A user with only the add-new right and without the contributor right may add lines but
        // cannot change rate or discount, cannot delete an invoice, and later cannot update an
        // existing transaction in SaveSalesTransaction.
        Vm.accessRightContributor = Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor);
        Vm.accessRightAddNew = Utility.Instance.GrantAccess(Utility.AccessRights.SalesAddNewUser);

        if (Vm.accessRightAddNew && !Vm.accessRightContributor)
        {
            grdSales.Columns["rate"].IsReadOnly = true;
            grdSales.Columns["discount"].IsReadOnly = true;
            btnDeleteInvoice.Visibility = Visibility.Collapsed;
        }

        UpdateStatusDescription();

        setGridColumnStatus();

        AltCurrencyValidate();

        // Hooked here in code so that colours set per row in grdSales_LoadedCellPresenter are
        // cleared when a cell presenter is unloaded.
        grdSales.UnloadedCellPresenter += new EventHandler<DataGridCellEventArgs>(GrdSales_UnloadedCellPresenter);
    }

    /// <summary>
    /// Reveals the alternate currency amount, payment and change controls only when the company
    /// setting is on; it never hides them, so their hidden state must come from the markup.
    /// </summary>
    private void AltCurrencyValidate()
    {
        if (Utility.Instance.CompanySettings.EnableAltCurrency)
        {
            lblAltNetAmountLabel.Visibility =
            lblAltNetAmount.Visibility =
            lblAltAmountReceived.Visibility =
            txtAltCashPaid.Visibility =
            lblAltCashReturnedLabel.Visibility =
            lblAltCashReturned.Visibility = Visibility.Visible;

            txtAltCashPaid.IsEnabled = true;
        }
    }

    /// <summary>
    /// Resets the row background to the default so a presenter that is shown again for another row
    /// does not keep the warning colour chosen for the previous row.
    /// </summary>
    private void GrdSales_UnloadedCellPresenter(object sender, DataGridCellEventArgs e)
    {
        e.Cell.Row.Presenter.Background = null;
    }

    /// <summary>
    /// Restores the keyboard shortcut hint; SaveSalesTransaction overwrites the same label with the
    /// last bill number and DisplaySalesTransaction clears it while editing.
    /// </summary>
    private void UpdateStatusDescription()
    {
        lblStatusDescription.Text = "Ctrl+Q => edit material's quantity, Ctrl+R => edit amount, Ctrl+D => Item Details";
    }

    /// <summary>
    /// Suggestions are fetched asynchronously so typing in the search box is not blocked while the
    /// provider looks up matching items.
    /// </summary>
    private void ConfigAutoSearchItem()
    {
        _acmItemsSuggestion = new AutoCompleteManager(txtItemSearch);
        _acmItemsSuggestion.DataProvider = new ItemSuggestionProvider();
        _acmItemsSuggestion.Asynchronous = true;
    }
    /// <summary>
    /// Page-wide shortcut dispatcher; each matched key sets Handled so the key is not also
    /// processed by the focused control, and several actions have both a function key and a Ctrl
    /// combination.
    /// </summary>
    private void SalesEntry_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F2 || (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
        {
            e.Handled = true;
            DisplaySearchItem();
        }

        if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            EditItemQty();
        }

        if (e.Key == Key.R && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            EditItemAmount();
        }

        if (e.Key == Key.D && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            e.Handled = true;
            ShowItemDetails();
        }

        if (e.Key == Key.F3)
        {
            e.Handled = true;
            DisplaySearchCustomer();
        }

        if (e.Key == Key.F4 || (e.Key == Key.T && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
        {
            e.Handled = true;
            DisplaySalesTransaction();
        }

        if (e.Key == Key.F5)
        {
            e.Handled = true;
            RefreshScreen();
        }

        if (e.Key == Key.F6)
        {
            e.Handled = true;
            DisplaySalesDetails();
        }

        if (e.Key == Key.F7 || (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
        {
            e.Handled = true;
            SaveSalesTransaction();
        }

        if (e.Key == Key.F8 || (e.Key == Key.Space && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
        {
            e.Handled = true;
            displaySummaryInfo("other");
        }

        if (e.Key == Key.F12)
        {
            e.Handled = true;
            DisplayCalc();
        }

        // IsExtendedKey is not public on KeyEventArgs, so it is read by reflection; for Return it
        // is true on the numeric keypad Enter, which lets the keypad Enter ask to save while the
        // main Enter key keeps adding items.
        bool isExtended = (bool)typeof(KeyEventArgs).InvokeMember("IsExtendedKey",
                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                            null, e, null);

        if (e.Key == Key.Return & isExtended)
        {
            e.Handled = true;
            // An empty invoice gives no save prompt at all; otherwise the user must confirm before
            // SaveSalesTransaction runs its own checks.
            if (Vm.SalesInvoice.Count == 0)
                return;

            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save,
                LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            SaveSalesTransaction();
        }

        // Any unhandled key pressed while focus is outside a C1 text editor sends focus back to
        // the item search box, so typing or scanning always lands there; keys typed inside a grid
        // or numeric editor stay with that editor.
        if ((Keyboard.FocusedElement as FrameworkElement).GetType().ToString() != "C1.WPF.C1TextBoxBase" && !e.Handled)
        {
            txtItemSearch.Focus();
        }
    }

    /// <summary>
    /// Enter or Tab with text in the box tries to add the item; on success the new last row is
    /// selected and the box is cleared for the next scan, on failure the text is kept and selected
    /// so it can be retyped over.
    /// </summary>
    private void txtItemSearch_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return || e.Key == Key.Tab)
        {
            if (txtItemSearch.Text.Length > 0)
            {
                if (addItemToSalesRegister(txtItemSearch.Text.Trim()))
                {
                    if (Vm.SalesInvoice.Count > 0)
                    {
                        grdSales.SelectedItem = Vm.SalesInvoice[Vm.SalesInvoice.Count - 1];
                    }
                    e.Handled = true;
                    txtItemSearch.Text = "";
                    txtItemSearch.Focus();
                }
                else
                {
                    e.Handled = true;
                    txtItemSearch.SelectAll();
                    txtItemSearch.Focus();
                }
            }
        }
    }

    /// <summary>
    /// Resolves the given text to an item in three tries, first by name or alias, then by barcode,
    /// then by batch number, and passes the found item to the stock check for sales or the return
    /// check for any other sales type; it returns whether a line was added.
    /// </summary>
    private bool addItemToSalesRegister(string ItemName)
    {
        UiServices.SetBusyState();

        Items selectedItm = null;

        // Name and alias are compared after trimming and upper-casing both sides, so " panadol "
        // matches an item named "Panadol"; blank names and aliases are skipped, and if several
        // items match, the first in ItemsColl wins.
        selectedItm = Utility.Instance.ItemsColl.Where(s => (!string.IsNullOrWhiteSpace(s.name) && s.name.Trim().ToUpper() == ItemName.Trim().ToUpper()) || (!string.IsNullOrWhiteSpace(s.alias) && s.alias.Trim().ToUpper() == ItemName.Trim().ToUpper())).FirstOrDefault();

        if (selectedItm != null)
        {
            // The cached list entry is only used to find the Id; the full item record is fetched
            // again through getItem before validation.
            selectedItm = Utility.Instance.getItem(selectedItm.Id);
            if (Vm.SalesType == "S")
                return ItemStockValidate(selectedItm);
            else
                return ItemSalesReturnValidate(selectedItm);
        }

        //if the item is not found try to find the item by barcode
        selectedItm = Utility.Instance.ItemsColl.Where(s => s.barcode == txtItemSearch.Text.Trim()).FirstOrDefault();

        // The barcode lookup compares against the trimmed search box text, and when that also
        // finds nothing the text is tried as a batch number, whose result is an item Id matched
        // back against ItemsColl.
        if (selectedItm == null)
        {
            //So still if the item is not found in the list then check for the batch number
            var itm = GalneVexFunc.getItemByBatchNo(ItemName);

            if (itm != null)
                selectedItm = Utility.Instance.ItemsColl.Where(s => s.Id == itm).FirstOrDefault();

            // Either no batch matched or the Id it returned is not in ItemsColl; in both cases the
            // user is told the material or barcode does not exist and nothing is added.
            if (itm == null || selectedItm == null)
            {
                System.Windows.MessageBox.Show(LocalResources.MessageResources.Material_Barcode_does_not_exist, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            else
            {
                selectedItm = Utility.Instance.getItem(selectedItm.Id);
                if (Vm.SalesType == "S")
                    return ItemStockValidate(selectedItm);
                else
                    return ItemSalesReturnValidate(selectedItm);
            }
        }

        if (Vm.SalesType == "S")
            return ItemStockValidate(selectedItm);
        else
            return ItemSalesReturnValidate(selectedItm);
    }

    /// <summary>
    /// Adds one sales line after checking stock according to the item group's stock type: batch
    /// items pick a batch, quantity items compare counted stock, and service items are added
    /// without stock limits; it returns false only when the user cancels or stock rules forbid the
    /// sale, and for a stock type outside 1 to 3 it returns true without adding a line.
    /// </summary>
    private bool ItemStockValidate(Items selectedItm)
    {
        // int.MaxValue serves as an unlimited stock figure: grdSales_BeginningEdit uses stock_qty
        // as the maximum for the qty editor, so lines given this value have no practical quantity
        // cap.
        var stk_qty = int.MaxValue;

        int qty = 1;
        // The stock type lives on the item's group, looked up by group_Id with 0 used when the
        // item has no group, and is copied onto the item so later code can read it from the item
        // itself.
        var itm = Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItm.group_Id.GetValueOrDefault(0)).FirstOrDefault();

        selectedItm.stock_type = itm.stock_type;

        if (itm.stock_type == 2) //batch
        {
            // Fetches batch stock rows for the item, passing the current invoice lines and a
            // filter that leaves out rows flagged as nil stock.
            var Lst = GalneVexFunc.getStockByBatch(selectedItm, Vm.SalesInvoice.ToList(), " and ifnull(nil_stock,0)=0 ", "", "");
            Sales_Ledger selectedBatch = new Sales_Ledger();

            // Add-new-only users are never allowed to sell beyond stock, whatever the item master
            // says; the flag is overwritten on this freshly fetched item record.
            if (Vm.accessRightAddNew && !Vm.accessRightContributor)
            {
                selectedItm.allow_Nill_Stock = false;
            }

            // With no batch rows the only way forward is a nil-stock line: the user must confirm a
            // warning whose default answer is No, and the line gets unlimited stock and the item's
            // selling rate.
            if (Lst == null || Lst.Count == 0) //If only nill stock then create nill stock line
            {
                if (selectedItm.allow_Nill_Stock)
                {
                    if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_NILL + Environment.NewLine + LocalResources.MessageResources.Do_you_want_to_Continue, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        txtItemSearch.Focus();
                        return false;
                    }
                    else
                    {
                        selectedBatch.nil_batch_item = true;
                        selectedBatch.stock_qty = stk_qty;
                        selectedBatch.rate = selectedItm.selling_rate.GetValueOrDefault(0);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_NILL, selectedItm.name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtItemSearch.Focus();
                    return false;
                }
            }
            else //Display batch selection dialog
            {
                BatchStock frmBatch = new BatchStock();
                frmBatch.DataContext = Vm;

                //Check the Stock is available, Without this condition, nill stock line will also be displayed in the batch window

                frmBatch.stockLedgerColl = Lst.Where(s => s.stock_qty.GetValueOrDefault(0) > 0).ToList();

                if (itm.show_expiredt.GetValueOrDefault(false))
                {
                    frmBatch.DisplayExpireDate = true;
                    frmBatch.stockLedgerColl = Lst.Where(s => s.stock_qty > 0).OrderBy(s => s.expire_dt).ToList();
                }

                frmBatch.Title = LocalResources.TitleResources.Select_Batch_from + " " + selectedItm.name;

                bool? dlgStatus = false;

                // A single remaining batch is taken without opening the dialog and counts as a
                // confirmed choice.
                if (frmBatch.stockLedgerColl.Count == 1)
                {
                    selectedBatch = frmBatch.stockLedgerColl.FirstOrDefault();
                    dlgStatus = true;
                }
                else
                {
                    dlgStatus = frmBatch.ShowDialog();
                    selectedBatch = frmBatch.SelectedRow;
                }

                frmBatch = null;

                // Closing or cancelling the batch dialog still adds a line when nil stock is
                // allowed, as an unnamed batch with unlimited stock, the item's unit for both sale
                // and purchase unit, and the selling rate as MRP and rate; otherwise nothing is
                // added.
                if (!(dlgStatus.HasValue && dlgStatus.Value))
                {
                    if (selectedItm.allow_Nill_Stock)
                    {
                        selectedBatch = new Sales_Ledger();

                        selectedBatch.stock_qty = stk_qty;
                        selectedBatch.nil_batch_item = true;
                        selectedBatch.batch_no = "";
                        selectedBatch.uom = selectedItm.unit;
                        selectedBatch.purchase_uom = selectedItm.unit;
                        selectedBatch.mrp = selectedItm.selling_rate;
                        selectedBatch.rate = selectedItm.selling_rate.GetValueOrDefault(0);
                    }
                    else
                    {
                        txtItemSearch.Focus();
                        return false;
                    }
                }
            }

            // Earlier unsaved lines of the same item and batch, with batch numbers compared
            // case-insensitively, get their stock figure set to their current quantity, so once
            // another line for that batch exists the older lines cannot be raised above what they
            // already hold.
            foreach (Sales_Ledger ldg in Vm.SalesInvoice.Where(s => s.IsNewEntry == true && s.Item_Id == selectedItm.Id && string.Equals(s.batch_no, selectedBatch.batch_no, StringComparison.CurrentCultureIgnoreCase)))
            {
                ldg.stock_qty = ldg.qty;
            }

            // addItem fills the general fields and adds the line to the invoice; the batch fields
            // below then overwrite its stock, unit and rate with the chosen batch's values.
            var item = addItem(selectedItm);

            item.stock_qty = selectedBatch.stock_qty;
            item.batch_no = selectedBatch.batch_no;
            item.batch_dt = selectedBatch.batch_dt;
            item.uom = selectedBatch.uom;
            item.purchase_uom = selectedBatch.purchase_uom;
            item.mrp = selectedBatch.mrp;
            item.rate = selectedBatch.selling_rate.GetValueOrDefault(0);

            item.expire_dt = selectedBatch.expire_dt;
            item.purchase_qty = selectedBatch.purchase_qty;
            item.stock_type = itm.stock_type;
            // min_qty is the total stock over the batch rows for this item in the item's own unit,
            // e.g. batches holding 4 and 5 in the base unit give 9; it drives both the reorder
            // warning here and the row colour in grdSales_LoadedCellPresenter.
            item.min_qty = Lst.Where(s => (s.Id == item.Item_Id && s.uom == item.item.unit.GetValueOrDefault(0))).Sum(s => s.stock_qty);
            item.purchase_mrp = item.mrp;
            item.purchase_rate = item.rate;
            item.nil_batch_item = selectedBatch.nil_batch_item;

            Vm.CalculateItemAmount(item);
            Vm.CalcualteTotalAmount();

            // Batch columns are shown as soon as any batch line is added; setGridColumnStatus
            // hides them again after save, delete or refresh.
            grdSales.Columns["batch_no"].Visibility = Visibility.Visible;
            grdSales.Columns["batch_dt"].Visibility = Visibility.Visible;

            if (itm.show_expiredt.GetValueOrDefault(false))
                grdSales.Columns["expire_dt"].Visibility = Visibility.Visible;

            // Only a reorder level above zero is checked; with a level of 10 and a min_qty of 9
            // the warning appears, provided the show_stock_warning default setting is on.
            if (selectedItm.reorder_level.GetValueOrDefault(0) > 0)
            {
                if (selectedItm.reorder_level >= item.min_qty)
                {
                    if (Utility.Instance.DefaultSettings.show_stock_warning == true)
                    {
                        System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_less_than_Re_Order_Level + Environment.NewLine + LocalResources.LabelResources.Re_Order_level + " : " + selectedItm.reorder_level + Environment.NewLine + LocalResources.LabelResources.Qty + " : " + item.min_qty, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }
        else if (itm.stock_type == 1) //Quantity
        {
            // Available stock is the counted stock less the quantities already on unsaved lines
            // for this item, e.g. 10 in stock with lines of 3 and 2 leaves 5; this figure is
            // stored on the item so addItem copies it into the line's stock_qty.
            var stock = GalneVexFunc.getStockByQty(selectedItm);

            var chk_qty = Vm.SalesInvoice.Where(s => s.IsNewEntry == true && s.Item_Id == selectedItm.Id).Sum(s => s.qty);
            stock = stock - chk_qty;

            selectedItm.qty = stock; //Update the qty in the item master so we canuse the value in quantity stock grid and other places
            // Zero or negative remaining stock either stops the sale or, when nil stock is
            // allowed, requires confirming a warning whose default answer is No.
            if (stock <= 0)
            {
                if (Vm.accessRightAddNew && !Vm.accessRightContributor)
                {
                    selectedItm.allow_Nill_Stock = false;
                }

                if (selectedItm.allow_Nill_Stock)
                {
                    if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_NILL + Environment.NewLine + LocalResources.MessageResources.Do_you_want_to_Continue, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        txtItemSearch.Focus();
                        return false;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_NILL, selectedItm.name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtItemSearch.Focus();
                    return false;
                }
            }
            // Unlike the batch path, any reorder level that has a value is checked here, including
            // 0, and the comparison is against the remaining stock after this invoice's unsaved
            // lines.
            if (selectedItm.reorder_level.HasValue)
            {
                if (stock <= selectedItm.reorder_level.Value)
                {
                    if (Utility.Instance.DefaultSettings.show_stock_warning == true)
                    {
                        System.Windows.MessageBox.Show(LocalResources.MessageResources.Stock_is_less_than_Re_Order_Level + Environment.NewLine + LocalResources.LabelResources.Re_Order_level + " : " + selectedItm.reorder_level + Environment.NewLine + LocalResources.LabelResources.Qty + " : " + stock, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }

            // As in the batch path, earlier unsaved lines of this item are capped at their current
            // quantity so only the new line can take the remaining stock.
            foreach (Sales_Ledger ldg in
            Vm.SalesInvoice.Where(s => s.IsNewEntry == true && s.Item_Id == selectedItm.Id))
            {
                ldg.stock_qty = ldg.qty;
            }

            var item = addItem(selectedItm);

            item.stock_type = itm.stock_type;
            // A line sold past nil stock gets unlimited stock so the quantity editor is not capped
            // at zero or a negative figure.
            if (stock <= 0 && selectedItm.allow_Nill_Stock)
            {
                item.stock_qty = stk_qty;
            }

            Vm.CalculateItemAmount(item);
            Vm.CalcualteTotalAmount();
        }
        else if (itm.stock_type == 3) //Service item
        {
            // Service items carry a quantity of 1 on the item so addItem's stock_qty copy is 1,
            // which is then replaced by the unlimited value.
            selectedItm.qty = qty;
            var item = addItem(selectedItm);
            item.stock_qty = stk_qty;
            item.stock_type = itm.stock_type;
            Vm.CalculateItemAmount(item);
            Vm.CalcualteTotalAmount();
        }
        return true;
    }

    /// <summary>
    /// Adds a return line: batch items must be matched to a batch from earlier sales through the
    /// batch dialog, while quantity and service items are added with a quantity of 1 and no stock
    /// cap; the result is false only when no batch is chosen.
    /// </summary>
    private bool ItemSalesReturnValidate(Items selectedItm)
    {
        int qty = 1;
        var stk_qty = int.MaxValue;

        var itm = Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItm.group_Id.GetValueOrDefault(0)).FirstOrDefault();
        selectedItm.stock_type = itm.stock_type;

        if (itm.stock_type == 2) //batch
        {
            var Lst = GalneVexFunc.getBatchInSalesInvoice(selectedItm);

            // Each earlier sales batch gets its unit symbol filled in from the unit list, or an
            // empty string when the unit Id is unknown, before the list is shown.
            foreach (var itm1 in Lst)
            {
                itm1.purchase_uom_symbol = Utility.Instance.UnitType.Where(s => s.Id == itm1.uom).Select(s => s.name).DefaultIfEmpty("").First();
            }

            BatchStock frmBatch = new BatchStock();
            frmBatch.DataContext = Vm;
            frmBatch.stockLedgerColl = Lst;
            frmBatch.selectedItm = selectedItm;
            frmBatch.Title = LocalResources.TitleResources.Select_Batch_from + " " + selectedItm.name;
            frmBatch.DisplaySalesBatchList();
            // The dialog is always shown here, even for a single batch, and only its SelectedRow
            // is checked, so closing it without a selection gives the "batch not selected"
            // message.
            frmBatch.ShowDialog();
            var obj = frmBatch.SelectedRow;

            if (obj == null)
            {
                System.Windows.MessageBox.Show(LocalResources.MessageResources.Batch_number_not_selected_or_entered, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtItemSearch.Focus();
                return false;
            }
            else
            {
                var item = addItem(selectedItm);

                // Rate, discount, units, dates and quantity are copied from the earlier sale, and
                // the stock figure equals the sold quantity, so the qty editor cannot return more
                // than was sold in that batch.
                item.rate = obj.rate;
                item.selling_rate = obj.selling_rate;
                item.mrp = obj.mrp;
                item.qty = obj.qty;
                item.discount = obj.discount;
                item.uom = obj.uom;

                item.purchase_uom = obj.uom;
                item.stock_qty = obj.qty;
                item.batch_no = obj.batch_no;
                item.batch_dt = obj.batch_dt;
                item.expire_dt = obj.expire_dt;
                item.stock_type = itm.stock_type;

                Vm.CalculateItemAmount(item);
                Vm.CalcualteTotalAmount();

                grdSales.Columns["batch_no"].Visibility = Visibility.Visible;
                grdSales.Columns["batch_dt"].Visibility = Visibility.Visible;

                if (itm.show_expiredt.GetValueOrDefault(false))
                    grdSales.Columns["expire_dt"].Visibility = Visibility.Visible;
            }
        }
        else if (itm.stock_type == 1) //Quantity
        {
            selectedItm.qty = qty;
            var item = addItem(selectedItm);
            item.stock_qty = stk_qty;
            item.stock_type = itm.stock_type;
            Vm.CalculateItemAmount(item);
            Vm.CalcualteTotalAmount();
        }
        else if (itm.stock_type == 3) //Service item
        {
            selectedItm.qty = qty;
            var item = addItem(selectedItm);
            item.stock_qty = stk_qty;
            item.stock_type = itm.stock_type;
            Vm.CalculateItemAmount(item);
            Vm.CalcualteTotalAmount();
        }

        return true;
    }

    /// <summary>
    /// Creates a line for one unit of the item, stamps it with the current sales type and the
    /// header's price list Id, using 1 when the header has none, lets the view model set its
    /// selling rate, and appends it to the invoice; callers then override fields for their stock
    /// type.
    /// </summary>
    private Sales_Ledger addItem(Items selectedItm)
    {
        Sales_Ledger invoice = new Sales_Ledger();

        invoice.Item_Id = selectedItm.Id;
        invoice.item_name = selectedItm.name;
        invoice.qty = 1;
        invoice.rack_no = selectedItm.rack_no;
        // The line's stock figure is whatever the caller stored in the item's qty beforehand, such
        // as the remaining counted stock or 1 for service items.
        invoice.stock_qty = selectedItm.qty;
        invoice.IsNewEntry = true;
        invoice.type = Vm.SalesType;
        invoice.uom = selectedItm.unit;

        invoice.price_Id = Vm.SelectedSalesHeader.price_Id.GetValueOrDefault(1);
        invoice.item = selectedItm;
        Vm.RefreshSellingRate(invoice, selectedItm);

        Vm.SalesInvoice.Add(invoice);

        return invoice;
    }

    /// <summary>
    /// Every toolbar button routes through here and is identified by its CommandParameter string;
    /// the checks are independent ifs, so exactly the matching branch runs and the others are
    /// skipped.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Button btnCmd = sender as Button;
        if (btnCmd.CommandParameter.ToString() == "SearchItem")
        {
            DisplaySearchItem();
        }

        if (btnCmd.CommandParameter.ToString() == "SearchCustomer")
        {
            DisplaySearchCustomer();
        }

        if (btnCmd.CommandParameter.ToString() == "SearchTransactions")
        {
            DisplaySalesTransaction();
        }

        if (btnCmd.CommandParameter.ToString() == "SaveSales")
        {
            SaveSalesTransaction();
        }

        if (btnCmd.CommandParameter.ToString() == "salesDetails")
        {
            DisplaySalesDetails();
        }

        if (btnCmd.CommandParameter.ToString() == "Calc")
        {
            DisplayCalc();
        }

        if (btnCmd.CommandParameter.ToString() == "Refresh")
        {
            RefreshScreen();
        }

        if (btnCmd.CommandParameter.ToString() == "Cash_Transaction")
        {
            Vm.SelectCashAccount();
        }

        if (btnCmd.CommandParameter.ToString() == "Credit_Card_Transaction")
        {
            Vm.SelectCreditCardAccount();
        }

        // Cheque and credit payment types require a selected customer; without one the payment
        // type falls back to the cash transaction label.
        if (btnCmd.CommandParameter.ToString() == "Cheque_Transaction")
        {
            if (Vm.IsCustomerSelected)
            {
                Vm.SelectChequeAccount();
            }
            else
            {
                Vm.PaymentType = LocalResources.TooltipResources.Cash_Transaction;
            }
        }

        if (btnCmd.CommandParameter.ToString() == "Credit_Transaction")
        {
            if (Vm.IsCustomerSelected)
            {
                Vm.SelectCreditTransactionAccount();
            }
            else
            {
                Vm.PaymentType = LocalResources.TooltipResources.Cash_Transaction;
            }
        }

        if (btnCmd.CommandParameter.ToString() == "DeleteInvoice")
        {
            DeleteInvoice();
        }

        // Quick link buttons carry an item Id in Tag; its name is looked up and added through the
        // same path as text typed into the search box, so stock checks and dialogs apply the same
        // way.
        if (btnCmd.CommandParameter.ToString() == "QuickLinkClick")
        {
            if (btnCmd.Tag != null)
            {
                string itmName = Utility.Instance.ItemsColl.Where(s => s.Id == Convert.ToInt64(btnCmd.Tag)).Select(s => s.name).FirstOrDefault();

                if (itmName != null)
                {
                    addItemToSalesRegister(itmName);
                }
            }
        }

        // Focus goes back to the search box before a new sales window is opened, so the new window
        // opens on top of a page already ready for scanning.
        txtItemSearch.Focus();
        if (btnCmd.CommandParameter.ToString() == "Open_New_Sales_Entry_Screen")
        {
            OpenNewSalesWindow();
        }
    }

    /// <summary>
    /// Opens an independent sales page in its own SalesDlg window the same size as this page;
    /// because IsPopupWindow is set, saving in that page closes the window.
    /// </summary>
    private void OpenNewSalesWindow()
    {
        var view = new SalesEntry();
        view.IsPopupWindow = true;
        SalesDlg win = new SalesDlg() { Width = this.Width, Height = this.Height, Content = view };
        win.Show();
        win.ShowActivated = true;
    }

    /// <summary>
    /// Commits any cell still in edit, recalculates every line and the totals, then checks rights,
    /// customer, empty invoice, zero quantities and zero amounts in that order, stopping at the
    /// first failure with a message; only then is the invoice saved.
    /// </summary>
    private void SaveSalesTransaction()
    {
        grdSales.EndEdit();

        foreach (var itm in Vm.SalesInvoice)
        {
            Vm.CalculateItemAmount(itm);
        }

        Vm.CalcualteTotalAmount();

        // Neither right means no saving at all; add-new without contributor may save new invoices
        // but is refused when the loaded invoice is an existing one being edited.
        if (Vm.accessRightContributor || Vm.accessRightAddNew)
        {
            if (Vm.accessRightAddNew && !Vm.accessRightContributor)
            {
                if (Vm.IsEdit)
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.User_does_not_have_privilege_to_modify_transaction, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
        }
        else
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.User_access_Denied,
                LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        // A cheque payment is refused while the selected customer has Id 1, and the user is asked
        // to choose a customer.
        if (Vm.PaymentType == LocalResources.TooltipResources.Cheque_Transaction && Convert.ToInt64(Vm.SelectedCustomer.Id) == 1)
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.select_the_Customer_for_credit_transaction,
                LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        if (Vm.SalesInvoice.Count == 0)
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Nothing_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        // Any line whose quantity is 0 or whose total amount is 0 blocks the save, so a free line
        // must still carry a non-zero amount.
        if (Vm.SalesInvoice.Where(s => s.qty == 0).Count() > 0)
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Quantity_can_not_be_blank
                + Environment.NewLine + LocalResources.MessageResources.Enter_valid_item_details, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        if (Vm.SalesInvoice.Where(s => s.totalAmount == 0).Count() > 0)
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.Amount_can_not_be_blank
                + Environment.NewLine + LocalResources.MessageResources.Enter_valid_item_details, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        if (Vm.IsEdit)
        {
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update,
                LocalResources.MessageResources.Message, MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
                return;
        }

        UiServices.SetBusyState();

        // Save returns the bill number, which is shown in the status bar; the grid's batch columns
        // and cash fields are then reset for the next bill.
        var BillNo = Vm.Save(1);
        lblStatusDescription.Text = LocalResources.LabelResources.Last_saved_bill_number + " : " + BillNo.ToString() + "  ";

        if (IsPopupWindow)
            Window.GetWindow(this).Close();

        setGridColumnStatus();
    }

    /// <summary>
    /// Jumps to the quantity cell of the last line, which is normally the line just added, and
    /// opens it for editing; nothing happens on an empty invoice.
    /// </summary>
    private void EditItemQty()
    {
        if (Vm.SalesInvoice.Count > 0)
        {
            grdSales.SelectedIndex = Vm.SalesInvoice.Count - 1;
            grdSales.CurrentCell = grdSales[Vm.SalesInvoice.Count - 1, grdSales.Columns["qty"].Index];
            grdSales.BeginEdit();
            grdSales.Focus();
        }
    }

    /// <summary>
    /// Same as EditItemQty but opens the rate cell of the last line.
    /// </summary>
    private void EditItemAmount()
    {
        if (Vm.SalesInvoice.Count > 0)
        {
            grdSales.SelectedIndex = Vm.SalesInvoice.Count - 1;
            grdSales.CurrentCell = grdSales[Vm.SalesInvoice.Count - 1, grdSales.Columns["rate"].Index];
            grdSales.BeginEdit();
            grdSales.Focus();
        }
    }

    /// <summary>
    /// Opens the sales details dialog on the shared view model, so anything changed there is
    /// already in Vm when the dialog closes.
    /// </summary>
    private void DisplaySalesDetails()
    {
        UiServices.SetBusyState();

        SalesDetails frmSalesCustomerDetails = new SalesDetails();
        frmSalesCustomerDetails.DataContext = Vm;
        frmSalesCustomerDetails.ShowDialog();
        txtItemSearch.Focus();
    }

    /// <summary>
    /// Opens the transaction list on the shared view model; when an earlier invoice is loaded, the
    /// batch and expiry columns are shown only if a loaded line carries a batch number or an expiry
    /// date.
    /// </summary>
    private void DisplaySalesTransaction()
    {
        SalesTransaction frmSalesTransaction = new SalesTransaction();
        frmSalesTransaction.DataContext = Vm;
        frmSalesTransaction.ShowDialog();

        if (Vm.SalesInvoice != null && Vm.SalesInvoice.Count > 0)
        {
            if (Vm.SalesInvoice.Count(s => string.IsNullOrWhiteSpace(s.batch_no) == false) > 0)
            {
                grdSales.Columns["batch_no"].Visibility = Visibility.Visible;
                grdSales.Columns["batch_dt"].Visibility = Visibility.Visible;
            }

            if (Vm.SalesInvoice.Count(s => s.expire_dt.HasValue) > 0)
                grdSales.Columns["expire_dt"].Visibility = Visibility.Visible;
        }

        // Editing an existing transaction clears the status hint; a new bill gets the shortcut
        // hint back.
        if (Vm.IsEdit)
        {
            lblStatusDescription.Text = "";
        }
        else
        {
            UpdateStatusDescription();
        }

        txtItemSearch.Focus();
    }

    private void DisplayBatchStock()
    {
        BatchStock frmBatch = new BatchStock();
        frmBatch.DataContext = Vm;
        frmBatch.ShowDialog();
        txtItemSearch.Focus();
    }

    /// <summary>
    /// The customer search dialog works on the shared view model, so the chosen customer is set
    /// directly on Vm.
    /// </summary>
    private void DisplaySearchCustomer()
    {
        SearchCustomer frmSearchCustomer = new SearchCustomer();
        frmSearchCustomer.DataContext = Vm;
        frmSearchCustomer.ShowDialog();
        txtItemSearch.Focus();
    }

    /// <summary>
    /// A selected Id above 0 means an item was chosen; its name is placed in the search box and
    /// selected, so pressing Enter adds it through the usual path.
    /// </summary>
    private void DisplaySearchItem()
    {
        ItemsSearch frmItemsSearch = new ItemsSearch();
        frmItemsSearch.Refresh();
        frmItemsSearch.ShowDialog();
        if (frmItemsSearch.SelectedItem > 0)
        {
            txtItemSearch.Text = Utility.Instance.ItemsColl.Where(s => s.Id == frmItemsSearch.SelectedItem).FirstOrDefault().name;
            frmItemsSearch = null;
        }
        txtItemSearch.SelectAll();
        txtItemSearch.Focus();
    }

    /// <summary>
    /// Asks for confirmation only when there is work to lose, either an existing transaction in
    /// edit or unsaved lines; it then reloads the view model, drops the cached item rates before
    /// reloading defaults, and resets the grid.
    /// </summary>
    public void RefreshScreen()
    {
        if (Vm.IsEdit || (!Vm.IsEdit && Vm.SalesInvoice != null && Vm.SalesInvoice.Count > 0))
        {
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_refresh_the_screen, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                return;
        }

        UiServices.SetBusyState();
        UpdateStatusDescription();
        Vm.LoadRefreshInfo(true, true);
        Vm.BuildReportLayout();
        Vm.Refresh();
        Utility.Instance.ItemsRatesColl = null;
        Utility.Instance.LoadDefaults();
        setGridColumnStatus();
        txtItemSearch.Focus();
    }

    /// <summary>
    /// Resets the grid and payment area for a new bill: batch and expiry columns are hidden, cash
    /// paid and change fields are cleared, the free quantity column is shown when enabled, and the
    /// item name column is editable only when the setting allows it and the user is not
    /// add-new-only.
    /// </summary>
    private void setGridColumnStatus()
    {
        if (Vm.DefaultSettings.enable_free_qty == true)
        {
            grdSales.Columns["qty_free"].Visibility = Visibility.Visible;
        }

        grdSales.Columns["item_name"].IsReadOnly = !Vm.DefaultSettings.enable_item_name_edit_in_sales;
        if (Vm.accessRightAddNew && !Vm.accessRightContributor)
        {
            grdSales.Columns["item_name"].IsReadOnly = true;
        }

        grdSales.Columns["batch_no"].Visibility = Visibility.Collapsed;
        grdSales.Columns["batch_dt"].Visibility = Visibility.Collapsed;
        grdSales.Columns["expire_dt"].Visibility = Visibility.Collapsed;
        lblCashReturned.Content = "";
        txtCashPaid.Value = 0;
        txtAltCashPaid.Value = 0;
        lblAltCashReturned.Content = "";
    }

    /// <summary>
    /// Rights are checked again here through GrantAccess rather than the flags stored on Vm, and
    /// the confirmation defaults to No and names the bill number being deleted.
    /// </summary>
    private void DeleteInvoice()
    {
        var grantAccess = Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor);
        if (!grantAccess)
        {
            System.Windows.MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            txtItemSearch.Focus();
            return;
        }

        if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete +
             " " + LocalResources.LabelResources.Bill_no + " : " + Vm.SelectedSalesHeader.bill_no.ToString(), LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
        {
            txtItemSearch.Focus();
            return;
        }

        // Save is called with 2 on this path instead of the 1 used when saving, and the screen is
        // reset afterwards.
        Vm.Save(2);
        txtItemSearch.Text = "";
        txtItemSearch.Focus();

        setGridColumnStatus();
    }

    /// <summary>
    /// Starts the Windows calculator; any failure to start it is ignored so the sales screen keeps
    /// working.
    /// </summary>
    private void DisplayCalc()
    {
        try
        {
            Process prc = new Process();
            prc.StartInfo.FileName = "Calc.exe";
            prc.Start();
        }
        catch (Exception)
        {
        }

        txtItemSearch.Focus();
    }

    /// <summary>
    /// Lines loaded from a saved invoice cannot be edited at all; for new lines the quantity
    /// editor's maximum is the line's stock figure, so a line holding int.MaxValue is effectively
    /// uncapped.
    /// </summary>
    private void grdSales_BeginningEdit(object sender, C1.WPF.DataGrid.DataGridBeginningEditEventArgs e)
    {
        Sales_Ledger sales = e.Row.DataItem as Sales_Ledger;
        if (sales.IsNewEntry == false)
        {
            e.Cancel = true;
            return;
        }

        if (e.Column.Name == "qty")
        {
            (e.Column as DataGridNumericColumn).Maximum = Convert.ToDouble(sales.stock_qty);
        }
    }

    /// <summary>
    /// Removes the clicked line after a confirmation that defaults to No and recalculates totals;
    /// when an existing batch line of an invoice under edit is removed, it is also recorded in
    /// DeletedItemsInAmend for the view model to handle on save.
    /// </summary>
    private void btnDeleteRow_Click(object sender, RoutedEventArgs e)
    {
        Sales_Ledger obj = (Sales_Ledger)((Button)sender).CommandParameter;
        if (obj != null)
        {
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + obj.item_name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
            {
                txtItemSearch.Focus();
                return;
            }

            Vm.SalesInvoice.Remove(obj);
            Vm.CalcualteTotalAmount();

            if (Vm.IsEdit && !obj.IsNewEntry && (obj.stock_type == 2) &&
                !string.IsNullOrWhiteSpace(obj.batch_no))
            {
                Vm.DeletedItemsInAmend.Add(obj);
            }
        }

        txtItemSearch.Focus();
    }

    /// <summary>
    /// Colours rows only for new sales, not returns or edits; each check below may overwrite the
    /// previous colour, so the last matching rule wins: expiry red or pink, then reorder
    /// yellow-white, then the medical flag yellow.
    /// </summary>
    private void grdSales_LoadedCellPresenter(object sender, DataGridCellEventArgs e)
    {
        if (Vm.SalesType == "S" && Vm.IsEdit == false)
        {
            Sales_Ledger obj = e.Cell.Row.DataItem as Sales_Ledger;
            if (obj != null)
            {
                // Every cell's tooltip shows the line's available stock.
                e.Cell.Presenter.ToolTip = LocalResources.LabelResources.Total_Available_Stock + " " + obj.stock_qty;

                // A missing expiry date is treated as ten months ahead, so it never colours the
                // row; TimeSpan.Days truncates, so a batch expiring in 12 hours gives 0 and is
                // red, one expiring in 5 days gives 5 and is pink.
                int days = (obj.expire_dt ?? DateTime.Now.AddMonths(10)).Subtract(DateTime.Now).Days;
                if (days <= 0)
                {
                    e.Cell.Row.Presenter.Background = Brushes.Red;
                }

                if (days >= 1 && days <= 10)
                {
                    e.Cell.Row.Presenter.Background = Brushes.MistyRose;
                }

                // Batch lines compare the reorder level with min_qty, the stock summed over
                // batches, while other lines compare it with their own stock figure; a level of 0
                // or none never colours the row.
                if (obj.stock_type == 2)
                {
                    if (obj.item.reorder_level.GetValueOrDefault(0) > 0)
                    {
                        if (obj.item.reorder_level.GetValueOrDefault(0) >= obj.min_qty)
                        {
                            e.Cell.Row.Presenter.Background = Brushes.LemonChiffon;
                        }
                    }
                }
                else
                {
                    if (obj.item.reorder_level.GetValueOrDefault(0) > 0)
                    {
                        if (obj.item.reorder_level.GetValueOrDefault(0) >= obj.stock_qty)
                        {
                            e.Cell.Row.Presenter.Background = Brushes.LemonChiffon;
                        }
                    }
                }

                // In medical mode an item with any of its three special fields set to "true",
                // ignoring case, is highlighted yellow over any earlier colour.
                if (Utility.Instance.SoftwareType.IsMedical.GetValueOrDefault(false))
                {
                    if ((string.IsNullOrWhiteSpace(obj.item.splFld1) == false && obj.item.splFld1.ToUpper() == "TRUE") || (string.IsNullOrWhiteSpace(obj.item.splFld2) == false && obj.item.splFld2.ToUpper() == "TRUE") || (string.IsNullOrWhiteSpace(obj.item.splFld3) == false && obj.item.splFld3.ToUpper() == "TRUE"))
                    {
                        e.Cell.Row.Presenter.Background = Brushes.Yellow;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the SalesItem dialog from the selected line, shows it modally, and writes the expiry
    /// date, nil-batch details and, for sales of batch items, the chosen unit, rate and quantity
    /// back to the line.
    /// </summary>
    private void ShowItemDetails()
    {
        if (grdSales.SelectedIndex != -1)
        {
            Sales_Ledger invoice = grdSales.SelectedItem as Sales_Ledger;
            if (invoice != null)
            {
                var frm = new SalesItem();
                frm.DataContext = invoice;
                frm.Vm = Vm;
                Items selectedItm = invoice.item; //Get the item master properties
                frm.sv = invoice;
                frm.txtMaterial.Text = invoice.item_name;
                frm.txtStockInHand.Text = invoice.stock_qty.ToString();
                frm.txtRackNo.Text = selectedItm.rack_no;

                frm.txtBatchNo.Text = invoice.batch_no;
                if (invoice.batch_dt.HasValue)
                {
                    frm.txtBatchDt.DateTime = invoice.batch_dt.Value;
                }

                if (invoice.expire_dt.HasValue)
                {
                    frm.txtExpireDt.DateTime = invoice.expire_dt.Value;
                }

                // The dialog opens with the batch unit row hidden and the sell quantity read-only;
                // the batch branch further down may show the row again.
                frm.txtSellingRate.Value = invoice.rate;

                frm.rowBatch.IsEnabled = false;
                frm.rowBatch.Height = new GridLength(0);

                frm.txtUnitSellQty.IsReadOnly = true;
                frm.txtUnitSellQty.Value = invoice.qty;

                // For a credit note the stock box shows the line quantity instead of stock, and
                // the rate cannot be changed.
                if (Vm.SalesType == "C") //Credit Note
                {
                    frm.lblStockInHand.Content = LocalResources.LabelResources.Quantity;
                    frm.txtStockInHand.Text = invoice.qty.ToString();
                    frm.txtSellingRate.IsReadOnly = true;
                }

                if (Vm.DefaultSettings.show_Item_profile_margin_in_Sales == true)
                {
                    if (invoice.item.lc.GetValueOrDefault(0) > 0)
                    {
                        // Margin is profit over landed cost, with profit being rate less VAT less
                        // landed cost, e.g. rate 120, VAT 20 and cost 80 give 25% and an amount of
                        // 20; it is shown only when the setting is on and the cost is above zero.
                        frm.txtProfitMargin.Text = Convert.ToString(Math.Round((invoice.rate - invoice.vat_amt.GetValueOrDefault(0) - invoice.item.lc.GetValueOrDefault(0)) / invoice.item.lc.GetValueOrDefault(0) * 100, 2)) + "%";
                        frm.txtProfitAmount.Text = Utility.Instance.CompanySettings.Currency_Symbol + " " + Convert.ToString(invoice.rate - invoice.vat_amt.GetValueOrDefault(0) - invoice.item.lc.GetValueOrDefault(0));
                    }
                }

                // For batch lines the item record's unit is replaced by the line's purchase unit;
                // the item record is shared with the line, so the change stays after the dialog
                // closes.
                if (invoice.stock_type == 2) //Its only Batch item
                {
                    selectedItm.unit = invoice.purchase_uom;
                }

                frm.txtExpireDt.IsReadOnly = false;

                // Only nil-stock lines, which have no real batch, let the user type a batch number
                // and date.
                if (invoice.nil_batch_item == true)
                {
                    frm.txtBatchDt.IsReadOnly = false;
                    frm.txtBatchNo.IsReadOnly = false;
                }

                var unit = Utility.Instance.UnitType.Where(s => s.Id == selectedItm.unit).FirstOrDefault();

                if (unit != null)
                {
                    frm.lblUnit.Content = unit.name;

                    if (invoice.stock_type == 2) //Its only Batch item
                    {
                        frm.rowBatch.Height = new GridLength(30);
                        frm.rowBatch.IsEnabled = true;

                        // A batch item with no unit conversions hides the unit row; an empty list
                        // also disables the unit combo and sell quantity.
                        List<Item_uom> uoms = invoice.item.item_uom;
                        if (uoms == null)
                        {
                            uoms = new List<Item_uom>();
                            frm.rowBatch.Height = new GridLength(0);
                            frm.rowBatch.IsEnabled = false;
                        }
                        else if (uoms.Count <= 0 && uoms.Count == 0)
                        {
                            frm.txtUnitSellQty.IsReadOnly = true;
                            frm.cmbSellUnit.IsEnabled = false;
                            frm.rowBatch.Height = new GridLength(0);
                        }

                        // When no conversion has the base unit as its alternate unit, a 1-to-1
                        // entry with Id 0 for the base unit is put first, so the base unit can
                        // always be chosen; then every entry's name is refreshed from the unit
                        // list.
                        if (uoms.Where(s => s.alt_Unit == unit.Id).Count() == 0)
                        { uoms.Insert(0, new Item_uom { Id = 0, base_Unit = unit.Id, base_qty = 1, alt_qty = 1, alt_Unit = unit.Id, name = unit.name }); }

                        uoms.ForEach(s =>
                        {
                            s.name = Utility.Instance.UnitType.Where(sh => sh.Id == s.alt_Unit).Select(sr => sr.name).DefaultIfEmpty("").First();
                        });

                        frm.uom = uoms;
                        frm.cmbSellUnit.ItemsSource = uoms;

                        frm.cmbSellUnit.EditValue = invoice.uom;

                        // After a unit change the quantity limit and stock box use the line's
                        // conversion figure instead of its stock figure.
                        if (invoice.ISUOMUpdateRequired)
                        {
                            frm.txtUnitSellQty.MaxValue = invoice.convertion_unit;
                            frm.txtStockInHand.Text = invoice.convertion_unit.ToString();
                        }
                        else
                        {
                            frm.txtUnitSellQty.MaxValue = invoice.stock_qty.GetValueOrDefault(0);
                        }

                    }
                }

                // The dialog's result is not consulted; the values below are read back from its
                // controls whichever way it was closed.
                frm.ShowDialog();

                if (Vm.SalesType == "C") //Credit Note
                {
                    invoice.uom = Convert.ToInt64(frm.cmbSellUnit.EditValue);
                }

                if (invoice.nil_batch_item == true)
                {
                    invoice.batch_dt = frm.txtBatchDt.EditValue as DateTime?;
                    invoice.batch_no = frm.txtBatchNo.Text;
                }

                invoice.expire_dt = frm.txtExpireDt.EditValue as DateTime?;

                // For sales of batch items with the unit combo enabled, a different unit marks the
                // line as needing a unit update, and unit, rate and quantity are copied back
                // before recalculating; the string comparison treats a missing unit as 0.
                if (Vm.SalesType != "C" && invoice.stock_type == 2 && frm.cmbSellUnit.EditValue != null && frm.cmbSellUnit.IsEnabled == true)
                {
                    if (frm.cmbSellUnit.EditValue.ToString() != invoice.uom.GetValueOrDefault(0).ToString())
                    { invoice.ISUOMUpdateRequired = true; }

                    invoice.uom = Convert.ToInt64(frm.cmbSellUnit.EditValue);
                    invoice.rate = Convert.ToDecimal(frm.txtSellingRate.Value);
                    invoice.qty = Convert.ToDecimal(frm.txtUnitSellQty.Value);

                    Vm.CalculateItemAmount(invoice);
                    Vm.CalcualteTotalAmount();
                }
            }
        }
    }

    /// <summary>
    /// The context menu entry opens the same item details dialog as Ctrl+D.
    /// </summary>
    private void menuMore_Click(object sender, RoutedEventArgs e)
    {
        ShowItemDetails();
    }

    /// <summary>
    /// When focus leaves the grid while a numeric cell of qty_free, qty, rate or discount is being
    /// typed into, the edit is committed so the typed value is not lost.
    /// </summary>
    private void grdSales_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (grdSales.CurrentRow != null)
        {
            if (grdSales.CurrentColumn.Name == "qty_free" || grdSales.CurrentColumn.Name == "qty" || grdSales.CurrentColumn.Name == "rate" || grdSales.CurrentColumn.Name == "discount")
            {
                if ((Keyboard.FocusedElement as FrameworkElement).GetType().ToString() == "C1.WPF.C1TextBoxBase" && !e.Handled)
                {
                    grdSales.EndEdit();
                }
            }
        }
    }

    /// <summary>
    /// Runs after a quantity, rate or discount cell is committed: it may add a free quantity,
    /// limits the discount, then recalculates the line and the invoice totals.
    /// </summary>
    private void grdSales_CommittedEdit(object sender, DataGridCellEventArgs e)
    {
        if (grdSales.CurrentRow != null)
        {
            if (grdSales.CurrentColumn.Name == "qty" || grdSales.CurrentColumn.Name == "rate" || grdSales.CurrentColumn.Name == "discount")
            {
                int ri = grdSales.CurrentRow.Index;
                Sales_Ledger itm = grdSales.CurrentRow.DataItem as Sales_Ledger;

                // A free quantity is granted only when free quantities are enabled, the line has
                // none yet, the item issues some, and the quantity equals the pack size exactly,
                // e.g. pack 10 with issue 1 gives 1 free at qty 10 but nothing at 20.
                if (grdSales.CurrentColumn.Name == "qty" && Vm.DefaultSettings.enable_free_qty == true && itm.item != null)
                {
                    if (itm.qty_free.GetValueOrDefault(0) == 0)
                    {
                        if (itm.item.free_qty_pack_issue.GetValueOrDefault(0) > 0)
                        {
                            if (itm.qty == itm.item.free_qty_pack.GetValueOrDefault(0))
                            {
                                itm.qty_free = itm.item.free_qty_pack_issue.GetValueOrDefault(0);
                            }
                        }
                    }
                }

                // Discount is limited first to the rate, then to the line's maximum discount when
                // that is above zero, e.g. rate 50 with discount 60 becomes 50, and with a maximum
                // of 5 it becomes 5.
                if (grdSales.CurrentColumn.Name == "discount")
                {
                    if (itm.discount.GetValueOrDefault() > itm.rate)
                    {
                        itm.discount = itm.rate;
                    }

                    if (itm.item != null)
                    {
                        if (itm.max_discount.GetValueOrDefault(0) > 0)
                        {
                            if (itm.discount.GetValueOrDefault() > itm.max_discount.GetValueOrDefault(0))
                            {
                                itm.discount = itm.max_discount.GetValueOrDefault(0);
                            }
                        }
                    }
                }

                Vm.CalculateItemAmount(itm);
                Vm.CalcualteTotalAmount();
            }
        }
    }

    /// <summary>
    /// A step of 0 on the numeric editors means stepping the value leaves it unchanged.
    /// </summary>
    private void grdSales_BeganEdit(object sender, DataGridBeganEditEventArgs e)
    {
        if (e.Column.Name == "qty_free" || e.Column.Name == "qty" || e.Column.Name == "rate" || e.Column.Name == "discount")
        {
            (e.EditingElement as C1.WPF.C1NumericBox).Increment = 0;
        }
    }

    /// <summary>
    /// Enter or Tab in quantity, rate or discount is taken over: Tab from qty or rate opens the
    /// next column for editing, while Enter, or Tab from discount, commits the edit and returns to
    /// the search box.
    /// </summary>
    private void grdSales_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return || e.Key == Key.Tab)
        {
            if (grdSales.CurrentRow != null)
            {
                if (grdSales.CurrentColumn.Name == "qty" || grdSales.CurrentColumn.Name == "rate" || grdSales.CurrentColumn.Name == "discount")
                {
                    e.Handled = true;
                    if (e.Key == Key.Tab)
                    {
                        if (grdSales.CurrentColumn.Name == "qty" || grdSales.CurrentColumn.Name == "rate")
                        {
                            grdSales.BeginEdit(grdSales.CurrentRow.Index, grdSales.CurrentColumn.Index + 1);
                            return;
                        }
                    }
                    grdSales.EndEdit();
                    txtItemSearch.Focus();
                }
            }
        }

        // All arrow keys are consumed; a move happens only when the target exists and, for left
        // and right, the neighbouring column is editable, and the target cell is opened straight
        // into edit mode.
        if (e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Down)
        {
            e.Handled = true;

            if (e.Key == Key.Right && grdSales.CurrentRow != null && grdSales.CurrentColumn.Index < grdSales.Columns.Count - 1 && grdSales.Columns[grdSales.CurrentColumn.Index + 1].IsEditable == true)
            {
                grdSales.BeginEdit(grdSales.CurrentRow.Index, grdSales.CurrentColumn.Index + 1);
            }

            if (e.Key == Key.Left && grdSales.CurrentRow != null && grdSales.CurrentColumn.Index >= 1 && grdSales.Columns[grdSales.CurrentColumn.Index - 1].IsEditable == true)
            {
                grdSales.BeginEdit(grdSales.CurrentRow.Index, grdSales.CurrentColumn.Index - 1);
            }

            if (e.Key == Key.Up && grdSales.CurrentRow != null && grdSales.CurrentRow.Index > 0 && grdSales.CurrentRow.Index >= 1)
            {
                grdSales.BeginEdit(grdSales.CurrentRow.Index - 1, grdSales.CurrentColumn.Index);
            }

            if (e.Key == Key.Down && grdSales.CurrentRow != null && grdSales.CurrentRow.Index < grdSales.Rows.Count - 1 && grdSales.CurrentRow.Index < grdSales.Rows.Count() - 1)
            {
                grdSales.BeginEdit(grdSales.CurrentRow.Index + 1, grdSales.CurrentColumn.Index);
            }
        }
    }

    /// <summary>
    /// Shows this customer's earlier sales of the selected item and copies the chosen rate and
    /// discount onto the selected line; nothing is shown when there are no earlier sales or no
    /// customer.
    /// </summary>
    private void menuLoadDisplayAllItemsForSelectedCustomer_Click(object sender, RoutedEventArgs e)
    {
        if (grdSales.SelectedIndex != -1)
        {
            if (Vm.SelectedCustomer != null)
            {
                Sales_Ledger invoice = grdSales.SelectedItem as Sales_Ledger;
                SelectItemSalesRate frm = new SelectItemSalesRate();
                frm.SalesInvoice = Vm.SearchItemsInSales(invoice.Item_Id.ToString(), Vm.SelectedCustomer.Id.ToString());

                if (frm.SalesInvoice.Count > 0)
                {
                    frm.Title = "Select previous sales rate & discount for user " + Vm.SelectedCustomer.name ?? "";
                    frm.lblItemName.Text = invoice.item_name;
                    frm.DataContext = Vm;
                    frm.ShowDialog();
                    if (frm.SelectedInvoice != null)
                    {
                        invoice.rate = frm.SelectedInvoice.rate;
                        invoice.discount = frm.SelectedInvoice.discount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The button's Tag names which summary panel to show.
    /// </summary>
    private void btnShowSummary_Click(object sender, RoutedEventArgs e)
    {
        displaySummaryInfo((sender as Button).Tag.ToString());
    }

    /// <summary>
    /// "other" shows the general panel and moves focus into cash paid, making it a tab stop only
    /// while Focus is called; any other value shows the customer panel and disables cash paid.
    /// </summary>
    private void displaySummaryInfo(string type)
    {
        if (type == "other")
        {
            grdGeneralInformation.Visibility = System.Windows.Visibility.Visible;
            grdCustomerInformation.Visibility = System.Windows.Visibility.Collapsed;
            txtCashPaid.IsEnabled = true;
            txtCashPaid.IsTabStop = true;
            txtCashPaid.Focus();
            txtCashPaid.SelectOnFocus = SelectOnFocusCondition.Always;
            txtCashPaid.IsTabStop = false;
        }
        else
        {
            grdCustomerInformation.Visibility = System.Windows.Visibility.Visible;
            grdGeneralInformation.Visibility = System.Windows.Visibility.Collapsed;
            txtCashPaid.IsEnabled = false;
        }
    }

    /// <summary>
    /// Change due is cash paid less the header's net amount, with a missing net amount taken as 0,
    /// e.g. 100 paid on a bill of 75 shows 25, and paying less gives a negative figure.
    /// </summary>
    private void txtCashPaid_ValueChanged(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
    {
        Vm.Counter_cash_received = Convert.ToDecimal(txtCashPaid.Value);
        Vm.Counter_cash_returned = (Convert.ToDecimal(txtCashPaid.Value) - Vm.SelectedSalesHeader.net_amount.GetValueOrDefault(0));
        lblCashReturned.Content = Utility.Instance.CompanySettings.Currency_Symbol + " " + Convert.ToString(Vm.Counter_cash_returned);
    }

    /// <summary>
    /// Enter or Tab moves from cash paid to the alternate currency amount when that is enabled,
    /// otherwise back to the search box.
    /// </summary>
    private void txtCashPaid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return || e.Key == Key.Tab)
        {
            e.Handled = true;
            if (Utility.Instance.CompanySettings.EnableAltCurrency)
            {
                txtAltCashPaid.Focus();
            }
            else
            {
                txtItemSearch.Focus();
            }
        }
    }

    /// <summary>
    /// Works like the main cash handler but against the alternate currency net amount; both
    /// handlers write the same received and returned fields on Vm, so the last edited box decides
    /// them.
    /// </summary>
    private void txtAltCashPaid_ValueChanged(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
    {
        Vm.Counter_cash_received = Convert.ToDecimal(txtAltCashPaid.Value);
        Vm.Counter_cash_returned = (Convert.ToDecimal(txtAltCashPaid.Value) - Vm.AltNetAmount);
        lblAltCashReturned.Content = Utility.Instance.CompanySettings.AltCurrency_Symbol + " " + Convert.ToString(Vm.Counter_cash_returned);

        // The alternate net amount is stored on the header only while an alternate payment above
        // zero is entered; otherwise it is reset to 0.
        if (txtAltCashPaid.Value > 0)
        {
            Vm.SelectedSalesHeader.alt_net_amount = Vm.AltNetAmount;
        }
        else
        {
            Vm.SelectedSalesHeader.alt_net_amount = 0;
        }
    }

    /// <summary>
    /// Enter or Tab in the alternate amount goes straight back to the search box for the next item.
    /// </summary>
    private void txtAltCashPaid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return || e.Key == Key.Tab)
        {
            e.Handled = true;
            txtItemSearch.Focus();
        }
    }
}
