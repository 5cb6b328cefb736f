/*
 * Lists outstanding bill-wise balances for trade debtor ledgers over a date range. Loaded sets
 * default dates from the financial year, binds the grid to Vm.BillWise_PaymentColl and adds
 * totals. Extract picks the ledgers from three check boxes, which CheckBox_Checked keeps
 * exclusive, and calls Vm.GetAllBillBalance with the culture set to en-GB. It then restores the
 * culture, drops zero balances unless asked not to, and rebinds through GridBind. Vm is the page's
 * DataContext cast to GeneralLedgerViewModel.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using DevExpress.Xpf.Printing;
using Business.Entities;
using C1.WPF;
using System.Collections.Generic;
using DevExpress.Xpf.Grid;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;
using DevExpress.Data;
using InventoryPlus.DataSet;
using InventoryPlus.ViewModel;
using NLog;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Reports
{
	public partial class DueDateReport : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
	{
		private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public DueDateReport()
		{
			InitializeComponent();
			Loaded += DueDateReport_Loaded;
		}

		private void DueDateReport_Loaded(object sender, RoutedEventArgs e)
		{
			Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
			// The start date is the first day of the month the financial year starts in, for
			// example a year starting on 15 April gives 1 April.
			txtFromDate.DateTime = new DateTime(Utility.Instance.FyearStart.Year, Utility.Instance.FyearStart.Month, 1);
			txtToDate.DateTime = Utility.Instance.LoginDate;
			txtFromDate.MaxValue = Utility.Instance.FyearEnd;
			txtToDate.MaxValue = Utility.Instance.FyearEnd;
			// An empty list lets the grid bind and show totals before any extract.
			Vm.BillWise_PaymentColl = new List<Invoice_BillWise_payment>();
			try
			{
				// The party list shows only heads in the trade debtor group; if this throws, the
				// combo is left without items.
				cmbParty.ItemsSource = Vm.HeadsColl.Where(s => s.Group_Id == Utility.Instance.TradeDebtor);
			}
			catch (Exception)
			{
			}
			grdTransaction.ItemsSource = Vm.BillWise_PaymentColl;
			grdTransaction.SortBy(grdTransaction.Columns["party_name"]);
			// Totals show a count of parties and sums of amount, balance and paid.
			grdTransaction.TotalSummary.Add(SummaryItemType.Count, "party_name");
			grdTransaction.TotalSummary.Add(SummaryItemType.Sum, "amount");
			grdTransaction.TotalSummary.Add(SummaryItemType.Sum, "balance");
			grdTransaction.TotalSummary.Add(SummaryItemType.Sum, "paid");
		}

		public GeneralLedgerViewModel Vm
		{
			get { return (GeneralLedgerViewModel)DataContext; }
		}

		private void Extract()
		{
			UiServices.SetBusyState();
			// The current culture is saved so it can be restored on both the early return and the
			// normal path.
			string culture = Thread.CurrentThread.CurrentCulture.Name;
			UiServices.SetCulture("en-GB");
			// The filter text is passed to GetAllBillBalance with the bill types; ifnull makes a
			// null nil_balance count as 0.
			string filter = " and ifnull(nil_balance,0)=0 ";
			string billTypes = "'S','C'";
			// With no box checked, nothing is queried and the existing collection is only filtered
			// and rebound.
			if (chkAllLedger.IsChecked.Value)
			{
				Vm.GetAllBillBalance(txtFromDate.DateTime, txtToDate.DateTime, Vm.HeadsColl.Where(s => s.Group_Id == Utility.Instance.TradeDebtor).ToList(), billTypes, filter);
			}
			if (chkAllFilterByLedger.IsChecked.Value)
			{
				Vm.GetAllBillBalance(txtFromDate.DateTime, txtToDate.DateTime, Vm.HeadsColl.Where(s => s.Group_Id == Utility.Instance.TradeDebtor).Where(s => s.IsSelected).ToList(), billTypes, filter);
			}
			if (chkFilterByParty.IsChecked.Value)
			{
				// Filtering by party without a party restores the culture and returns without
				// rebinding the grid.
				if (cmbParty.SelectedItem == null)
				{
					UiServices.SetCulture(culture);
					return;
				}
				// The party combo's EditValue is read as the head Id to match.
				List<long> lstHeader = new List<long> { Convert.ToInt64(cmbParty.EditValue) };
				Vm.GetAllBillBalance(txtFromDate.DateTime, txtToDate.DateTime, Vm.HeadsColl.Where(s => lstHeader.Contains(s.Id)).ToList(), billTypes, filter);
			}
			if (culture != Thread.CurrentThread.CurrentCulture.Name)
			{
				UiServices.SetCulture(culture);
			}
			// Unless zero balances are wanted, only positive balances are kept, so balances 100, 0
			// and -20 leave only 100.
			if (!chkAllZeroLedger.IsChecked.GetValueOrDefault(false))
			{
				Vm.BillWise_PaymentColl = Vm.BillWise_PaymentColl.Where(s => s.balance > 0).ToList();
			}
			GridBind();
		}

		private void GridBind()
		{
			grdTransaction.ItemsSource = Vm.BillWise_PaymentColl;
			// Grouping by bill type is applied again each time the source is replaced.
			grdTransaction.GroupBy(grdTransaction.Columns["bill_type"]);
		}

		private void btnExtract_Click(object sender, RoutedEventArgs e)
		{
			Extract();
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			// Check events raised before the page is loaded are ignored, so initial states do not
			// clear the other boxes.
			if (!IsLoaded)
			{
				return;
			}
			CheckBox checkBox = sender as CheckBox;
			if (checkBox.CommandParameter.ToString() == "AllLedger")
			{
				chkAllFilterByLedger.IsChecked = false;
				chkFilterByParty.IsChecked = false;
			}
			if (checkBox.CommandParameter.ToString() == "SelectedLedger")
			{
				chkAllLedger.IsChecked = false;
				chkFilterByParty.IsChecked = false;
			}
			if (checkBox.CommandParameter.ToString() == "AllParty")
			{
				chkAllLedger.IsChecked = false;
				chkAllFilterByLedger.IsChecked = false;
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			if (button.CommandParameter.ToString() == "BtnLedger")
			{
				// The dialog lists trade debtor heads; choices come back through each head's
				// IsSelected, which Extract reads.
				GLedgerSelect ledgerSelect = new GLedgerSelect { IsHead = true };
				ledgerSelect.grdHeads.Visibility = Visibility.Visible;
				ledgerSelect.grdGroup.Visibility = Visibility.Hidden;
				ledgerSelect.grdHeads.ItemsSource = Vm.HeadsColl.Where(s => s.Group_Id == Utility.Instance.TradeDebtor);
				ledgerSelect.ShowDialog();
				// Checking this box also unchecks the other two through CheckBox_Checked.
				chkAllFilterByLedger.IsChecked = true;
			}
			if (button.CommandParameter.ToString() == "BtnPrint_preview")
			{
				UiServices.SetBusyState();
				new PrintPreview { WinHost = { Visibility = Visibility.Visible } }.ShowDialog();
			}
		}

		private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
		{
			UiServices.GridViewPreview(grdTransaction, (Window)Parent);
		}

		private void cmbParty_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			// Choosing a party switches to party filtering, and CheckBox_Checked clears the other
			// two modes.
			chkFilterByParty.IsChecked = true;
		}
	}
}
