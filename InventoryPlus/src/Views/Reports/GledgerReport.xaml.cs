/*
 * Shows a general ledger report in a DevExpress grid and lets the user open the voucher, purchase
 * or sale behind any row. On first load the page sets the date range and party list, and adds
 * debit and credit totals to the grid. Extract asks the view model for ledger rows by whichever
 * filter checkbox is set (all ledgers, selected ledgers, selected groups or one party), then
 * GledgerGridBind lays out the grid in detail or balance-only mode. CheckBox_Checked keeps the
 * four filters mutually exclusive. Button_Click opens the head or group selection dialogs, or
 * builds an RDLC print preview from the same transaction list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Reflection;
using System.IO;
using Microsoft.Reporting.WinForms;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;
using System.Windows.Markup;
using System.Threading;
using System.Globalization;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for GledgerReport.xaml
    /// </summary>
    public partial class GledgerReport : System.Windows.Controls.Page
    {
        /// <summary>
        /// One static logger shared by all instances; here it only traces which purchase is being
        /// opened from the ledger.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Setup that reads the view model waits for Loaded, because Vm comes from DataContext.
        /// </summary>
        public GledgerReport()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(GledgerReport_Loaded);
        }

        void GledgerReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler makes setup run once. A page shown again after navigation
            // would otherwise reset the dates and add a second pair of debit and credit summaries.
            this.Loaded -= GledgerReport_Loaded;
            // Makes the page's bindings and date displays follow the current thread culture, not
            // the XAML default.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // From date defaults to the first of the login month. A login date of 15 March gives 1
            // March. Both pickers are capped at the financial year end, but only the from date has
            // a lower bound.
            txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
            txtFromDate.MinValue = Utility.Instance.FyearStart;
            txtFromDate.MaxValue = Utility.Instance.FyearEnd;
            txtToDate.MaxValue = Utility.Instance.FyearEnd;
            txtToDate.DateTime = (Utility.Instance.LoginDate);

            // Starts with an empty list so the grid, the print preview and the row count check
            // have a collection before the first extract.
            Vm.TransactionsColl = new List<DataSet.General_Ledger>();


            // Any exception while binding the party list is ignored, and the combo is left without
            // items.
            try
            {
                cmbParty.ItemsSource = Vm.HeadsColl;

            }
            catch (Exception)
            {
            }

            // Rows are ordered by Id, and debit and credit sums are added as grid total summaries.
            this.grdledger.SortBy(this.grdledger.Columns["Id"]);
            grdledger.TotalSummary.Add((DevExpress.Data.SummaryItemType.Sum), "debit");
            grdledger.TotalSummary.Add((DevExpress.Data.SummaryItemType.Sum), "credit");

        }



        /// <summary>
        /// Casts DataContext on each access, so it is null when no DataContext is set and throws if
        /// the context has another type.
        /// </summary>
        public GeneralLedgerViewModel Vm { get { return (GeneralLedgerViewModel)this.DataContext; } }


        /// <summary>
        /// Each of the four filter checks is tested on its own. If none is checked, no query runs
        /// and the grid is rebound to whatever TransactionsColl already holds.
        /// </summary>
        private void Extract()
        {

            UiServices.SetBusyState();

            string SelectedCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            // Switches an ar-SA session to en-GB while the ledger is queried, and restores ar-SA
            // after the grid data is fetched, also when the party filter returns early below.
            if (SelectedCulture == "ar-SA")
            { UiServices.SetCulture("en-GB"); }

            if (chkAllLedger.IsChecked.Value)
            {
                // Passes every head id, whether or not it is flagged as selected.
                Vm.GetAllLedgersDetails(Vm.HeadsColl.Select(s => s.Id), txtFromDate.DateTime, txtToDate.DateTime);
            }

            if (chkAllFilterByLedger.IsChecked.Value)
            {
                // Passes only heads whose IsSelected flag is set. The BtnLedger dialog is bound to
                // the same HeadsColl objects.
                Vm.GetAllLedgersDetails(Vm.HeadsColl.Where(s => s.IsSelected).Select(s => s.Id), txtFromDate.DateTime, txtToDate.DateTime);
            }

            if (chkFilterByGroup.IsChecked.Value)
            {
                // Joins heads to groups and keeps the ids of heads whose group is selected. If
                // group 3 is selected and holds heads 10 and 11, the list is [10, 11].
                var list = (from h in Vm.HeadsColl
                            join g in Vm.GroupColl on h.Group_Id equals g.Id
                            select new { h, g }).Where(c => c.g.IsSelected).Select(c => c.h.Id).ToArray();

                Vm.GetAllLedgersDetails(list, txtFromDate.DateTime, txtToDate.DateTime);
                // Fills Group_Name on each row after the query so the grid can group by it.
                // FirstOrDefault yields null, and the property read throws, when a row's Group_Id
                // is not in GroupColl.
                Vm.TransactionsColl.ForEach(s =>
                {
                    s.Group_Name = Vm.GroupColl.Where(grp => grp.Id == s.Group_Id).FirstOrDefault().Group_Name;

                });
            }

            if (chkFilterByParty.IsChecked.Value)
            {
                //if null return
                if (cmbParty.SelectedItem == null)
                {
                    if (SelectedCulture == "ar-SA")
                    { UiServices.SetCulture(SelectedCulture); }
                    return;
                }

                List<long> PartyList = new List<long>();
                // The party combo's EditValue is taken as the head id and sent as a one-element
                // list.
                PartyList.Add(Convert.ToInt64(cmbParty.EditValue));
                Vm.GetAllLedgersDetails(PartyList.ToArray(), txtFromDate.DateTime, txtToDate.DateTime);
            }

            // Restores ar-SA before binding, so the grid formats its values in the user's culture.
            if (SelectedCulture == "ar-SA")
            { UiServices.SetCulture(SelectedCulture); }
            GledgerGridBind();
        }

        /// <summary>
        /// Has two layouts. Detail mode shows date, particular, vrano and transactionType, grouped
        /// under each Head. Balance-only mode hides those columns and shows Head as a plain column.
        /// </summary>
        private void GledgerGridBind()
        {
            grdledger.ItemsSource = Vm.TransactionsColl;
            grdledger.Columns["Group_Name"].Visible = false;
            grdledger.Columns["Head"].Visible = false;

            grdledger.Columns["date"].Visible = true;
            grdledger.Columns["particular"].Visible = true;
            grdledger.Columns["vrano"].Visible = true;
            grdledger.Columns["transactionType"].Visible = true;

            grdledger.Columns["Id"].Visible = false;

            // In detail mode the Head column stays hidden as a column, but its values appear as
            // group rows.
            if (!Vm.ShowOnlyBalance)
            {

                grdledger.GroupBy(grdledger.Columns["Head"]);
            }
            else
            {

                grdledger.Columns["Group_Name"].Visible = false;
                grdledger.Columns["Head"].Visible = true;

                grdledger.Columns["date"].Visible = false;
                grdledger.Columns["particular"].Visible = false;
                grdledger.Columns["vrano"].Visible = false;
                grdledger.Columns["transactionType"].Visible = false;

                grdledger.Columns["Id"].Visible = false;


                grdledger.ItemsSource = Vm.TransactionsColl;
            }
            // With the group filter in detail mode, rows are grouped by Group_Name, then Head,
            // then sorted by Head.
            if (chkFilterByGroup.IsChecked.Value && !Vm.ShowOnlyBalance)
            {
                grdledger.GroupBy(grdledger.Columns["Group_Name"]);
                grdledger.GroupBy(grdledger.Columns["Head"]);
                grdledger.SortBy(grdledger.Columns["Head"]);
            }


            // Printing is allowed only when the last extract returned at least one row.
            if (Vm.TransactionsColl.Count > 0)
                btnPrint.IsEnabled = true;
            else
                btnPrint.IsEnabled = false;
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            Extract();
        }

        /// <summary>
        /// The IsLoaded check ignores Checked events raised while XAML initialises. Each checkbox
        /// must carry a CommandParameter. Clearing the others does not raise Checked again, so this
        /// handler does not recurse.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded == false) return;
            var chk = sender as CheckBox;
            var cmd = (sender as CheckBox).CommandParameter.ToString();
            if (cmd == "AllLedger")
            {

                chkAllFilterByLedger.IsChecked = false;
                chkFilterByGroup.IsChecked = false;
                chkFilterByParty.IsChecked = false;

            }

            if (chk.CommandParameter.ToString() == "SelectedLedger")
            {
                chkAllLedger.IsChecked = false;
                chkFilterByGroup.IsChecked = false;
                chkFilterByParty.IsChecked = false;
            }

            if (chk.CommandParameter.ToString() == "AllGroup")
            {
                chkAllLedger.IsChecked = false;
                chkAllFilterByLedger.IsChecked = false;
                chkFilterByParty.IsChecked = false;
            }

            if (chk.CommandParameter.ToString() == "AllParty")
            {
                chkAllLedger.IsChecked = false;
                chkAllFilterByLedger.IsChecked = false;
                chkFilterByGroup.IsChecked = false;
            }
        }

        /// <summary>
        /// Chooses the action from the button's CommandParameter, which must not be null.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var cmd = (sender as Button).CommandParameter.ToString();
            if (cmd == "BtnLedger")
            {
                // The modal dialog shows only the heads grid, bound to the shared HeadsColl.
                GLedgerSelect Hds = new GLedgerSelect();
                Hds.IsHead = true;
                Hds.grdHeads.Visibility = Visibility.Visible;
                Hds.grdGroup.Visibility = Visibility.Collapsed;
                Hds.grdHeads.ItemsSource = Vm.HeadsColl;
                Hds.ShowDialog();
                // Checking the box raises CheckBox_Checked, which clears the other filters. The
                // reconcile panel is then hidden and the grid shown.
                chkAllFilterByLedger.IsChecked = true;
                btnReconsile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;

            }
            if (btn.CommandParameter.ToString() == "BtnGroup")
            {
                // Same flow as the ledger dialog, but with the groups grid bound to GroupColl, so
                // Extract reads the group IsSelected flags.
                GLedgerSelect Hds = new GLedgerSelect();
                Hds.grdGroup.Visibility = Visibility.Visible;
                Hds.grdHeads.Visibility = Visibility.Collapsed;
                Hds.grdGroup.ItemsSource = Vm.GroupColl;
                Hds.ShowDialog();
                chkFilterByGroup.IsChecked = true;
                btnReconsile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;
            }
            if (btn.CommandParameter.ToString() == "BtnPrint_preview")
            {
                UiServices.SetBusyState();
                PrintPreview PrintPreview = new PrintPreview();
                PrintPreview.WinHost.Visibility = Visibility.Visible;
                // Passes the current culture tag to the report as pReportCulture.
                ReportParameter param = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

                Stream ss;


                // For the detail report, a rptGledger.rdlc file in the Reports folder under the
                // startup path is used ahead of the embedded resource. The balance report is
                // always read from the embedded resource.
                if (!Vm.ShowOnlyBalance)
                {
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports" + "\\rptGledger.rdlc"))
                        ss = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports" + "\\rptGledger.rdlc");
                    else
                        ss = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptGledger.rdlc");
                }
                else
                {
                    ss = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptGledgerBalance.rdlc");
                }
                // The definition is translated before loading, and parameters are set only after
                // LoadReportDefinition, because ReportViewer needs the definition in place to
                // accept them.
                ss = RdlcReportHelper.TranslateReport(ss);
                PrintPreview.reportViewer.LocalReport.LoadReportDefinition(ss);
                PrintPreview.reportViewer.LocalReport.SetParameters(new ReportParameter[] { param });

                // The company settings are wrapped in a one-item list. dsCompany and
                // dsTransactions must match the dataset names in the RDLC.
                List<Business.Entities.Entities.company> coll = new List<Business.Entities.Entities.company>();
                coll.Add(Utility.Instance.CompanySettings);

                PrintPreview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", coll));

                PrintPreview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsTransactions", Vm.TransactionsColl));


                PrintPreview.reportViewer.RefreshReport();

                // Opens modally, so control returns here only after the preview closes.
                PrintPreview.ShowDialog();
            }
        }

        private void grdledger_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenLedger();
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // Uses the page's Parent as owner, so the cast requires the page to sit directly in a
            // Window.
            UiServices.GridViewPreview(grdledger, (Window)this.Parent);
        }

        private void cmbParty_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Choosing a party switches to the party filter, and through CheckBox_Checked clears
            // the other filters.
            chkFilterByParty.IsChecked = true;

            // Choosing a party outside group 19, or clearing the choice, hides the reconcile panel
            // and shows the ledger grid again.
            if ((cmbParty.SelectedItem as Business.Entities.Entities.Heads)?.Group_Id != 19)
            {
                btnReconsile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;
            }
        }

        private void grdledger_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OpenLedger();
            }
        }

        /// <summary>
        /// Opens the source of the selected row by vratype. R, P and J open Voucher. IP and IR open
        /// Purchase. S and C open a sales popup. Any other type, or a selection that is not a
        /// General_Ledger row, does nothing.
        /// </summary>
        private void OpenLedger()
        {
            if (grdledger.SelectedItem != null)
            {
                if (grdledger.SelectedItem is DataSet.General_Ledger)
                {
                    var SelectedItem = grdledger.SelectedItem as DataSet.General_Ledger;
                    if (SelectedItem.vratype == "R" || SelectedItem.vratype == "P" || SelectedItem.vratype == "J")
                    {
                        Voucher Voucher = new Voucher();
                        // Filling the form waits for the target page's Loaded, when its controls
                        // and view model are ready. Convert.ToInt32 throws if vrano is not
                        // numeric.
                        Voucher.Loaded += (o, i) =>
                        {
                            if (SelectedItem.vratype == "R")
                                Voucher.rbtnReceipt.IsChecked = true;
                            if (SelectedItem.vratype == "P")
                                Voucher.rbtnPayment.IsChecked = true;
                            if (SelectedItem.vratype == "J")
                                Voucher.rbtnJournal.IsChecked = true;

                            // The number box is set first, then the view model loads the voucher
                            // for that number and type.
                            Voucher.txtNumber.EditValue = Convert.ToInt32(SelectedItem.vrano);
                            Voucher.Vm.loadVoucher(Convert.ToInt32(SelectedItem.vrano), SelectedItem.vratype);
                            Voucher.cmbHeadsBy.Focus();
                        };
                        NavigationService.Navigate(Voucher);
                    }
                    if (SelectedItem.vratype == "IP" || SelectedItem.vratype == "IR")
                    {
                        Purchase Purchase = new Purchase();
                        Purchase.Loaded += (o, i) =>
                        {
                            // IP maps to purchase type "P" and IR to "R". Each also checks the
                            // matching radio button.
                            string type = "P";
                            if (SelectedItem.vratype == "IP")
                            {
                                type = "P";
                                Purchase.rbtnPurchase.IsChecked = true;
                            }
                            if (SelectedItem.vratype == "IR")
                            {
                                type = "R";
                                Purchase.rbtnPurchaseReturn.IsChecked = true;
                            }


                            _logger.Trace(String.Format("OpenInvoice purchase_no = {0},bill_dt ={1} ", SelectedItem.vrano, SelectedItem.date));
                            // FirstOrDefault throws on .Id when the entry's head is missing from
                            // TraderColl. date.Value throws when the entry has no date.
                            Purchase.Vm.SelectedPurchaseHeader.Head_Id = Purchase.Vm.TraderColl.Where(s => s.Id == SelectedItem.Head_Id).FirstOrDefault().Id;
                            // Sets the header's date, type and bill number before LoadPurchase,
                            // which runs after the header is filled.
                            Purchase.Vm.SelectedPurchaseHeader.bill_dt = SelectedItem.date.Value.Date;
                            Purchase.Vm.SelectedPurchaseHeader.type = type;
                            Purchase.Vm.SelectedPurchaseHeader.bill_no = SelectedItem.vrano;
                            Purchase.txtInvDate.DateTime = SelectedItem.date.Value.Date;
                            Purchase.Vm.PurchaseType = type;
                            Purchase.LoadPurchase();
                            Purchase.txtRefNo.Focus();
                        };
                        NavigationService.Navigate(Purchase);
                    }
                    if (SelectedItem.vratype == "S" || SelectedItem.vratype == "C")
                    {
                        SalesEntry Sales = new SalesEntry();
                        Sales.Loaded += (o, i) =>
                        {
                            if (SelectedItem.vratype == "S")
                                Sales.Vm.SalesType = "S";
                            if (SelectedItem.vratype == "C")
                                Sales.Vm.SalesType = "C";
                            // FindSale looks up the sale by number, date and type, so a row
                            // without a date throws at date.Value.
                            Sales.Vm.FindSale(Convert.ToInt32(SelectedItem.vrano), SelectedItem.date.Value, SelectedItem.vratype);
                        };
                        // The sales page runs as a popup inside a SalesDlg sized like this page.
                        // Show is non-modal, so the ledger stays usable while the sale is open.
                        Sales.IsPopupWindow = true;
                        var GledgerReportWindow = new InventoryPlus.Views.Sales.SalesDlg();
                        GledgerReportWindow.Width = this.Width;
                        GledgerReportWindow.Height = this.Height;
                        GledgerReportWindow.Content = Sales;

                        GledgerReportWindow.Show();
                    }
                }
            }
        }
    }
}
