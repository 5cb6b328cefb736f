/*
 * Shows an invoice-wise item report over a date range, either as item lines grouped by transaction
 * type or as per-bill totals when summary by party is checked. On first load the page limits the
 * date pickers to the financial year, sets up grid grouping and summaries, and runs an extraction
 * at once if a constructor supplied an item id. ExtractReport builds a SQL-style filter string
 * from the dates, item, party and type choices, asks the StockbookViewModel behind DataContext to
 * fill InvoiceColl or InvoiceSummaryColl, then shows and binds the matching grid. Those two
 * collections also feed the RDLC print preview and the Excel export, and a double click or Enter
 * on a row opens the underlying bill for editing.
 */
using AutoComplete;
using Common.Utilities;
using DevExpress.Xpf.Printing;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Microsoft.Reporting.WinForms;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using WinForms = System.Windows.Forms;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for InvoiceDetailsReport.xaml
    /// </summary>
    public partial class InvoiceDetailsReport : Page
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public InvoiceDetailsReport()
        {
            InitializeComponent();
            this.Loaded += InvoiceDetailsReport_Loaded;
            // The default range runs from the first day of the login date's month up to the login
            // date itself, so a login on the 17th gives the 1st to the 17th of that month.
            txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year,Utility.Instance.LoginDate.Month,1);
            txtToDate.DateTime = Utility.Instance.LoginDate;
        }

        /// <summary>
        /// Opens the report preset for one item: arg becomes Vm.SelectedItemId, and a null from or
        /// to date falls back to the current clock time rather than the login date. Vm is a cast of
        /// DataContext, so DataContext must already hold a StockbookViewModel when this runs.
        /// </summary>
        public InvoiceDetailsReport(long arg, DateTime? fromDate, DateTime? toDate)
        {
            InitializeComponent();
            Vm.SelectedItemId = arg;
            txtFromDate.DateTime = fromDate ?? DateTime.Now;
            txtToDate.DateTime = toDate ?? DateTime.Now;
            this.Loaded += InvoiceDetailsReport_Loaded;
        }

        private void InvoiceDetailsReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this setup run once per page instance; Loaded fires again when
            // the page is shown again, and the summaries and grouping below would otherwise be
            // added a second time.
            this.Loaded -= InvoiceDetailsReport_Loaded;
            // Gives the page the current culture so date editors and grid values format the same
            // way as the culture passed to the printed report.
            this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            txtFromDate.MinValue = Utility.Instance.FyearStart.Date;
            txtToDate.MaxValue = Utility.Instance.FyearEnd.Date;
            // Starts from an empty list so GridInvoiceBind below has a non-null collection to
            // count when no extraction runs.
            Vm.InvoiceColl = new List<Sales_Ledger>();
            // A positive item id, which only the second constructor sets here, ticks the item
            // filter and extracts at once; the item clause is still added only if cmbItems also
            // has a selection.
            if (Vm.SelectedItemId > 0)
            {
                chkSelectedItem.IsChecked = true; 
                ExtractReport();
            }

            // Binds the detail grid to whatever InvoiceColl now holds; with no extraction that is
            // the empty list, so printing starts disabled.
            GridInvoiceBind();
            // Runs after the bind above, so that bind used whatever custom field collections the
            // view model held before this call.
            Vm.loadCustomFields();

            // Summaries are added on the first Loaded only. The count is taken on item_name, and quantity
            // and amount are summed per type group and overall.
            grdInvoiceReport.GroupSummary.Add(DevExpress.Data.SummaryItemType.Count, "item_name");
            grdInvoiceReport.GroupSummary.Add(DevExpress.Data.SummaryItemType.Sum, "qty");
            grdInvoiceReport.GroupSummary.Add(DevExpress.Data.SummaryItemType.Sum, "totalAmount");

            grdInvoiceReport.TotalSummary.Add(DevExpress.Data.SummaryItemType.Count, "item_name");
            grdInvoiceReport.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "qty");
            grdInvoiceReport.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "totalAmount");
            // Detail rows are grouped by transaction type and ordered by bill number inside each
            // group.
            grdInvoiceReport.GroupBy(grdInvoiceReport.Columns["type"]);
            grdInvoiceReport.SortBy(grdInvoiceReport.Columns["bill_no"]);

            // The per-bill grid uses the same grouping and order but only totals net_amount, with
            // no count.
            grdInvoiceSummary.GroupBy(grdInvoiceSummary.Columns["type"]);
            grdInvoiceSummary.SortBy(grdInvoiceSummary.Columns["bill_no"]);
            grdInvoiceSummary.GroupSummary.Add(DevExpress.Data.SummaryItemType.Sum, "net_amount");
            grdInvoiceSummary.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "net_amount");




        }


        /// <summary>
        /// The page's view model, read straight from DataContext; the cast fails if DataContext
        /// holds any other type.
        /// </summary>
        public StockbookViewModel Vm
        {
            get { return (StockbookViewModel)this.DataContext; }
        }

        /// <summary>
        /// Points the detail grid at InvoiceColl and shows fld1 to fld5 only for custom fields
        /// defined for the chosen transaction kind, using each field's label as the column header.
        /// </summary>
        private void GridInvoiceBind()
        {
            grdInvoiceReport.ItemsSource = Vm.InvoiceColl;
            grdInvoiceReport.ExpandAllGroups();

            // Printing is allowed only when there are rows, e.g. an extraction returning no lines
            // disables btnPrint.
            if (Vm.InvoiceColl.Count > 0)
            {
                btnPrint.IsEnabled = true;
            }
            else
            {
                btnPrint.IsEnabled = false;
            }

            // The free quantity column is only ever made visible here, never hidden, so with the
            // setting off it keeps the visibility it already had.
            if (Utility.Instance.DefaultSettings.enable_free_qty)
            {
                grdInvoiceReport.Columns["qty_free"].Visible = true;
            }
            // All five custom columns are hidden first so switching from purchases to sales leaves
            // no columns from the earlier kind.
            grdInvoiceReport.Columns["fld1"].Visible = false;
            grdInvoiceReport.Columns["fld2"].Visible = false;
            grdInvoiceReport.Columns["fld3"].Visible = false;
            grdInvoiceReport.Columns["fld4"].Visible = false;
            grdInvoiceReport.Columns["fld5"].Visible = false;

            // Custom field Id 1 to 5 maps to column fld1 to fld5 and any other Id is ignored; a
            // purchase detail field with Id 3 labelled Batch shows fld3 headed Batch.
            if (rbtnPurchase.IsChecked == true || rbtnPurchaseReturn.IsChecked == true)
            {
                foreach (var item in Vm.CustomfieldPurchaseDetailsColl)
                {
                    if (item.Id == 1)
                    {
                        grdInvoiceReport.Columns["fld1"].Visible = true;
                        grdInvoiceReport.Columns["fld1"].Header = item.label;
                    }
                    if (item.Id == 2)
                    {
                        grdInvoiceReport.Columns["fld2"].Visible = true;
                        grdInvoiceReport.Columns["fld2"].Header = item.label;
                    }
                    if (item.Id == 3)
                    {
                        grdInvoiceReport.Columns["fld3"].Visible = true;
                        grdInvoiceReport.Columns["fld3"].Header = item.label;
                    }
                    if (item.Id == 4)
                    {
                        grdInvoiceReport.Columns["fld4"].Visible = true;
                        grdInvoiceReport.Columns["fld4"].Header = item.label;
                    }
                    if (item.Id == 5)
                    {
                        grdInvoiceReport.Columns["fld5"].Visible = true;
                        grdInvoiceReport.Columns["fld5"].Header = item.label;
                    }
                }
            }
            // Sales and sales returns use the sales line definitions instead; when none of the
            // four type options is checked neither loop runs and all custom columns stay hidden.
            if (rbtnSales.IsChecked == true || rbtnSalesReturn.IsChecked == true)
            {
                foreach (var item in Vm.CustomfieldSalesDetailsColl)
                {
                    if (item.Id == 1)
                    {
                        grdInvoiceReport.Columns["fld1"].Visible = true;
                        grdInvoiceReport.Columns["fld1"].Header = item.label;
                    }
                    if (item.Id == 2)
                    {
                        grdInvoiceReport.Columns["fld2"].Visible = true;
                        grdInvoiceReport.Columns["fld2"].Header = item.label;
                    }
                    if (item.Id == 3)
                    {
                        grdInvoiceReport.Columns["fld3"].Visible = true;
                        grdInvoiceReport.Columns["fld3"].Header = item.label;
                    }
                    if (item.Id == 4)
                    {
                        grdInvoiceReport.Columns["fld4"].Visible = true;
                        grdInvoiceReport.Columns["fld4"].Header = item.label;
                    }
                    if (item.Id == 5)
                    {
                        grdInvoiceReport.Columns["fld5"].Visible = true;
                        grdInvoiceReport.Columns["fld5"].Header = item.label;
                    }
                }
            }
        }
        /// <summary>
        /// Same as GridInvoiceBind but for the per-bill grid, reading header-level custom field
        /// definitions rather than line-level ones.
        /// </summary>
        private void GridInvoiceSummaryBind()
        {
            grdInvoiceSummary.ItemsSource = Vm.InvoiceSummaryColl;
            grdInvoiceSummary.ExpandAllGroups();

            // Both bind methods write btnPrint, so the state follows whichever grid was bound
            // last.
            if (Vm.InvoiceSummaryColl.Count > 0)
            {
                btnPrint.IsEnabled = true;
            }
            else
            {
                btnPrint.IsEnabled = false;
            }

            // Hidden first so columns from the other transaction kind do not linger after the type
            // option changes.
            grdInvoiceSummary.Columns["fld1"].Visible = false;
            grdInvoiceSummary.Columns["fld2"].Visible = false;
            grdInvoiceSummary.Columns["fld3"].Visible = false;
            grdInvoiceSummary.Columns["fld4"].Visible = false;
            grdInvoiceSummary.Columns["fld5"].Visible = false;


            // Purchase header definitions map Id 1 to 5 onto fld1 to fld5 with the field label as
            // header; other Ids are ignored.
            if (rbtnPurchase.IsChecked == true || rbtnPurchaseReturn.IsChecked == true)
            {
                foreach (var item in Vm.CustomfieldPurchaseHeaderColl)
                {
                    if (item.Id == 1)
                    {
                        grdInvoiceSummary.Columns["fld1"].Visible = true;
                        grdInvoiceSummary.Columns["fld1"].Header = item.label;
                    }
                    if (item.Id == 2)
                    {
                        grdInvoiceSummary.Columns["fld2"].Visible = true;
                        grdInvoiceSummary.Columns["fld2"].Header = item.label;
                    }
                    if (item.Id == 3)
                    {
                        grdInvoiceSummary.Columns["fld3"].Visible = true;
                        grdInvoiceSummary.Columns["fld3"].Header = item.label;
                    }
                    if (item.Id == 4)
                    {
                        grdInvoiceSummary.Columns["fld4"].Visible = true;
                        grdInvoiceSummary.Columns["fld4"].Header = item.label;
                    }
                    if (item.Id == 5)
                    {
                        grdInvoiceSummary.Columns["fld5"].Visible = true;
                        grdInvoiceSummary.Columns["fld5"].Header = item.label;
                    }
                }
            }
            // Sales header definitions are applied the same way for sales and sales returns.
            if (rbtnSales.IsChecked == true || rbtnSalesReturn.IsChecked == true)
            {
                foreach (var item in Vm.CustomfieldSalesHeaderColl)
                {
                    if (item.Id == 1)
                    {
                        grdInvoiceSummary.Columns["fld1"].Visible = true;
                        grdInvoiceSummary.Columns["fld1"].Header = item.label;
                    }
                    if (item.Id == 2)
                    {
                        grdInvoiceSummary.Columns["fld2"].Visible = true;
                        grdInvoiceSummary.Columns["fld2"].Header = item.label;
                    }
                    if (item.Id == 3)
                    {
                        grdInvoiceSummary.Columns["fld3"].Visible = true;
                        grdInvoiceSummary.Columns["fld3"].Header = item.label;
                    }
                    if (item.Id == 4)
                    {
                        grdInvoiceSummary.Columns["fld4"].Visible = true;
                        grdInvoiceSummary.Columns["fld4"].Header = item.label;
                    }
                    if (item.Id == 5)
                    {
                        grdInvoiceSummary.Columns["fld5"].Visible = true;
                        grdInvoiceSummary.Columns["fld5"].Header = item.label;
                    }
                }
            }
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            ExtractReport();
        }

        /// <summary>
        /// Builds the filter string, loads the matching collection through the view model and
        /// switches the visible grid to the detail or per-bill view.
        /// </summary>
        private void ExtractReport()
        {
            // Shows the busy indicator while the query and binding run.
            UiServices.SetBusyState();
            // Stays All when no type option is checked, and is passed to the view model together
            // with the condition.
            string strPurchase = "All";
            string condition = " ";
            // Each {0} marker before type and bill_dt is a slot for a prefix supplied by a later
            // string.Format; rows of type O are always excluded, and both date ends are inclusive
            // because only the date parts are compared.
            condition += " {0}type != 'O' and  date({0}bill_dt)>=date('" + txtFromDate.DateTime.ConvertToDbStringDateOnly() + "') and date({0}bill_dt)<=date('" + txtToDate.DateTime.ConvertToDbStringDateOnly() + "') ";

            // The summary reads bill headers, which have no Item_Id, so it takes no item clause.
            if (chkSelectedItem.IsChecked == true && chkSummaryByParty.IsChecked != true && cmbItems.SelectedItem != null)
            {
                if (condition.Length > 0) condition += " and ";
                // Filters on the Id of the Items entity chosen in cmbItems.
                condition += string.Format(" Item_Id={0} ", ((Business.Entities.Entities.Items)cmbItems.SelectedItem).Id.ToString());
            }
            if (chkParty.IsChecked == true && cmbParty.SelectedItemValue != null)
            {
                if (condition.Length > 0) condition += " and ";
                // Filters on the Id of the Heads entity chosen as party.
                condition += string.Format(" Head_Id={0} ", ((Business.Entities.Entities.Heads)cmbParty.SelectedItemValue).Id.ToString());
            }
            // For purchases the type clause carries no marker and the string is formatted with an
            // empty prefix here, so with no item or party filter the view model gets type != 'O',
            // the two date tests on bill_dt, and type='P'.
            if (rbtnPurchase.IsChecked.Value)
            {
                strPurchase = "P";
                if (condition.Length > 0) condition += " and type='" + strPurchase + "'";
                condition = string.Format(condition, "");
            }
            // Purchase returns are handled like purchases, with type R and the markers formatted
            // away.
            if (rbtnPurchaseReturn.IsChecked.Value)
            {
                strPurchase = "R";
                if (condition.Length > 0) condition += " and type='" + strPurchase + "'";
                condition = string.Format(condition, "");
            }
            // For sales and sales returns the {0} markers are left in place, including one on the
            // added type clause, so the condition reaches the view model still holding them; the
            // All case keeps them too.
            if (rbtnSales.IsChecked.Value)
            {
                strPurchase = "S";
                if (condition.Length > 0) condition += " and {0}type='" + strPurchase + "'";
            }
            if (rbtnSalesReturn.IsChecked.Value)
            {
                strPurchase = "C";
                if (condition.Length > 0) condition += " and {0}type='" + strPurchase + "'";
            }

            // Summary by party loads per-bill totals into InvoiceSummaryColl and shows that grid;
            // otherwise item lines go into InvoiceColl.
            if (chkSummaryByParty.IsChecked == true)
            {
                Vm.GetAllInvoiceSummary(condition, strPurchase);
                grdInvoiceSummary.Visibility = Visibility.Visible;
                grdInvoiceReport.Visibility = Visibility.Collapsed;
                GridInvoiceSummaryBind();
            }
            else
            {
                Vm.GetAllInvoice(condition, strPurchase);
               
                grdInvoiceSummary.Visibility = Visibility.Collapsed;
                grdInvoiceReport.Visibility = Visibility.Visible;
                GridInvoiceBind();
            }

        }

        /// <summary>
        /// A double click on a row opens its bill.
        /// </summary>
        private void grdStockBook_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenInvoice();
        }

        /// <summary>
        /// Enter on a row opens its bill, as a double click does.
        /// </summary>
        private void grdStockBook_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OpenInvoice();
            }
        }


        /// <summary>
        /// Opens the bill behind the selected row: purchases replace this page through navigation,
        /// while sales open in a separate window, each set up once the target screen has loaded.
        /// </summary>
        private void OpenInvoice()
        {
            // Captured by the Loaded handlers below, which set it to P or R before copying it into
            // the purchase header and PurchaseType.
            string menuClicked = "";
            if ((chkSummaryByParty.IsChecked == true) && (grdInvoiceSummary.SelectedItem != null) && (grdInvoiceSummary.SelectedItem is InvoiceSummaryReport))
            {
                InvoiceSummaryReport selectedItem = (InvoiceSummaryReport)grdInvoiceSummary.SelectedItem;

                // type holds the localized display label, so it is compared against LabelResources
                // rather than a type code.
                if (selectedItem.type == LocalResources.LabelResources.Purchase || selectedItem.type == LocalResources.LabelResources.Purchase_Return)
                {
                    Purchase purchase = new Purchase();
                    // The setup waits for Loaded so the purchase page's controls and view model
                    // are in place before they are filled.
                    purchase.Loaded += (o, i) =>
                        {
                            if (selectedItem.type == LocalResources.LabelResources.Purchase)
                            {
                                menuClicked = "P";
                                purchase.rbtnPurchase.IsChecked = true;
                            }
                            if (selectedItem.type == LocalResources.LabelResources.Purchase_Return)
                            {
                                menuClicked = "R";
                                purchase.rbtnPurchaseReturn.IsChecked = true;
                            }

                            purchase.Vm.SelectedPurchaseHeader.Head_Id = selectedItem.Head_Id;
                            // The header's bill number comes from inv_no; bill_dt.Value requires
                            // the row to have a date.
                            purchase.Vm.SelectedPurchaseHeader.bill_no = selectedItem.inv_no;
                            purchase.Vm.SelectedPurchaseHeader.bill_dt = selectedItem.bill_dt.Value.Date;
                            purchase.Vm.SelectedPurchaseHeader.type = menuClicked;
                            purchase.txtInvDate.DateTime = selectedItem.bill_dt.Value.Date;
                            purchase.Vm.PurchaseType = menuClicked;
                            // LoadPurchase is called only after party, bill number, date and type
                            // are set on the header.
                            purchase.LoadPurchase();
                            purchase.txtRefNo.Focus();
                            
                        };
                    // Replaces this page in its host's navigation, so the report is left rather
                    // than kept open beside the bill.
                    NavigationService.Navigate(purchase);
                }
                if (selectedItem.type == LocalResources.LabelResources.Sales || selectedItem.type == LocalResources.LabelResources.Sales_Return)
                {
                    // Sales bills open in a SalesDlg window sized like this page and shown without
                    // blocking the report.
                    var frmSales = new InventoryPlus.Views.SalesEntry();
                    frmSales.Loaded += (o, i) =>
                        {
                            if (selectedItem.type == LocalResources.LabelResources.Sales)
                            {
                                frmSales.Vm.SalesType = "S";
                            }
                            if (selectedItem.type == LocalResources.LabelResources.Sales_Return)
                            {
                                frmSales.Vm.SalesType = "C";
                            }
                            // Looks the sale up by bill number, bill date and the S or C type set
                            // just above.
                            frmSales.Vm.FindSale(selectedItem.bill_no, selectedItem.bill_dt.Value, frmSales.Vm.SalesType);
                            
                        };
                    // Marks the entry screen as hosted in a popup before the window is shown.
                    frmSales.IsPopupWindow = true;
                    var dlg = new Sales.SalesDlg() { Width = this.Width, Height = this.Height, Content = frmSales };
                    dlg.Show();
                    // Clears the entry screen's status text once the window has been shown.
                    frmSales.lblStatusDescription.Text = "";
                }
            }
            else if ((chkSummaryByParty.IsChecked != true) && (grdInvoiceReport.SelectedItem != null) && (grdInvoiceReport.SelectedItem is Business.Entities.Entities.Sales_invoice))
            {
                // Detail rows are read as Sales_Ledger and routed to the purchase page or the
                // sales window in the same way as summary rows.
                Sales_Ledger selectedItem = (Sales_Ledger)grdInvoiceReport.SelectedItem;
                if (selectedItem.type == LocalResources.LabelResources.Purchase || selectedItem.type == LocalResources.LabelResources.Purchase_Return)
                {
                    Purchase purchase = new Purchase();
                    purchase.Loaded += (o, i) =>
                        {
                            if (selectedItem.type == LocalResources.LabelResources.Purchase)
                            {
                                menuClicked = "P";
                                purchase.rbtnPurchase.IsChecked = true;
                            }
                            if (selectedItem.type == LocalResources.LabelResources.Purchase_Return)
                            {
                                menuClicked = "R";
                                purchase.rbtnPurchaseReturn.IsChecked = true;
                            }

                            purchase.Vm.SelectedPurchaseHeader.Head_Id = selectedItem.Head_Id;
                            purchase.Vm.SelectedPurchaseHeader.bill_no = selectedItem.inv_no;
                            purchase.Vm.SelectedPurchaseHeader.bill_dt = selectedItem.bill_dt.Value.Date;
                            purchase.Vm.SelectedPurchaseHeader.type = menuClicked;
                            purchase.txtInvDate.DateTime = selectedItem.bill_dt.Value.Date;
                            purchase.Vm.PurchaseType = menuClicked;
                            purchase.LoadPurchase();
                            purchase.txtRefNo.Focus();
                            
                        };
                    NavigationService.Navigate(purchase);
                }
                if (selectedItem.type == LocalResources.LabelResources.Sales || selectedItem.type == LocalResources.LabelResources.Sales_Return)
                {
                    var frmSales = new InventoryPlus.Views.SalesEntry();
                    frmSales.Loaded += (o, i) =>
                        {
                            if (selectedItem.type == LocalResources.LabelResources.Sales)
                            {
                                frmSales.Vm.SalesType = "S";
                            }
                            if (selectedItem.type == LocalResources.LabelResources.Sales_Return)
                            {
                                frmSales.Vm.SalesType = "C";
                            }
                            frmSales.Vm.FindSale(selectedItem.bill_no, selectedItem.bill_dt.Value, frmSales.Vm.SalesType);
                            
                        };
                    frmSales.IsPopupWindow = true;
                    var dlg = new Sales.SalesDlg() { Width = this.Width, Height = this.Height, Content = frmSales };
                    dlg.Show();
                    frmSales.lblStatusDescription.Text = "";
                }
            }
        }

        /// <summary>
        /// Fills a modal RDLC preview with the company record and the rows of whichever view is
        /// active.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            PrintPreview frmReportviewer = new PrintPreview();
            frmReportviewer.WinHost.Visibility = Visibility.Visible;
            // Passes the current culture tag so the report formats values like the screen.
            var repParam = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            if (chkSummaryByParty.IsChecked == true)
            {
                System.IO.Stream reportDefinition;
                // A report file under the program's Reports folder takes precedence over the copy
                // embedded in the assembly.
                if (System.IO.File.Exists(WinForms.Application.StartupPath + @"\Reports\rptInventorySummary.rdlc"))
                    reportDefinition = System.IO.File.OpenRead(WinForms.Application.StartupPath + @"\Reports\rptInventorySummary.rdlc");
                else
                    reportDefinition = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptInventorySummary.rdlc");
                // The definition stream passes through RdlcReportHelper.TranslateReport before it
                // is loaded.
                reportDefinition = RdlcReportHelper.TranslateReport(reportDefinition);
                frmReportviewer.reportViewer.LocalReport.LoadReportDefinition(reportDefinition);                
                frmReportviewer.reportViewer.LocalReport.SetParameters(new ReportParameter[] { repParam });
                // The company settings go in as a one-item list, the form a report data source
                // takes.
                frmReportviewer.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>() { Utility.Instance.CompanySettings }));
                // The source names Transactions here and dsTransactions in the detail branch must
                // match the dataset names inside each report definition.
                frmReportviewer.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("Transactions", Vm.InvoiceSummaryColl));
                frmReportviewer.reportViewer.RefreshReport();
                frmReportviewer.reportViewer.Refresh();
            }
            else
            {
                System.IO.Stream reportDefinition;
                if (System.IO.File.Exists(WinForms.Application.StartupPath + @"\Reports\rptInventory.rdlc"))
                    reportDefinition = System.IO.File.OpenRead(WinForms.Application.StartupPath + @"\Reports\rptInventory.rdlc");
                else
                    reportDefinition = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptInventory.rdlc");
                reportDefinition = RdlcReportHelper.TranslateReport(reportDefinition);
                frmReportviewer.reportViewer.LocalReport.LoadReportDefinition(reportDefinition);
                frmReportviewer.reportViewer.LocalReport.SetParameters(new ReportParameter[] { repParam });
                frmReportviewer.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>() { Utility.Instance.CompanySettings }));
                frmReportviewer.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsTransactions", Vm.InvoiceColl));
                frmReportviewer.reportViewer.RefreshReport();
                frmReportviewer.reportViewer.Refresh();
            }
            // Blocks until the preview is closed.
            frmReportviewer.ShowDialog();
        }

        /// <summary>
        /// Exports the per-bill grid; the cast requires this page's Parent to be a Window.
        /// </summary>
        private void menuExportToExcelSummary_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            UiServices.GridViewPreview(grdInvoiceSummary, (Window)this.Parent);
        }

        /// <summary>
        /// Exports the detail grid, with the same requirement that Parent is a Window.
        /// </summary>
        private void menuExportToExcel_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            UiServices.GridViewPreview(grdInvoiceReport, (Window)this.Parent);
        }
    }
}
