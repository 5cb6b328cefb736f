/*
 * A page that builds a stock summary for every item, one chosen item, or the items of one chosen
 * group, and shows it in a grid. Extract takes items from the shared item collection and asks the
 * view model in DataContext to fill its summary collection. That collection is then filtered,
 * grouped and bound to the grid. Print uses the same collection and is enabled only when it holds
 * rows, so extraction has to run first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using InventoryPlus.Library;
using Business.Entities.Entities;
using InventoryPlus.ViewModel;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for StockSummaryReport.xaml
    /// </summary>
    public partial class StockSummaryReport : Page 
    {
        
        public StockSummaryReport()
        {
            InitializeComponent();
            Loaded += StockSummaryReport_Loaded;
        }

        private void StockSummaryReport_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF formats bound values as en-US unless Language is set, so the current culture is
            // applied here for numbers and dates.
            Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // No combo selection plus the all-items option puts the page in its default mode of
            // summarizing every item.
            cmbItems.SelectedIndex = -1;
            cmbGroups.SelectedIndex = -1;
            chkAllItems.IsChecked = true;
        }

        public StockbookViewModel Vm
        {
            get
            {
                // DataContext must hold a StockbookViewModel; any other type makes this cast
                // throw.
                return (StockbookViewModel)DataContext;
            }
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            extractstock();
        }

        private void extractstock()
        {
           
            // Each ticked option triggers an extraction, and CheckBox_Checked normally keeps only
            // one ticked. In item or group mode with nothing selected, the method returns without
            // touching the grid.
            if (chkAllItems.IsChecked.Value)
            {
                UiServices.SetBusyState();
                ExtractGroupStock(Library.Utility.Instance.ItemsColl.ToList());
            }
            if (chkSelectedItem.IsChecked.Value)
            {
                UiServices.SetBusyState();
                if (cmbItems.SelectedItem == null)
                {
                    return;
                }
                // The chosen item is matched by Id in the shared collection, and that collection's
                // instance is what gets passed on.
                ExtractItemWiseStock(Library.Utility.Instance.ItemsColl.Where(s => s.Id == ((Items)cmbItems.SelectedItem).Id).FirstOrDefault());
            }
            if (chkAllGroup.IsChecked.Value)
            {
                UiServices.SetBusyState();
                if (cmbGroups.SelectedItem == null)
                {
                    return;
                }
                // Items with no group have group_Id read as 0.
                ExtractGroupStock(Library.Utility.Instance.ItemsColl.Where(s => s.group_Id.GetValueOrDefault(0) ==  ((Item_groups) cmbGroups.SelectedItem).Id).ToList());
            }
        }

        void ExtractItemWiseStock(Items Itm)
        {
            // The summary list is replaced with an empty one before the view model fills it.
            Vm.StockSummaryColl = new System.Collections.Generic.List<DataSet.Sales_Ledger>();
            Vm.GetStockSummaryReport(Itm, chkBatchwise.IsChecked.Value);
            GridStockBookGridBind();
        }

        void ExtractGroupStock(System.Collections.Generic.List<Items> Itms)
        {
            Vm.StockSummaryColl = new System.Collections.Generic.List<DataSet.Sales_Ledger>();
            Vm.GetStockSummaryReportAllItems(Itms, chkBatchwise.IsChecked.Value);
            GridStockBookGridBind();
        }

        void GridStockBookGridBind()
        {
            // By default only rows with positive quantity are kept; the include-zero option keeps
            // every row, including zero and negative quantities.
            if (chkIncludeAllZeroLedger.IsChecked.GetValueOrDefault(false))
            {
                Vm.StockSummaryColl = Vm.StockSummaryColl.ToList();
            }
            else
            {
                Vm.StockSummaryColl = Vm.StockSummaryColl.Where(s => s.qty > 0).ToList();
            }
            // The low-stock option keeps rows at or below their minimum, with a missing minimum
            // read as 0. For example, qty 5 with min 10 stays, while qty 12 with min 10 is
            // dropped.
            if(chkMinQtyStock.IsChecked.Value)
            {
                Vm.StockSummaryColl = Vm.StockSummaryColl.Where(s => s.qty <= s.min_qty.GetValueOrDefault(0)).ToList();
            }
            grdStockBook.ItemsSource = Vm.StockSummaryColl;
            // Rows are always grouped by item name, and in batchwise mode also by batch number.
            grdStockBook.GroupBy(grdStockBook.Columns["item_name"]);
            if (chkBatchwise.IsChecked.Value)
            {
                grdStockBook.GroupBy(grdStockBook.Columns["batch_no"]);
                if (chkAllGroup.IsChecked.Value)
                {
                    grdStockBook.GroupBy(grdStockBook.Columns["item_name"]);
                }
                // Columns are addressed by position, so these four indexes depend on the grid's
                // column order; they are visible only in batchwise mode.
                grdStockBook.Columns[3].Visible = true;
                grdStockBook.Columns[4].Visible = true;
                grdStockBook.Columns[7].Visible = true;
                grdStockBook.Columns[8].Visible = true;
                
            }
            else
            {
                grdStockBook.Columns[3].Visible = false;
                grdStockBook.Columns[4].Visible = false;
                grdStockBook.Columns[7].Visible = false;
                grdStockBook.Columns[8].Visible = false;
            }
            if (Vm.StockSummaryColl.Count() > 0)
                btnPrint.IsEnabled = true;
            else
                btnPrint.IsEnabled = false;

           }

        /// <summary>
        /// Ticking one mode clears the other two, so the three act as a single choice. The options
        /// are told apart by their CommandParameter, and choosing all items also clears batchwise
        /// and the group selection.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (sender as CheckBox);
            if ((sender as CheckBox).CommandParameter.ToString() == "AllItem")
            {
                chkAllGroup.IsChecked = false;
                chkSelectedItem.IsChecked = false;
                chkBatchwise.IsChecked = false;
                cmbGroups.SelectedIndex = -1;
            }
            if (chk.CommandParameter.ToString() == "SelectedItem")
            {
                chkAllGroup.IsChecked = false;
                chkAllItems.IsChecked = false;
            }
            if (chk.CommandParameter.ToString() == "AllGroup")
            {
                chkSelectedItem.IsChecked = false;
                chkAllItems.IsChecked = false;
            }
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // The page's Parent is cast to Window, so hosting the page in anything else makes this
            // throw.
            UiServices.GridViewPreview(grdStockBook, (Window)Parent);
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
                    PrintPreview view = new PrintPreview();
                    view.WinHost.Visibility = Visibility.Visible;

                    Microsoft.Reporting.WinForms.ReportParameter pReportCulture = new Microsoft.Reporting.WinForms.ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
                    
                    Stream rep;
                    // A definition file in the Reports folder under the start-up path takes
                    // precedence; the copy embedded in this assembly is used only when that file
                    // is absent.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookSummary.rdlc"))
                    {
                        rep = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookSummary.rdlc");
                    }
                    else
                    {
                        rep = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptStockBookSummary.rdlc");
                    }
                    // The definition that gets loaded is whatever TranslateReport returns for this
                    // stream.
                    rep = RdlcReportHelper.TranslateReport(rep);
                    view.reportViewer.LocalReport.LoadReportDefinition(rep);
                    view.reportViewer.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { pReportCulture });
                    // The report gets two data sources: dsCompany with the company settings as its
                    // single row, and dsStock_List with the current filtered summary.
                    view.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", new System.Collections.Generic.List<company>() { Library.Utility.Instance.CompanySettings }));
                    view.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsStock_List", Vm.StockSummaryColl));
                    view.reportViewer.RefreshReport();
                    view.reportViewer.Refresh();
                    view.ShowDialog();

        }

        private void cmbItems_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (cmbItems.SelectedItem == null)
            {
                return;
            }
            // Batchwise is ticked when the item's stock_type in the view model's collection is 2,
            // and cleared otherwise.
            if (Vm.ItemsColl.Where(si => si.Id == ((Items)cmbItems.SelectedItem).Id).FirstOrDefault().stock_type == 2)
                chkBatchwise.IsChecked = true;
            else
                chkBatchwise.IsChecked = false;
        }

        private void cmbGroups_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (cmbGroups.SelectedItem != null)
            {
                // The same stock_type rule, applied to the chosen group.
                if (Vm.ItemGroupsColl.Where(s => s.Id == ((Item_groups)cmbGroups.SelectedItem).Id).FirstOrDefault().stock_type == 2)
                    chkBatchwise.IsChecked = true;
                else
                    chkBatchwise.IsChecked = false;
            }
        }
    }
}
