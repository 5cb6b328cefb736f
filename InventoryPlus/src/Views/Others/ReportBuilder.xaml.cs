/*
 * Hosts a report designer window: a report layout arrives as a stream, either assigned directly
 * through strmReport or picked from SelectedReportsInfo, where a draft, then stored bytes, then an
 * embedded resource are tried in that order. openReport loads the layout into a new XtraReport,
 * attaches sample data chosen by the report type, builds the document and opens it in the
 * designer. GetBuffer writes the current layout back out as bytes. Because openReport reads
 * SelectedReportsInfo.report_type and the sales data path uses Vm, both need to be set before a
 * stream is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Business.Entities.Entities;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;

namespace InventoryPlus.Views.Others
{
    /// <summary>
    /// Interaction logic for ReportBuilder.xaml
    /// </summary>
    public partial class ReportBuilder : Window
    {
        /// <summary>
        /// The report open in the designer; each openReport call replaces it, and GetBuffer saves
        /// its layout.
        /// </summary>
        private XtraReport reportEdit;
        private System.IO.Stream _strmReport;
        private Reports_Info _SelectedReportsInfo;

        public ReportBuilder()
        {
            InitializeComponent();
            Loaded += ReportBuilder_Loaded;
        }

        private void ReportBuilder_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public ReportConfigViewModel Vm
        {
            get { return (ReportConfigViewModel)DataContext; }
            set { DataContext = value; }
        }

        public System.IO.Stream strmReport
        {
            set
            {
                _strmReport = value;
                openReport(_strmReport);
            }
        }

        public byte[] GetBuffer()
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // This works only after a layout has been opened, since reportEdit is set only by
                // openReport.
                reportEdit.SaveLayout(stream);
                return stream.ToArray();
            }
        }

        public Reports_Info SelectedReportsInfo
        {
            get
            {
                return _SelectedReportsInfo;
            }
            set
            {
                // A null assignment is ignored and the previous report info is kept.
                if (value != null)
                {
                    _SelectedReportsInfo = value;
                    // A draft is used only when is_draft is true and draft bytes exist; otherwise
                    // the stored file is tried, then the embedded resource.
                    if (_SelectedReportsInfo.is_draft == true && _SelectedReportsInfo.draft_file != null)
                    {
                        System.IO.Stream strm = new System.IO.MemoryStream(_SelectedReportsInfo.draft_file);
                        openReport(strm);
                    }
                    else if (SelectedReportsInfo.file != null)
                    {
                        System.IO.Stream strm = new System.IO.MemoryStream(_SelectedReportsInfo.file);
                        openReport(strm);
                    }
                    else if (SelectedReportsInfo.filename != null && SelectedReportsInfo.filename.Length > 0)
                    {
                        // GetManifestResourceStream returns null when no resource has that name,
                        // and openReport then does nothing.
                        System.IO.Stream strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports." + SelectedReportsInfo.filename);
                        openReport(strm);
                    }
                }
            }
        }

        private void openReport(System.IO.Stream report)
        {
            if(report==null)
            {
                return;
            }
            this.reportEdit = new XtraReport();
            this.reportEdit.LoadLayout(report);
            // The data source is set before CreateDocument so the designer preview is filled with
            // the sample rows.
            this.reportEdit.DataSource = setDataSource(SelectedReportsInfo.report_type);
            this.reportEdit.CreateDocument();
            reportDesigner.OpenDocument(reportEdit);
        }

        private object setDataSource(int reportType)
        {
            if (reportType == 1)
            {
                // Any failure while gathering the bill is swallowed, and the report then gets an
                // empty list, since items is replaced only after every step succeeds.
                List<PrintSales_Bill> items = new List<PrintSales_Bill>();
                try
                {
                    SalesViewModel vm = new SalesViewModel();
                    vm.CustomerColl = this.Vm.getAllCustomers();
                    vm.RefreshBrokerage();
                    Business.Entities.Entities.Sales_header sh = this.Vm.getSalesItem();
                    vm.SalesType = "S";
                    // The sale is looked up by bill number and date from the report view model, as
                    // a sales ("S") bill.
                    vm.FindSale(sh.bill_no, sh.bill_dt, vm.SalesType);
                    items = vm.getBillDetails();
                }
                catch (Exception)
                { }
                return items;
            }
            else if (reportType == 2)
            {
                List<InventoryPlus.DataSet.BarcodeSticker> items = new List<BarcodeSticker>();
                // Type 2 fills 65 sample stickers, all built the same way, so the layout can be
                // previewed on a full sheet.
                for (int k = 1; k <= 65; k++)
                {
                    InventoryPlus.DataSet.BarcodeSticker item = new InventoryPlus.DataSet.BarcodeSticker();

                    item.BarcodeLabel = "Testing";
                    item.company = InventoryPlus.Library.Utility.Instance.CompanySettings.name;
                    item.phone = InventoryPlus.Library.Utility.Instance.CompanySettings.phone;

                    // Every label copies the first item in the collection, with a sample barcode;
                    // the shared item object itself is left as it is.
                    Business.Entities.Entities.Items selectedItem = InventoryPlus.Library.Utility.Instance.ItemsColl.FirstOrDefault();
                    if (selectedItem != null && selectedItem.name != null && selectedItem.name.Length > 0)
                    {
                        // The rate shows the currency name and the selling rate with grouping and
                        // two decimals, e.g. 1234.5 becomes "1,234.50" in an English culture.
                        item.rate = InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_Formal_Name + " " + selectedItem.selling_rate.GetValueOrDefault(0).ToString("N");
                        item.name = selectedItem.name;
                        item.barcode = "123445678";
                    }
                    items.Add(item);
                }
                return items;
            }
            // Any other report type opens with no data source.
            return null;
        }
    }
}
