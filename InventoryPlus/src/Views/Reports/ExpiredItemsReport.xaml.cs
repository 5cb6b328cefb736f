/*
 * Finds purchase and opening stock whose expiry date falls in a chosen window, shows the rows in a
 * grid, and prints them through an RDLC report. The Days combo box fills the From and To date
 * pickers, and the three check boxes choose whether to filter by no item, one item or one group.
 * ExtractReport turns these controls into a SQL where-clause, hands it to the view model, and
 * rebinds the grid from Vm.ExpiredItemColl. Printing reads that same collection, so it shows
 * whatever the last extract loaded.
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
	/// Interaction logic for ExpiredItemsReport.xaml
	/// </summary>
	public partial class ExpiredItemsReport : Page
	{

		public ExpiredItemsReport()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(ExpiredItemsReport_Loaded);
		}

		void ExpiredItemsReport_Loaded(object sender, RoutedEventArgs e)
		{
			// WPF formats bound dates and numbers as en-US unless the element's Language is set,
			// so the page takes the user's current culture here.
			this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
			cmbItems.SelectedIndex = 0;
			// Neither date picker can go below the financial-year start held by Utility.
			txtFromDate.MinValue = Utility.Instance.FyearStart;
			txtToDate.MinValue = Utility.Instance.FyearStart;
			// Defaults: first item, the "all items" filter, and the first day band.
			chkAllItem.IsChecked = true;
			cmbDays.SelectedIndex = 0;


		}

		/// <summary>
		/// Casts DataContext on every access, so an unset DataContext gives null and one of another
		/// type throws InvalidCastException.
		/// </summary>
		public StockbookViewModel Vm
		{
			get { return (StockbookViewModel)DataContext; }
		}

		void ExtractReport()
		{
			// The clause starts with the type test, so each later filter can simply append " and
			// ...".
			string whereClause = "";

			UiServices.SetBusyState();
			whereClause += "  (type ='P' or type ='O' ) ";
			// Band 0 uses only the upper bound, so it also keeps items that have already expired.
			// The other bands use a closed range between the two pickers.
			if (cmbDays.SelectedIndex == 0)
			{
				whereClause += " and date(expire_dt) <= date('" + txtToDate.DateTime.ConvertToDbStringDateOnly() + "') ";
			}
			else
			{
				whereClause += " and date(expire_dt) between date('" + txtFromDate.DateTime.ConvertToDbStringDateOnly() + "') and date('" + txtToDate.DateTime.ConvertToDbStringDateOnly() + "') ";
			}

			if (chkSelectedItem.IsChecked.Value)
			{
				// Returns before querying, so the grid and the print button keep their previous
				// state.
				if (cmbItems.SelectedItem == null)
				{
					return;
				}
				whereClause += " and  Item_Id = " + Convert.ToInt64(cmbItems.EditValue).ToString();
			}

			// chkAllGroup is the "one group" option; the items in that group come from the view
			// model's item list.
			if (chkAllGroup.IsChecked.Value)
			{
				if (cmbGroups.SelectedItem == null)
				{
					return;
				}
				var itemIds = Vm.ItemsColl.Where(s => s.group_Id.GetValueOrDefault() == Convert.ToInt64(cmbGroups.EditValue))
					.Select(s => s.Id.ToString()).ToList();
				// If the group has no items, no Item_Id filter is added and every item in the date
				// range is returned.
				if (itemIds.Count > 0)
				{
					// Joins the ids with commas, so ids "3", "7" and "9" give "Item_Id in
					// (3,7,9)".
					whereClause += " and Item_Id in  (" + itemIds.Aggregate((i, j) => i + "," + j) + ")";
				}
			}
			Vm.GetExpiredItemStock(whereClause);
			GridStockBookGridBind();

		}

		/// <summary>
		/// Binds the grid to the view model's result and enables printing only when there is at
		/// least one row.
		/// </summary>
		void GridStockBookGridBind()
		{
			grdStockBook.ItemsSource = Vm.ExpiredItemColl;
			if (Vm.ExpiredItemColl.Count() > 0)
			{
				btnPrint.IsEnabled = true;
			}
			else
			{
				btnPrint.IsEnabled = false;
			}
		}

		private void btnExtract_Click(object sender, RoutedEventArgs e)
		{
			ExtractReport();
		}

		/// <summary>
		/// One handler serves all three check boxes and tells them apart by CommandParameter. It
		/// keeps exactly one checked by clearing the other two, and clearing raises Unchecked
		/// rather than Checked, so the handler does not re-enter.
		/// </summary>
		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			CheckBox c = sender as CheckBox;
			if ((sender as CheckBox).CommandParameter.ToString() == "AllItem")
			{
				chkAllGroup.IsChecked = false;
				chkSelectedItem.IsChecked = false;
			}
			if (c.CommandParameter.ToString() == "SelectedItem")
			{
				chkAllGroup.IsChecked = false;
				chkAllItem.IsChecked = false;
			}
			if (c.CommandParameter.ToString() == "AllGroup")
			{
				chkAllItem.IsChecked = false;
				chkSelectedItem.IsChecked = false;
			}
		}

		private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
		{
			UiServices.GridViewPreview(grdStockBook, (Window)Parent);
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			UiServices.SetBusyState();
			var rptPreview = new PrintPreview();
			rptPreview.WinHost.Visibility = Visibility.Visible;
			var param1 = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
			Stream rptDefinition;
			// A .rdlc file in the Reports folder beside the executable takes precedence. Otherwise
			// the copy embedded in the assembly is used.
			if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptItemExpireDateReport.rdlc"))
			{
				rptDefinition = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptItemExpireDateReport.rdlc");
			}
			else
			{
				//for compiled
				rptDefinition = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports.rptItemExpireDateReport.rdlc");
			}
			//The following two lines for translating rdlc
			rptDefinition = RdlcReportHelper.TranslateReport(rptDefinition);

			rptPreview.reportViewer.LocalReport.LoadReportDefinition(rptDefinition);

			rptPreview.reportViewer.LocalReport.SetParameters(new[] { param1 });

			var dt = new List<company> { Utility.Instance.CompanySettings };
			// The data source names must match the dataset names in the report definition. The
			// expired rows are bound under the name "dsPurchaseInvoice".
			rptPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", dt));

			rptPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsPurchaseInvoice", Vm.ExpiredItemColl));

			rptPreview.reportViewer.RefreshReport();
			rptPreview.reportViewer.Refresh();
			rptPreview.ShowDialog();
		}

		/// <summary>
		/// Maps each band to day offsets from the login date: 0→0–30, 1→31–60, 2→61–90, 3→91–180,
		/// 4→181–365, 5→366–1000. For example, index 2 sets From to login+61 and To to login+90.
		/// The IsLoaded check skips selection changes raised before the page is loaded.
		/// </summary>
		private void cmbDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!IsLoaded)
			{ return; }
			if (cmbDays.SelectedIndex == 0)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate;
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(30);
			}
			if (cmbDays.SelectedIndex == 1)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate.AddDays(31);
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(60);
			}
			if (cmbDays.SelectedIndex == 2)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate.AddDays(61);
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(90);
			}
			if (cmbDays.SelectedIndex == 3)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate.AddDays(91);
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(180);
			}
			if (cmbDays.SelectedIndex == 4)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate.AddDays(181);
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(365);
			}
			if (cmbDays.SelectedIndex == 5)
			{
				txtFromDate.DateTime = Utility.Instance.LoginDate.AddDays(366);
				txtToDate.DateTime = Utility.Instance.LoginDate.AddDays(1000);
			}
		}
	}
}
