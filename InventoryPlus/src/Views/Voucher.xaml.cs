/*
 * Code-behind for a WPF page where receipt, payment and journal vouchers are entered, saved,
 * printed and deleted. Receipt and payment lines are edited in grdVoucher, bound to Vm.Voucher,
 * and journal lines in grdJournal, bound to Vm.Adjustment. The checked radio button sets the mode,
 * and GetVoucherType turns it into "R", "P" or "J", which is passed to the view model's onLoad,
 * Save, Print, Delete and loadVoucher. Enter and Tab in the grids post the edit and then move the
 * editor or call AddNewItem to add a line. Save and whole-voucher delete first check the user's
 * rights and ask for confirmation before calling the view model. For bill-by-bill debtor and
 * creditor heads, the page can also open a dialog of open bills.
 */
#region using

using DevExpress.Data;
using DevExpress.Xpf.Grid;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Views.Accounts;
using LocalResources;
using CommonServiceLocator;
using ModelBase;
#endregion

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Voucher.xaml
    /// </summary>
    public partial class Voucher : Page
    {
        /// <summary>
        /// One logger, shared by every instance of the page and named after this class through
        /// reflection.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public Voucher()
        {
            // The view model comes from the service locator. Vm reads it back by casting
            // DataContext, so a DataContext of any other type makes every Vm access throw
            // InvalidCastException.
            DataContext = ServiceLocator.Current.GetInstance<VoucherViewModel>();
            InitializeComponent();
            // The rest of the setup waits for Loaded, because it works on named controls and on
            // view model data.
            Loaded += Payment_Loaded;
        }

        /// <summary>
        /// Sets up the page on load: the culture, the date bounds, the grid footers, then the data
        /// for receipt mode.
        /// </summary>
        private void Payment_Loaded(object sender, RoutedEventArgs e)
        {
            // A WPF element's Language defaults to en-US whatever the current culture is. Setting
            // it from CurrentCulture makes dates and N2 amounts in bindings use the user's own
            // formats.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // The date editor accepts only dates within the financial year bounds held by Utility.
            txtDate.MinValue = Utility.Instance.FyearStart;
            txtDate.MaxValue = Utility.Instance.FyearEnd;

            //Footer Info
            grdVoucher.TotalSummary.Add(SummaryItemType.Sum, "balance").DisplayFormat = "{0:N2}";
            // The journal footer shows credit and debit as separate sums, because the save check
            // needs these two totals to be equal. The voucher footer shows only the sum of
            // balance.
            grdJournal.TotalSummary.Add(SummaryItemType.Sum, "credit").DisplayFormat = "{0:N2}";
            grdJournal.TotalSummary.Add(SummaryItemType.Sum, "debit").DisplayFormat = "{0:N2}";

            // The page always starts in receipt mode. onLoad("R") loads the receipt data, and the
            // number box is filled from DefaultSettings.receiptno.
            Vm.onLoad("R");
            txtNumber.EditValue = Vm.DefaultSettings.receiptno;
            cmbHeadsBy.Focus();
            if (grpName != null) grpName.Header = LocalResources.LabelResources.Receipt + " " + LocalResources.LabelResources.Details;
            RefreshHeads();
        }

        public void RefreshHeads()
        {
        }



        /// <summary>
        /// A typed view of DataContext. Each access casts it again, so this stays correct even if
        /// DataContext is replaced by another VoucherViewModel.
        /// </summary>
        public VoucherViewModel Vm => (VoucherViewModel)DataContext;

        #region event

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            AddNewItem();
        }

        /// <summary>
        /// Adds a blank line to the grid of the current mode, but only when the last line already
        /// has a head. This keeps at most one blank line at the end. The new row gets focus on its
        /// first column with the editor open, and Save and Delete are enabled.
        /// </summary>
        private void AddNewItem()
        {
            //Validtion
            if (Vm.Header.Head_Id == 0 && rbtnJournal.IsChecked != null && !rbtnJournal.IsChecked.Value)
            {
                cmbHeadsBy.Focus();
                return;
            }

            string sVoucher = GetVoucherType();
            if (rbtnReceipt.IsChecked != null && (rbtnReceipt.IsChecked.Value || rbtnPayment.IsChecked != null && rbtnPayment.IsChecked.Value))
            {
                // Example: with two lines where the second has Head_Id 0, no row is added and the
                // editor simply reopens on the focused row.
                if (Vm.Voucher.Count == 0 || Vm.Voucher[Vm.Voucher.Count - 1].Head_Id != 0)
                {
                    Vm.AddNewVourcher(sVoucher);
                    grdVoucher.CurrentColumn = grdVoucher.Columns[0];
                    // The row handle is set to Count - 1, the index of the line just appended, so
                    // the editor opens on the new blank line.
                    grdVoucher.View.FocusedRowHandle = Vm.Voucher.Count() - 1;
                    grdVoucher.SelectItem(grdVoucher.View.FocusedRowHandle);
                    grdVoucher.View.ShowEditor();
                    grdVoucher.View.Focus();
                    Vm.isSaveBtnEnable = true;
                    Vm.isDeleteBtnEnable = true;
                }
                else
                {
                    grdVoucher.View.ShowEditor();
                    grdVoucher.View.Focus();
                }
            }
            if (rbtnJournal.IsChecked != null && rbtnJournal.IsChecked.Value)
            {
                // The same rule applies to journal lines: a new line is added only if Adjustment
                // is empty or its last line has a head.
                if (Vm.Adjustment.Count == 0 || Vm.Adjustment[Vm.Adjustment.Count - 1].Head_Id != 0)
                {
                    Vm.AddNewVourcher(sVoucher);
                    grdJournal.CurrentColumn = grdJournal.Columns[0];
                    grdJournal.View.FocusedRowHandle = Vm.Adjustment.Count() - 1;
                    grdJournal.SelectItem(grdJournal.View.FocusedRowHandle);
                    grdJournal.View.ShowEditor();
                    grdJournal.View.Focus();
                    // In journal mode the grid control is focused as well as its view.
                    grdJournal.Focus();
                    Vm.isSaveBtnEnable = true;
                    Vm.isDeleteBtnEnable = true;
                }
                else
                {
                    grdJournal.View.ShowEditor();
                    grdJournal.View.Focus();
                }
            }

            // Reached on every path except the early return for a missing head. Print stays
            // disabled while the lines differ from what was last saved or loaded.
            Vm.isPrintBtnEnable = false;

        }

        /// <summary>
        /// Removes only the focused line from the grid, after confirmation. The stored voucher is
        /// not touched, because that is done by btnDeleteVoucher_Click.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnReceipt.IsChecked != null && (rbtnReceipt.IsChecked.Value || rbtnPayment.IsChecked != null && rbtnPayment.IsChecked.Value))
            {
                // A negative FocusedRowHandle means no data row is focused, so nothing is removed
                // and no question is asked.
                if (grdVoucher.View.FocusedRowHandle >= 0)
                {
                    if (MessageBox.Show(MessageResources.Do_you_want_to_Delete, MessageResources.Message,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        return;
                    // The row handle is used directly as the collection index.
                    Vm.Voucher.RemoveAt(grdVoucher.View.FocusedRowHandle);
                    grdVoucher.UpdateLayout();
                    // When the last line is removed, Save and Delete are turned off until
                    // AddNewItem enables them again.
                    if (Vm.Voucher.Count == 0)
                    {
                        Vm.isDeleteBtnEnable = false;
                        Vm.isSaveBtnEnable = false;
                    }

                }
            }
            if (rbtnJournal.IsChecked != null && rbtnJournal.IsChecked.Value)
            {
                if (grdJournal.View.FocusedRowHandle >= 0)
                {
                    if (MessageBox.Show(MessageResources.Do_you_want_to_Delete, MessageResources.Message,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        return;
                    Vm.Adjustment.RemoveAt(grdJournal.View.FocusedRowHandle);
                    grdJournal.UpdateLayout();
                    if (Vm.Adjustment.Count == 0)
                    {
                        Vm.isDeleteBtnEnable = false;
                        Vm.isSaveBtnEnable = false;
                    }

                }
            }
            Vm.isPrintBtnEnable = false;
        }

        /// <summary>
        /// Saves in a fixed order: check access, drop empty lines, validate for the current type,
        /// confirm, then Save, Print and onLoad. Every failed check returns before the user is
        /// asked to confirm.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            // Saving and deleting a whole voucher need the VoucherContributor right. Only loading
            // a voucher by number uses VoucherView.
            if (!Utility.Instance.GrantAccess(Library.Utility.AccessRights.VoucherContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            string sVoucher = GetVoucherType();
            if (sVoucher == "R" || sVoucher == "P")
            {
                // Rows with a zero balance or no head are dropped here without warning, so the
                // user is never asked about half-filled lines. The check below then refuses a
                // voucher with no line left.
                Vm.Voucher = Vm.Voucher.Except(Vm.Voucher.Where(s => s.balance == 0 || s.Head_Id == 0).ToArray()).ToObservableCollection<General_Ledger>();
                if (Vm.Voucher.Count == 0)
                {
                    MessageBox.Show(MessageResources.Enter_Valid_Voucher_Details_to_Save, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Stop);
                    grdVoucher.Focus();
                    return;
                }
            }

            if (sVoucher == "J")
            {
                // Journal lines whose credit plus debit is 0, or that have no head, are dropped in
                // the same way as receipt and payment lines.
                Vm.Adjustment = Vm.Adjustment.Except(Vm.Adjustment.Where(s => s.credit + s.debit == 0 || s.Head_Id == 0).ToArray()).ToObservableCollection<General_Ledger>();
                if (Vm.Adjustment.Count == 0)
                {
                    MessageBox.Show(MessageResources.NotSaved, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                if (Vm.Adjustment.Count(
                    s => s.credit + s.debit == 0 || s.Head_Id == 0) > 0)
                {
                    MessageBox.Show(MessageResources.Enter_Valid_Journal_Detail_to_Save, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                // A journal must tally and have at least two lines. Example: debits of 500 against
                // credits of 300 and 200 pass. A single line with a debit of 100 and a credit of
                // 100 tallies but is refused, because Count is 1.
                if (Vm.Adjustment.Sum(s => s.credit) != Vm.Adjustment.Sum(s => s.debit) || Vm.Adjustment.Count() == 1)
                {
                    MessageBox.Show(MessageResources.Journal_Entry_Not_Tallyed, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            }

            // type is the localized title of the voucher type, and it is used only in the
            // confirmation text.
            var type = "";
            if (sVoucher == "R") type = TitleResources.Receipt;
            if (sVoucher == "P") type = TitleResources.Payment;
            if (sVoucher == "J") type = TitleResources.Journal;

            if (MessageBox.Show(MessageResources.Do_you_want_to_Save + " " + type, MessageResources.Message,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            UiServices.SetBusyState();

            // After saving, the voucher is printed at once and the page data for the same type is
            // reloaded, so a second save does not reuse the old lines.
            Vm.Save(sVoucher);
            Vm.Print(sVoucher);
            Vm.onLoad(sVoucher);
            cmbHeadsBy.Focus();
        }

        /// <summary>
        /// Deletes the stored voucher whose number is in txtNumber, for the current type. It needs
        /// VoucherContributor and a Yes answer.
        /// </summary>
        private void btnDeleteVoucher_Click(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Library.Utility.AccessRights.VoucherContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            string sVoucher = GetVoucherType();
            var type = "";
            if (sVoucher == "R") type = TitleResources.Receipt;
            if (sVoucher == "P") type = TitleResources.Payment;
            if (sVoucher == "J") type = TitleResources.Journal;


            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + type, MessageResources.Message,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;
            UiServices.SetBusyState();
            // Convert.ToInt64 turns a null EditValue into 0, and throws FormatException on text
            // that is not a number.
            Vm.Delete(Convert.ToInt64(txtNumber.EditValue), sVoucher);
        }

        /// <summary>
        /// Maps the radio buttons to a type code. The default is "R", payment gives "P", and
        /// journal is tested last, so it wins if it is checked. Both payment and journal must have
        /// a non-null IsChecked, or reading .Value throws.
        /// </summary>
        private string GetVoucherType()
        {
            string sVoucher = "R";

            if (rbtnPayment.IsChecked.Value)
            {
                sVoucher = "P";
            }

            if (rbtnJournal.IsChecked.Value)
            {
                sVoucher = "J";
            }

            return sVoucher;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            refreshScreen();
        }

        /// <summary>
        /// Reloads the current mode's data and clears the header head, after asking for
        /// confirmation only when the visible grid already has lines. It allows null controls and a
        /// null Vm. A No answer returns only from this method, so a calling RadioButton_Checked
        /// still changes the layout.
        /// </summary>
        private void refreshScreen()
        {
            if (rbtnReceipt != null && (rbtnReceipt.IsChecked.HasValue && (rbtnReceipt.IsChecked.Value || rbtnPayment.IsChecked.HasValue && rbtnPayment.IsChecked.Value)))
            {
                if (Vm != null && Vm.Voucher != null && Vm.Voucher.Count > 0 && MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
            }
            if (rbtnJournal != null && (rbtnJournal.IsChecked != null && rbtnJournal.IsChecked.Value))
            {
                if (Vm != null && Vm.Adjustment != null && Vm.Adjustment.Count > 0 && MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
            }
            UiServices.SetBusyState();
            if (Vm != null) Vm.onLoad(GetVoucherType());
            if (Vm != null)
            {
                if (Vm.Header != null)
                {
                    // Setting Head_Id to 0 makes AddNewItem refuse receipt and payment lines until
                    // a head is chosen again.
                    Vm.Header.Head_Id = 0;
                    RefreshHeads();
                }

            }
            cmbHeadsBy.Focus();
        }

        // If screen is already in one voucher screen and user want to save
        // again then need to reload number
        private void refreshNumber()
        {
            // Each mode has its own number in DefaultSettings: receiptno, paymentno and adjno.
            if (rbtnReceipt.IsChecked != null && rbtnReceipt.IsChecked.Value)
            {
                txtNumber.EditValue = Vm.DefaultSettings.receiptno;
            }
            if (rbtnPayment.IsChecked != null && rbtnPayment.IsChecked.Value)
            {
                txtNumber.EditValue = Vm.DefaultSettings.paymentno;
            }
            if (rbtnJournal.IsChecked != null && rbtnJournal.IsChecked.Value)
            {
                txtNumber.EditValue = Vm.DefaultSettings.adjno;
            }
        }


        #endregion

        #region Radio button
        /// <summary>
        /// One handler serves all three radio buttons, told apart by the CommandParameter strings
        /// "Receipt", "Payment" and "Journal". It acts only when the sender has just become
        /// checked. It refreshes the data first, then sets the background colour, the group header,
        /// the row heights, which grid is shown and the ledger label.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = sender as RadioButton;
            if (rBtn?.CommandParameter != null && rBtn.CommandParameter.ToString() == "Receipt")
            {
                if (rBtn.IsChecked != null && rBtn.IsChecked.Value)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.Transparent;
                    if (grpName != null) grpName.Header = LocalResources.LabelResources.Receipt + " " + LocalResources.LabelResources.Details;
                    // Receipt and payment show the To row at 30 and the particulars row at 50.
                    // Journal sets both to height 0.
                    if (rowTo != null) rowTo.Height = new GridLength(30);
                    if (rowParticular != null) rowParticular.Height = new GridLength(50);
                    if (grdJournal != null) grdJournal.Visibility = Visibility.Hidden;
                    if (grdVoucher != null) grdVoucher.Visibility = Visibility.Visible;
                    // The same label reads To for a receipt and From for a payment.
                    if (lblFromLedger != null) lblFromLedger.Content = LocalResources.LabelResources.To;
                }
            }
            if (rBtn?.CommandParameter != null && rBtn.CommandParameter.ToString() == "Payment")
            {
                if (rBtn.IsChecked != null && rBtn.IsChecked.Value)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.LightPink;
                    if (grpName != null) grpName.Header = LocalResources.LabelResources.Payment + " " + LocalResources.LabelResources.Details;
                    if (rowTo != null) rowTo.Height = new GridLength(30);
                    if (rowParticular != null) rowParticular.Height = new GridLength(50);
                    if (grdJournal != null) grdJournal.Visibility = Visibility.Hidden;
                    if (grdVoucher != null) grdVoucher.Visibility = Visibility.Visible;
                    if (lblFromLedger != null) lblFromLedger.Content = LocalResources.LabelResources.From;
                }
            }
            if (rBtn?.CommandParameter != null && rBtn.CommandParameter.ToString() == "Journal")
            {
                if (rBtn.IsChecked != null && rBtn.IsChecked.Value)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.LightBlue;
                    if (grpName != null) grpName.Header = LocalResources.LabelResources.Journal + " " + LocalResources.LabelResources.Details;
                    if (rowTo != null) rowTo.Height = new GridLength(0);
                    if (rowParticular != null) rowParticular.Height = new GridLength(0);
                    if (grdJournal != null) grdJournal.Visibility = Visibility.Visible;
                    if (grdVoucher != null) grdVoucher.Visibility = Visibility.Hidden;
                    // Journal mode puts focus on New, instead of the heads combo that
                    // refreshScreen focused, because no header head is needed there.
                    if (btnNew != null) btnNew.Focus();
                }
            }

        }

        #endregion

        #region Header

        /// <summary>
        /// Leaving the number box loads the voucher with that number for the current type. It needs
        /// the VoucherView right.
        /// </summary>
        private void txtNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Library.Utility.AccessRights.VoucherView))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string sVoucher = GetVoucherType();

            // If loadVoucher returns false, onLoad resets the page for the type instead of leaving
            // the lines half loaded.
            if (Vm != null && !Vm.loadVoucher(Convert.ToInt64(txtNumber.EditValue), sVoucher))
            {
                e.Handled = true;
                Vm.onLoad(GetVoucherType());
            }
            cmbHeadsBy.Focus();
        }
        #endregion


        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Print runs for the current type and then reloads the page data. Unlike saving, it
            // checks no rights.
            Vm.Print(GetVoucherType());
            Vm.onLoad(GetVoucherType());
        }



        /// <summary>
        /// Takes over Enter and Tab in the grids. The event is marked handled so the grid's own
        /// navigation does not run, and the open edit is posted. The handler then moves the editor
        /// to the right cell, jumps to Save, or adds a line.
        /// </summary>
        private void grdVoucher_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                e.Handled = true;
                GridControl gridControl = sender as GridControl;
                // PostEditor writes the editor's value into the bound row, so the checks below see
                // what was just typed.
                gridControl.View.PostEditor();
                var rowHandle = gridControl.View.FocusedRowHandle;
                int currentColIdx = gridControl.CurrentColumn.VisibleIndex;
                string sVoucher = GetVoucherType();
                if (Vm.Voucher.Count > 0)
                {
                    if (sVoucher == "R" || sVoucher == "P")
                    {
                        var gen = Vm.Voucher[rowHandle];
                        // A line without a head: if other lines exist, Enter moves to Save, which
                        // drops the blank line. If it is the only line, the editor reopens on it.
                        if (gen != null && gen.Head_Id == 0)
                        {
                            if (Vm.Voucher.Count > 1)
                            {
                                btnSave.Focus();
                                e.Handled = true;
                                return;
                            }

                            grdVoucher.View.FocusedRowHandle = rowHandle;
                            grdVoucher.View.ShowEditor(true);
                            return;
                        }
                        // A line with a head but a balance that is null or 0 sends the editor to
                        // the second column of the same row.
                        if (gen != null && (gen.balance == null || gen.balance == 0))
                        {
                            grdVoucher.CurrentColumn = grdVoucher.Columns[1];
                            grdVoucher.View.FocusedRowHandle = rowHandle;
                            grdVoucher.View.ShowEditor(true);
                            return;
                        }
                    }

                }


                if (Vm.Adjustment.Count > 0)
                {
                    if (sVoucher == "J")
                    {
                        var gen = Vm.Adjustment[rowHandle];

                        if (Vm.Adjustment.Count > 2)
                        {
                            // Example: three lines with a debit of 100 and credits of 60 and 40
                            // sum to 100 on both sides, so Enter goes to Save. With exactly two
                            // balanced lines this does not apply: Enter on the last column adds a
                            // blank third line, and the next Enter goes to Save.
                            if (Vm.Adjustment.Sum(s => s.credit) > 0 && Vm.Adjustment.Sum(s => s.credit) == Vm.Adjustment.Sum(s => s.debit))
                            {
                                btnSave.Focus();
                                e.Handled = true;
                                return;
                            }
                        }

                        //Check if empty record created and pressed enter it should accept user input.

                        if (gen != null)
                        {
                            // A journal line with no head keeps the editor on column 1 until a
                            // head is chosen.
                            if (gen.Head_Id == 0 && currentColIdx == 1)
                            {
                                grdJournal.CurrentColumn = grdJournal.Columns[currentColIdx];
                                grdJournal.View.FocusedRowHandle = rowHandle;
                                grdJournal.View.ShowEditor(true);
                                return;
                            }
                        }

                        // Columns 0 and 1 always move one column right. Column 2 moves right only
                        // when the row exists.
                        if (currentColIdx == 0 || currentColIdx == 1 || (currentColIdx == 2 && gen != null))
                        {
                            grdJournal.CurrentColumn = grdJournal.Columns[currentColIdx + 1];
                            grdJournal.View.FocusedRowHandle = rowHandle;
                            grdJournal.View.ShowEditor(true);
                            return;
                        }
                        // On column 3, a line whose credit plus debit is 0 keeps the editor on the
                        // same row.
                        if (currentColIdx == 3 && gen != null && (gen.credit + gen.debit == 0))
                        {
                            grdJournal.View.FocusedRowHandle = rowHandle;
                            grdJournal.View.ShowEditor(true);
                            return;
                        }
                    }
                }
                gridControl = null;
                // Every case not stopped above ends here. That includes a receipt or payment line
                // with a head and a nonzero balance, and a journal line completed on column 3.
                AddNewItem();
            }
        }

        private void cmbHeadsBy_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in an empty heads combo is swallowed, so focus does not move on without a
                // head.
                if (cmbHeadsBy.Text == null || cmbHeadsBy.Text.Length == 0)
                    e.Handled = true;
            }

        }

        /// <summary>
        /// When the current column is the one named "balance" and the line's head is bill-by-bill
        /// in the trade debtor or trade creditor group, the head's open bills are loaded and shown
        /// in the CustomerTransaction dialog.
        /// </summary>
        private void grdVoucher_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {

            if (grdVoucher.CurrentColumn.Name == "balance")
            {
                General_Ledger gen = grdVoucher.SelectedItem as General_Ledger;
                Heads selectedHead = Vm.HeadsColl.Where(s => gen != null && s.Id == gen.Head_Id).FirstOrDefault();
                if (gen != null && gen.Head_Id != null && selectedHead != null && selectedHead.Balance_bybill == true)
                {


                    if (selectedHead.Group_Id == Library.Utility.Instance.TradeDebtor ||
                        selectedHead.Group_Id == Library.Utility.Instance.TradeCreditor)
                    {
                        // A filter fragment passed with the bill query. It normally keeps only
                        // rows whose nil_balance is 0 or null. While Delete is enabled, it also
                        // keeps rows with nil_balance 1.
                        string strNil = " and ifnull(nil_balance,0)=0 ";
                        if (Vm.isDeleteBtnEnable)
                        {
                            strNil = " and (ifnull(nil_balance,0)=0 or ifnull(nil_balance,0)=1 ) ";
                        }

                        string vouType = "";
                        // The bill type depends on the head's group and the voucher. For debtors
                        // it is "S", or "C" when paying. For creditors it is "P", or "R" when
                        // receiving.
                        if (selectedHead.Group_Id == Library.Utility.Instance.TradeDebtor)
                        {
                            vouType = "S";
                            if (GetVoucherType() == "P")
                                vouType = "C";
                        }
                        if (selectedHead.Group_Id == Library.Utility.Instance.TradeCreditor)
                        {
                            vouType = "P";
                            if (GetVoucherType() == "R")
                                vouType = "R";
                        }
                        // getCustomer sets SelectedCustomer, which the bill query below reads.
                        Vm.getCustomer(gen.Head_Id.GetValueOrDefault(0));
                        // Bills are fetched only while the line has none, then kept on the line,
                        // so the dialog opens again with the amounts already entered. The type
                        // code is wrapped in single quotes to form a literal for the query.
                        if (gen.Customer_Transaction == null || gen.Customer_Transaction.Count == 0)
                            gen.Customer_Transaction = InventoryPlus.Helpers.GalneVexFunc.getCustomerTranBalance(Vm.SelectedCustomer, "'" + vouType + "'", strNil).ToObservableCollection<Invoice_BillWise_payment>();

                        if (gen.Customer_Transaction != null && gen.Customer_Transaction.Count > 0)
                        {

                            // The dialog gets the line's balance as AmountVRA, with 0 for null,
                            // and the line's own collection object. Whatever the modal dialog
                            // changes in that collection therefore stays on the line.
                            var CustomerTransactionWindow = new CustomerTransaction { AmountVRA = gen.balance.GetValueOrDefault(0), Customer_Transaction = gen.Customer_Transaction };
                            CustomerTransactionWindow.grdTransaction.ItemsSource = gen.Customer_Transaction;
                            CustomerTransactionWindow.ShowDialog();

                            var amt = CustomerTransactionWindow.Customer_Transaction.Sum(s => s.paid);
                        }
                    }
                }

            }
        }

        private void TableView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
    }
}
