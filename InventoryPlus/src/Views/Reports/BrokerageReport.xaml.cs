/*
 * Lets the user choose a date range and which kinds of sale to include, loads the brokerage rows
 * for that choice through a GeneralLedgerViewModel, and shows them in a summary or a detailed
 * grid, which can be previewed for export or printed as an RDLC report. The Loaded handler creates
 * Vm and sets the date limits, so Vm is null until the page has loaded. ExtractReport turns the
 * check boxes into a where-clause and asks Vm to fill BrokerageRepoColl. That same collection
 * feeds whichever grid is shown and the printed report. Printing is only enabled once an extract
 * has run.
 */
namespace InventoryPlus.Views.Reports
{
    using System.Windows.Controls;
    using System.Windows;
    using Microsoft.Reporting.WinForms;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Business.Entities.Entities;
    using System.Windows.Markup;
    using System.Globalization;
    using InventoryPlus.Library;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// Interaction logic for BrokerageReport.xaml
    /// </summary>
    public partial class BrokerageReport : Page
    {
        #region Constructor
        public BrokerageReport()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(BrokerageReport_Loaded);
        }

        void BrokerageReport_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // The From date defaults to the first day of the login month: a login date on the 17th
            // gives the 1st of that month, while the To date takes the login date itself.
            txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
            txtToDate.DateTime = Utility.Instance.LoginDate;
            Vm = new ViewModel.GeneralLedgerViewModel();
            this.DataContext = Vm;
            // Both grids show a footer total of the TotalAmount column.
            grdReportSummary.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "TotalAmount");
            grdReportDetails.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "TotalAmount");
            // Dates are held inside the financial year; the To date gets only an upper bound here.
            txtFromDate.MinValue = Utility.Instance.FyearStart;
            txtFromDate.MaxValue = Utility.Instance.FyearEnd;
            txtToDate.MaxValue = Utility.Instance.FyearEnd;
            
        }

        public ViewModel.GeneralLedgerViewModel Vm { get; set; }

        #endregion
        private void ExtractReport()
        {
            // The clause is built from the check boxes. Sales plus Return with Detailed gives "
            // sh.type = 'S' or  sh.type = 'C'". Sales plus Return with Summary gives only the 'S'
            // part. With neither box checked an empty string is passed on.
            string wherecond = "";
            if (chkSales_Ledger.IsChecked.GetValueOrDefault(false))
            {
                wherecond = " sh.type = 'S'";
            }
            // && binds tighter than ||, so this reads (Return and Detailed) or (Return and Summary
            // and not Sales).
            if (chkSales_Return.IsChecked.GetValueOrDefault(false) && chkDetailedReport.IsChecked.GetValueOrDefault(false) || (chkSales_Return.IsChecked.GetValueOrDefault(false) && chkSummaryReport.IsChecked.GetValueOrDefault(false) && !chkSales_Ledger.IsChecked.GetValueOrDefault(false)))
            {
                if (wherecond != "")
                    wherecond += " or ";
                wherecond += " sh.type = 'C'";
            }

            // A detailed report for one party needs the broker chosen.
            if (chkDetailedReport.IsChecked.GetValueOrDefault(false))
            {
                if (chkPartyWise.IsChecked.GetValueOrDefault(false))
                {
                    // An Id of 0 counts the same as no selection, and the method stops before any
                    // load.
                    if (Vm.SelectedBrokerage == null || Vm.SelectedBrokerage.Id == 0)
                    {
                        MessageBox.Show(LocalResources.MessageResources.Select_Party, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
            }

            UiServices.SetBusyState();
            // Vm reloads BrokerageRepoColl from the dates, the clause and the Detailed and All
            // flags; both grids and the print path read that collection afterwards.
            Vm.GetAllBrokerageReports(txtFromDate.DateTime, txtToDate.DateTime, wherecond, chkDetailedReport.IsChecked.GetValueOrDefault(false), chkAllReport.IsChecked.GetValueOrDefault(false));
            // Only one grid is visible at a time.
            if (chkSummaryReport.IsChecked.GetValueOrDefault())
            {
                grdReportSummary.Visibility = Visibility.Visible;
                grdReportDetails.Visibility = Visibility.Collapsed;
                // The choice follows the Summary box, so the details grid is used whenever Summary
                // is unchecked, whatever the Detailed box says.
                ExtractSummaryReport();
            }
            else
            {
                grdReportSummary.Visibility = Visibility.Collapsed;
                grdReportDetails.Visibility = Visibility.Visible;
                ExtractDetailedReport();
            }
            btnPrint.IsEnabled = true;
        }

        private void ExtractDetailedReport()
        {
            // Rows are grouped by name for a detailed report that is not party-wise; every other
            // case, including a non-detailed one, groups by type.
            grdReportDetails.ItemsSource = Vm.BrokerageRepoColl;
            if (chkDetailedReport.IsChecked.GetValueOrDefault(false))
            {
                if (!chkPartyWise.IsChecked.GetValueOrDefault(false))
                {
                    grdReportDetails.GroupBy(grdReportDetails.Columns["name"]);
                    return;
                }
            }
            grdReportDetails.GroupBy(grdReportDetails.Columns["type"]);
        }

        private void ExtractSummaryReport()
        {
            grdReportSummary.ItemsSource = Vm.BrokerageRepoColl;
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            ExtractReport();
        }

        /// <summary>
        /// Export previews the grid that Summary or Detailed shows.
        /// </summary>
        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // The grid is chosen by the Detailed box, while ExtractReport chooses by the Summary
            // box. This assumes the page's Parent is a Window, or the cast throws.
            if (!chkDetailedReport.IsChecked.GetValueOrDefault(false))
            {
                UiServices.GridViewPreview(grdReportSummary, (Window)this.Parent);
            }
            else
            {
                UiServices.GridViewPreview(grdReportDetails, (Window)this.Parent);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            // The detailed layout is used only when Detailed is checked.
            string reportName = "rptBrokerageSummary.rdlc";
            PrintPreview rpt = new PrintPreview();
            rpt.WinHost.Visibility = Visibility.Visible;
            if (chkDetailedReport.IsChecked.GetValueOrDefault(false))
            {
                reportName = "rptBrokerageDetailedReport.rdlc";
            }

            // The report receives the current culture tag as its pReportCulture parameter.
            ReportParameter culture = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            Stream stream = null;
            // A copy in the Reports folder beside the executable takes precedence over the report
            // embedded in the assembly.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\" + reportName))
                stream = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\" + reportName);
            else
                stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports." + reportName);

            // The definition is run through TranslateReport before LoadReportDefinition reads the
            // stream.
            stream = RdlcReportHelper.TranslateReport(stream);
            rpt.reportViewer.LocalReport.LoadReportDefinition(stream);
            rpt.reportViewer.LocalReport.SetParameters(new ReportParameter[] { culture });

            // The sources are cleared first so that a reused viewer cannot keep an older set. The
            // names dsCompany and dsBrokerage have to match the datasets in the RDLC file.
            rpt.reportViewer.LocalReport.DataSources.Clear();

            // The single company record is wrapped in a one-item list, because a report data
            // source takes a collection.
            rpt.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Utility.Instance.CompanySettings }));
            rpt.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsBrokerage", Vm.BrokerageRepoColl));
            rpt.reportViewer.RefreshReport(); 
            rpt.reportViewer.LocalReport.Refresh();
            // ShowDialog blocks until the preview window is closed.
            rpt.ShowDialog();
        }
    }
}
