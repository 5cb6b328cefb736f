/*
 * Builds a stock book page that lists stock movement per item over a date range and prints it as
 * an RDLC report. Loading sets default dates within the financial year, creates the view model and
 * adds footer sums. Extract chooses between all items, one item and one group from whichever mode
 * checkbox is on, refills the view model's Items_StockReportsColl, then rebinds the grid. Print
 * copies those rows in group order into a local report, adding a per-item subreport when the
 * detailed option is checked. Double-click or Enter on a row opens the monthly report for that
 * row's Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using Common.Utilities;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using GalaSoft.MvvmLight.Messaging;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Microsoft.Reporting.WinForms;
using DataGrid = DevExpress.Xpf.Grid.DataControlBase;
using System.Windows.Markup;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for StockbookReport.xaml
    /// </summary>
    public partial class StockbookReport
    {
        /// <summary>
        /// Guards AddRange on the shared result list while the parallel extraction workers in
        /// ExtractItemByGroupStock and ExtractAllItemsStock append to it.
        /// </summary>
        private readonly object _stockReportsLock = new object();

        public StockbookReport()
        {
            InitializeComponent();
            Loaded += StockbookReport_Loaded;
        }

        private void StockbookReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the setup below runs once even if Loaded is raised again, for
            // example after navigating back; otherwise the summaries would be added twice.
            Loaded -= StockbookReport_Loaded;
            // WPF formats bound dates and numbers as en-US unless Language is set, so this makes
            // the page use the current culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            // Defaults to the first day of the login date's month, so a login date on the 15th
            // gives a range from the 1st to the 15th.
            txtFromDate.DateTime = new DateTime(Library.Utility.Instance.LoginDate.Year,Library.Utility.Instance.LoginDate.Month , 1);
            txtToDate.DateTime = Library.Utility.Instance.LoginDate;
            Vm = new StockbookViewModel();
            DataContext = Vm;
            cmbItems.SelectedIndex = 0;
            cmbGroups.SelectedIndex = 0;
            chkAllItem.IsChecked = true;
            txtFromDate.MinValue = Library.Utility.Instance.FyearStart;
            txtFromDate.MaxValue = Library.Utility.Instance.FyearEnd;
            txtToDate.MaxValue = Library.Utility.Instance.FyearEnd;
            
            
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_Purchase");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_PurchaseReturn");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_Sales");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_SalesReturn");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_Purchase");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_PurchaseReturn");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_Sales");
            grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_SalesReturn");

        }

        public StockbookViewModel Vm { get; set; }

        /// <summary>
        /// Applies a layout that depends on the mode: all items are sorted by item and grouped by
        /// group, while a single item is grouped by item and ordered by date. Neither branch
        /// applies in group mode, so the grid keeps whatever sorting and grouping it already had.
        /// </summary>
        private void GridStockBookGridBind()
        {
            grdStockBook.ItemsSource = Vm.Items_StockReportsColl;
            if (chkAllItem.IsChecked.Value)
            {
                 grdStockBook.SortBy(grdStockBook.Columns["Item"]);
                 grdStockBook.GroupBy(grdStockBook.Columns["Group"]);
                 // In this mode the group appears as a group row, so its column and the date
                 // column are hidden.
                 grdStockBook.Columns["fromDate"].Visible = false;
                 grdStockBook.Columns["Group"].Visible = false;
            }
            if (chkSelectedItem.IsChecked.Value)
            {
                 grdStockBook.GroupBy(grdStockBook.Columns["Item"]);
                 grdStockBook.SortBy(grdStockBook.Columns["fromDate"]);
                grdStockBook.Columns["fromDate"].Visible = true;
                grdStockBook.Columns["fromDate"].VisibleIndex = 0;
                grdStockBook.Columns["Group"].Visible = false;
            }
            // Printing works from the same collection, so it is enabled only when extraction
            // returned rows.
            if (Vm.Items_StockReportsColl.Count > 0)
                btnPrint.IsEnabled = true;
            else
                btnPrint.IsEnabled = false;

        }

        /// <summary>
        /// At most one branch should run because CheckBox_Checked keeps the three modes exclusive.
        /// If no mode is checked, nothing is extracted and the grid is unchanged.
        /// </summary>
        private void extractstock()
        {
            if (chkAllItem.IsChecked.Value)
            {
                UiServices.SetBusyState();               
                ExtractAllItemsStock();
                
            }
            if (chkSelectedItem.IsChecked.Value)
            {
                UiServices.SetBusyState();
                if (cmbItems.EditValue == null) return;
                // Finds the selected item by Id in the cached item list. If no item matches, null
                // is passed on to the view model.
                ExtractItemWiseStock(Library.Utility.Instance.ItemsColl.Where(s => s.Id==Convert.ToInt64(cmbItems.EditValue)).FirstOrDefault());
            }
            if (chkAllGroup.IsChecked.Value)
            {
                if (cmbGroups.EditValue == null) return;
                UiServices.SetBusyState();
                
                ExtractItemByGroupStock(Convert.ToInt64(cmbGroups.EditValue));
            }


        }
        /// <summary>
        /// Fills the view model's collection through GetItemWiseStock and does not use the parallel
        /// path.
        /// </summary>
        private void ExtractItemWiseStock(Items Itm)
        {
            var fromDate = txtFromDate.DateTime;
            var toDate = txtToDate.DateTime;
            Vm.Items_StockReportsColl=new List<Items_StockReports>();
            Vm.GetItemWiseStock(Itm, fromDate, toDate);
            GridStockBookGridBind();

        }
        private void ExtractItemByGroupStock(long gpId)
        {

            var fromDate = txtFromDate.DateTime;
            var toDate = txtToDate.DateTime;
            // Items with no group_Id are treated as group 0.
            var items = Library.Utility.Instance.ItemsColl.Where(s => s.group_Id.GetValueOrDefault() == gpId)
                .ToList();
            // A new list is assigned before the workers start, so rows from an earlier extraction
            // are not mixed in.
            Vm.Items_StockReportsColl=new List<Items_StockReports>();
            // Each element yielded by Batch(100) is passed to GetAllItemsStock on parallel
            // workers. Dispatcher.Invoke blocks until the whole ForEach finishes, so the grid
            // binds only to a complete list. Rows arrive in no fixed order, and the grid's sorting
            // supplies the order shown.
            Dispatcher.Invoke(new Action(() => Parallel.ForEach(items.Batch(100),
                    currentItem =>
                    {
                        var stock = Vm.GetAllItemsStock(currentItem, fromDate, toDate);
                        lock (_stockReportsLock)
                        {
                            Vm.Items_StockReportsColl.AddRange(stock);
                        }
                    })));

            GridStockBookGridBind();
        }
        /// <summary>
        /// Works the same way as ExtractItemByGroupStock, but over the whole cached item list
        /// instead of one group.
        /// </summary>
        private void ExtractAllItemsStock()
        {
            var fromDate = txtFromDate.DateTime;
            var toDate = txtToDate.DateTime;
            Vm.Items_StockReportsColl=new List<Items_StockReports>();
            Dispatcher.Invoke(new Action(() => Parallel.ForEach(Library.Utility.Instance.ItemsColl.Batch(100),
                currentItem =>
                {
                    var stock = Vm.GetAllItemsStock(currentItem, fromDate, toDate);
                    lock (_stockReportsLock)
                    {
                        Vm.Items_StockReportsColl.AddRange(stock);
                    }
                })));


                GridStockBookGridBind(); 
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            extractstock();
        }

        /// <summary>
        /// Makes the AllItem, SelectedItem and AllGroup checkboxes exclusive by unchecking the
        /// other two whenever one is checked, based on its CommandParameter.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var s = sender as CheckBox;
           

            if ((sender as CheckBox).CommandParameter.ToString() == "AllItem")
            {
                chkAllGroup.IsChecked = false;
                chkSelectedItem.IsChecked = false;
            }
            if (s.CommandParameter.ToString() == "SelectedItem")
            {
                chkAllGroup.IsChecked = false;
                chkAllItem.IsChecked = false;
            }

            if (s.CommandParameter.ToString() == "AllGroup")
            {
                chkAllItem.IsChecked = false;
                chkSelectedItem.IsChecked = false;
            }

        }

        private void grdStockBook_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The type check means only Items_StockReports rows open the monthly report.
            if (grdStockBook.SelectedItem != null && grdStockBook.SelectedItem is DataSet.Items_StockReports)
            {
                NavigationService.Navigate(
                   new StockMonthlyReport((grdStockBook.SelectedItem as DataSet.Items_StockReports).Id));
            }
        }

        /// <summary>
        /// Enter gives the same navigation as double-click.
        /// </summary>
        private void grdStockBook_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (grdStockBook.SelectedItem != null && grdStockBook.SelectedItem is DataSet.Items_StockReports)
                {
                    NavigationService.Navigate(
                   new StockMonthlyReport((grdStockBook.SelectedItem as DataSet.Items_StockReports).Id));
                }
            }
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            UiServices.GridViewPreview(grdStockBook, Parent as Window);
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            Stream rpt;
            var ilist = new List<Items_StockReports>();

            // Rebuilds the rows in the order of ItemsGroups, with each group's rows sorted by
            // item. Group names match after trimming and upper-casing, so "Tools " picks up rows
            // whose Group is "TOOLS". Rows whose group matches no group name are left out of the
            // printout.
            foreach (var itm in Library.Utility.Instance.ItemsGroups.Select(s => s.group_name).ToList())
            {
                ilist.AddRange(Vm.Items_StockReportsColl.OrderBy(s => s.Item).Where(s=>s.Group.Trim().ToUpper() ==itm.Trim().ToUpper()));
            }

            var preview = new PrintPreview();
            preview.WinHost.Visibility = Visibility.Visible;
       
            var r1 = new ReportParameter("pReportCulture", CultureInfo.CurrentCulture.IetfLanguageTag);
            Stream rpt1 = null;
            // For each report definition, a file under the startup folder's Reports directory
            // takes precedence; otherwise the copy embedded in the assembly is used.
            if (!chkDetailedReport.IsChecked.GetValueOrDefault())
            {
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBook.rdlc"))
                {
                   rpt= File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBook.rdlc");
                }
                else
                {
                   rpt=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptStockBook.rdlc");
                }
            }
            else
            {
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookDetailed.rdlc"))
                {
                    rpt = File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookDetailed.rdlc");
                }
                else
                {
                    rpt = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptStockBookDetailed.rdlc");
                }

                // The detailed layout needs a second definition for its per-item subreport, and
                // its data is supplied by LocalReport_SubreportProcessing.
                if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookDetailedBatch.rdlc"))
                {
                    rpt1 = File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookDetailedBatch.rdlc");
                }
                else
                {
                    rpt1 =
                        System.Reflection.Assembly.GetExecutingAssembly().
                            GetManifestResourceStream("InventoryPlus.Reports.rptStockBookDetailedBatch.rdlc");
                }
                //Report Language Translate
                rpt1 = RdlcReportHelper.TranslateReport(rpt1);
                preview.reportViewer.LocalReport.SubreportProcessing += LocalReport_SubreportProcessing;
                
            }
            
            // The translated stream replaces the original before it is loaded, so the viewer only
            // sees the result of TranslateReport.
            rpt = RdlcReportHelper.TranslateReport(rpt);
            preview.reportViewer.LocalReport.LoadReportDefinition(rpt);
            if (chkDetailedReport.IsChecked.GetValueOrDefault())
            {
                // The name given here must match the subreport name that the detailed definition
                // refers to.
                preview.reportViewer.LocalReport.LoadSubreportDefinition("rptStockBookDetailedBatch", rpt1);
            }
            preview.reportViewer.LocalReport.SetParameters(new [] { r1 });
            // Clears existing data sources first, then supplies the company header and the
            // group-ordered rows under the dataset names the RDLC expects.
            preview.reportViewer.LocalReport.DataSources.Clear();
            preview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Library.Utility.Instance.CompanySettings }));
            preview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsItemStockReports", ilist));
            preview.reportViewer.RefreshReport();
            preview.reportViewer.LocalReport.Refresh();
            
            // The preview is modal, so this handler returns only after the preview window is
            // closed.
            preview.ShowDialog();


        }

        /// <summary>
        /// Runs once for each subreport instance. The first two parameters are read as item Id and
        /// unit of measure, and the matching row's Item_Details become the subreport's data.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {

          int Item_Id = Convert.ToInt32(e.Parameters[0].Values[0]);
          int uom = Convert.ToInt32(e.Parameters[1].Values[0]);
            e.DataSources.Clear();
            e.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Library.Utility.Instance.CompanySettings }));
            // Both Id and Uom are matched because the same item can appear once for each unit of
            // measure.
            e.DataSources.Add(new ReportDataSource("Item_Details", Vm.Items_StockReportsColl.Where(s=>s.Id ==Item_Id && s.Uom ==uom).FirstOrDefault().Item_Details));
        }

        /// <summary>
        /// The detailed option is offered only when the to-date equals the login date exactly, time
        /// included. Any other date hides it and turns IncludeDetailedStock off in the view model.
        /// </summary>
        private void txtToDate_LostFocus(object sender, RoutedEventArgs e)
        {

            if (Library.Utility.Instance.LoginDate == txtToDate.DateTime)
            {
                chkDetailedReport.Visibility = Visibility.Visible;
            }
            else
            {
                Vm.IncludeDetailedStock = false;
                chkDetailedReport.Visibility = Visibility.Hidden;
            }
        }
    }
}
