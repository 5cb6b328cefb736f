/*
 * Shows one item's stock movements split into periods, with purchase, purchase-return, sales and
 * sales-return quantities and amounts, summed per group and in total. The item comes either from
 * the constructor argument, which triggers an immediate extract on load, or from Vm.SelectedItemId
 * once the user picks one and extracts. ExtractReport asks the view model for monthly or wider
 * periods according to rbtnMonthly, then writes a readable period label into each row's Item field
 * before binding the grid. Double-click or Enter on a row opens InvoiceDetailsReport for that
 * row's Id and date range. Printing sends Vm.Items_StockReportsColl to an RDLC report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Business.Entities;
using Business.Entities.Entities;
using C1.WPF.DateTimeEditors;
using Common.Utilities;
using InventoryPlus.Library;
using Microsoft.Reporting.WinForms;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.ViewModel;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using System.Reflection;
using System.IO;
using System.Windows.Markup;
using System.Globalization;
using Hardcodet.Wpf.TaskbarNotification;
using InventoryPlus.DataSet;


namespace InventoryPlus.Views.Reports
{
	/// <summary>
	/// Interaction logic for StockMonthlyReport.xaml
	/// </summary>
	public partial class StockMonthlyReport : Page
	{

		public StockMonthlyReport()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(StockMonthlyReport_Loaded);
		}

		/// <summary>
		/// Sets the item on the view model right after InitializeComponent, so the XAML must
		/// already have set DataContext to a StockbookViewModel; otherwise Vm is null here.
		/// </summary>
		public StockMonthlyReport(long Item_Id)
		{
			InitializeComponent();
			Vm.SelectedItemId = Item_Id;
			this.Loaded += new RoutedEventHandler(StockMonthlyReport_Loaded);
		}

		void StockMonthlyReport_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing makes this handler run once per page instance, even if navigation
			// loads the page again.
			this.Loaded -= StockMonthlyReport_Loaded;
			this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
			// With a preset item the report is extracted at once; otherwise the combo box just
			// selects its first entry.
			if (Vm.SelectedItemId.HasValue && Vm.SelectedItemId > 0)
			{
				ExtractReport();
			}
			else
			{
				cmbItems.SelectedIndex = 0;
			}
			// Summaries are added on the first Loaded only, so navigating back to this page does
			// not add the same sums again.
			SetAggrigateGridColumn();
		}


		/// <summary>
		/// Casts DataContext on every access, so an unset DataContext gives null and one of another
		/// type throws InvalidCastException.
		/// </summary>
		public StockbookViewModel Vm
		{
			get { return (StockbookViewModel)DataContext; }
		}
		#region Aggrigates
		/// <summary>
		/// Adds Sum summaries for the same eight qty_/amount_ fields, once per group and once for
		/// the grid total. These field names must match properties of Items_StockReports.
		/// </summary>
		void SetAggrigateGridColumn()
		{
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "qty_Purchase");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "qty_PurchaseReturn");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "qty_Sales");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "qty_SalesReturn");

			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "amount_Purchase");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "amount_PurchaseReturn");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "amount_Sales");
			grdStockBook.GroupSummary.Add(SummaryItemType.Sum, "amount_SalesReturn");

			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_Purchase");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_PurchaseReturn");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_Sales");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "qty_SalesReturn");

			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_Purchase");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_PurchaseReturn");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_Sales");
			grdStockBook.TotalSummary.Add(SummaryItemType.Sum, "amount_SalesReturn");
		}
		#endregion

		void ExtractReport()
		{
			// With no item chosen, the view model's collection is reset to an empty list and the
			// grid is not rebound.
			if (!Vm.SelectedItemId.HasValue)
			{
				Vm.Items_StockReportsColl = new List<Items_StockReports>();
				return;
			}
			// The boolean passes the monthly choice to the view model. The matching item is looked
			// up by id in Vm.ItemsColl.
			Vm.GetMonthlyStock(Vm.ItemsColl.Where(s => s.Id == Vm.SelectedItemId).FirstOrDefault(), rbtnMonthly.IsChecked.Value);
			if (rbtnMonthly.IsChecked.Value)
			{
				// Monthly rows are labelled with the month name, a hyphen and the year of
				// fromDate. This relies on fromDate having a value.
				Vm.Items_StockReportsColl.ForEach(s =>
				{
					s.Item = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.fromDate.Value.Month) + "-" + s.fromDate.Value.Year.ToString();
				});
			}
			else
			{
				Vm.Items_StockReportsColl.ForEach(s =>
				{
					// Other periods are labelled with the "Month Year" of fromDate, " - ", and the
					// "Month Year" of toDate, so both dates must be set.
					s.Item = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.fromDate.Value.Month) + " " + s.fromDate.Value.Year.ToString() +
						" - " + CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.toDate.Value.Month) + " " + s.toDate.Value.Year.ToString();
				});
			}
			// The grid binds to an observable collection built from the list, while printing and
			// the row count use the list itself.
			grdStockBook.ItemsSource = Vm.Items_StockReportsColl.ToObservableCollection<Items_StockReports>();
			if (Vm.Items_StockReportsColl.Count() > 0)
			{
				btnPrint.IsEnabled = true;
			}
			else
			{
				btnPrint.IsEnabled = false;
			}
		}

		private void grdStockBook_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The type test guards the casts below, since the grid may hold rows of other types
			// such as group rows.
			if (grdStockBook.SelectedItem != null && grdStockBook.SelectedItem is Items_StockReports)
			{
				this.NavigationService.Navigate(new InvoiceDetailsReport(((Items_StockReports)grdStockBook.SelectedItem).Id,
					((Items_StockReports)grdStockBook.SelectedItem).fromDate, ((Items_StockReports)grdStockBook.SelectedItem).toDate));
			}
		}

		private void btnExtract_Click(object sender, RoutedEventArgs e)
		{
			ExtractReport();
		}

		private void grdStockBook_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return && grdStockBook.SelectedItem != null && grdStockBook.SelectedItem is Items_StockReports)
			{
				// Enter behaves like a double-click: it opens the invoice details for the selected
				// period.
				this.NavigationService.Navigate(new InvoiceDetailsReport(((Items_StockReports)grdStockBook.SelectedItem).Id,
					((Items_StockReports)grdStockBook.SelectedItem).fromDate, ((Items_StockReports)grdStockBook.SelectedItem).toDate));
			}
		}

		private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
		{
			UiServices.GridViewPreview(grdStockBook, (Window)Parent);
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			var rptPreview = new PrintPreview();

			rptPreview.WinHost.Visibility = Visibility.Visible;
			var param1 = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
			Stream rptDefinition;
			// A .rdlc file in the Reports folder beside the executable takes precedence. Otherwise
			// the copy embedded in the assembly is used.
			if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptMonthlyStockBook.rdlc"))
			{
				rptDefinition = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptMonthlyStockBook.rdlc");
			}
			else
			{
				//for compiled
				rptDefinition = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptMonthlyStockBook.rdlc");
			}
			//The following two lines for translating rdlc
			rptDefinition = RdlcReportHelper.TranslateReport(rptDefinition);

			rptPreview.reportViewer.LocalReport.LoadReportDefinition(rptDefinition);

			rptPreview.reportViewer.LocalReport.SetParameters(new[] { param1 });

			var dt = new List<company> { Utility.Instance.CompanySettings };
			rptPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", dt));

			// The dataset names "dsCompany" and "dsItemStockReports" must match those in
			// rptMonthlyStockBook.rdlc, or the report cannot bind its data.
			rptPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsItemStockReports", Vm.Items_StockReportsColl));

			rptPreview.reportViewer.RefreshReport();
			rptPreview.reportViewer.Refresh();
			rptPreview.ShowDialog();
		}
	}
}
