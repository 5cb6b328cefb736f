/*
 * Builds a VAT report page with two views over one date range. Loading sets the default dates and
 * their fiscal-year limits, and attaches the view model. Extract asks the view model for VAT
 * records and then fills either a detailed grid grouped by transaction type or a summary grid. The
 * summary grid gets per-rate and total rows for purchases, purchase returns, sales and sales
 * returns. Print previews whichever grid the summary checkbox currently selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using System.Data;

namespace InventoryPlus.Views.Reports
{
  /// <summary>
  /// Interaction logic for TaxReport.xaml
  /// </summary>
  public partial class TaxReport : Page
  {
    public TaxReport()
    {
      InitializeComponent();
      // Setup waits for Loaded rather than running in the constructor, so Vm is null until the
      // page has loaded, and extracting needs it.
      Loaded += TaxReport_Loaded;
    }

    void TaxReport_Loaded(object sender, RoutedEventArgs e)
    {
      // WPF formats bound dates and numbers as en-US unless Language is set, so this makes the
      // pickers and grids follow the current culture.
      Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
      // By default the range runs from the first day of the login month up to the login date
      // itself.
      txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
      txtToDate.DateTime = Utility.Instance.LoginDate;
      Vm = new GeneralLedgerViewModel();
      DataContext = Vm;
      // Only the start date has a lower bound; both pickers stop at the fiscal year end.
      txtFromDate.MinValue = Utility.Instance.FyearStart;
      txtFromDate.MaxValue = Utility.Instance.FyearEnd;
      txtToDate.MaxValue = Utility.Instance.FyearEnd;
      // Column totals are added only to the detailed grid; the summary grid's totals come from the
      // rows built in ExtractSummaryReport.
      grdReportTax.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "amount");
      grdReportTax.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum,"vat_amt");
    }
    public GeneralLedgerViewModel Vm { get; set; }

    private void ExtractReport()
    {
      UiServices.SetBusyState();
      // Whichever view is shown, both are built from Vm.VarReportColl after this call for the
      // chosen range.
      Vm.GetAllVatDetails(txtFromDate.DateTime, txtToDate.DateTime);
      if (chkSummaryReport.IsChecked.GetValueOrDefault())
      {
        grdReportSummary.Visibility = Visibility.Visible;
        grdReportTax.Visibility = Visibility.Collapsed;
        ExtractSummaryReport();
        btnPrint.IsEnabled = true;
      }
      else
      {
        grdReportSummary.Visibility = Visibility.Collapsed;
        grdReportTax.Visibility = Visibility.Visible;
        ExtractDetailedReport();
        btnPrint.IsEnabled = true;
      }
    }
    /// <summary>
    /// Builds one row list in four sections (Purchase, Purchase Return, Sales, Sales Return), each
    /// walking the same ascending list of distinct VAT rates. For example, purchase rows of 100
    /// (tax 5) at rate 5 and none at rate 12 give the heading, one "Input Tax @" row with 100 and
    /// 5, and a total row with 100 and 5.
    /// </summary>
    private void ExtractSummaryReport()
    {
      var taxSummariesSummaryColl = new List<Tax_Summary>();
      // The Purchase heading is always added, even when no purchase rows exist; later headings
      // appear only when their section has a positive amount.
      var taxSummary = new Tax_Summary();
      taxSummary.Particulars = "Purchase";
      taxSummary.bold = true;
      taxSummariesSummaryColl.Add(taxSummary);
      int serialNo = 1;

      // netInput and netInputTax act as running section totals, reused by all four sections and
      // zeroed after each section's total row.
      var netInput = new decimal?(new decimal());
      var netInputTax = new decimal?(new decimal());
      var vatPers = Vm.VarReportColl.Select(s => s.vat_per).Distinct().OrderBy(s => s).ToList();
      foreach (var itm in vatPers)
      {
        var amount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Purchase).Sum(s => s.amount);
        var vatAmount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Purchase).Sum(s => s.vat_amt);
        // The totals take every rate's sums, including those whose row is skipped below because
        // the amount is not positive.
        netInput = netInput + amount;
        netInputTax = netInputTax + vatAmount;
        if (amount > 0)
        {
          taxSummary = new Tax_Summary
                         {
                           Particulars = "    Input Tax @ " + itm.Value.ToString(Utility.Currency),
                           AssessableValue = amount ?? 0,
                           Tax_Amount =  vatAmount ?? 0,
                         };
          taxSummariesSummaryColl.Add(taxSummary);
          serialNo++;
        }
      }
      // A total row is written, and the accumulators are reset, only when the section total is
      // positive.
      if (netInput > 0)
      {
        taxSummary = new Tax_Summary
        {
          Particulars = "          Total Input Tax ",
          AssessableValue = netInput ?? 0,
          Tax_Amount = netInputTax ?? 0
        };
        taxSummariesSummaryColl.Add(taxSummary);
        serialNo++;
        netInput = new decimal?(new decimal());
        netInputTax = new decimal?(new decimal());
      }


      foreach (var itm in vatPers)
      {
        var amount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Purchase_Return).Sum(s => s.amount);
        var vatAmount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Purchase_Return).Sum(s => s.vat_amt);
        if (amount > 0)
        {
          // netInput is still zero only before the first positive rate of this section, so the
          // heading is added once, just ahead of that rate's row.
          if (netInput == 0)
          {
            taxSummary = new Tax_Summary();
            taxSummary.Particulars = "Purchase Return";
            taxSummary.bold = true;
            taxSummariesSummaryColl.Add(taxSummary);
            serialNo++;
          }
          taxSummary = new Tax_Summary
          {
            Particulars = "    Output Tax @ " + itm.Value.ToString(Utility.Currency),
            AssessableValue = amount ?? 0,
            Tax_Amount = vatAmount ?? 0
          };
          taxSummariesSummaryColl.Add(taxSummary);
          serialNo++;
        }

        // Accumulating after the check keeps the heading test above true until a rate with a
        // non-zero amount has been seen.
        netInput = netInput + amount;
        netInputTax = netInputTax + vatAmount;
      }
      if (netInput > 0)
      {

        // Unlike the purchase total, this and the later section totals are marked bold.
        taxSummary = new Tax_Summary
        {
          Particulars = "          Total Output Tax ",
          AssessableValue = netInput ?? 0,
          Tax_Amount = netInputTax ?? 0,
          bold = true
        };
        taxSummariesSummaryColl.Add(taxSummary);
        serialNo++;
        netInput = new decimal?(new decimal());
        netInputTax = new decimal?(new decimal());
      }
      // Sales rows are labelled as output tax, the same as purchase returns.
      foreach (var itm in vatPers)
      {
        var amount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Sales).Sum(s => s.amount);
        var vatAmount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Sales).Sum(s => s.vat_amt);
        if (amount > 0)
        {
          if (netInput == 0)
          {
            taxSummary = new Tax_Summary();
            taxSummary.Particulars = "Sales";
            taxSummary.bold = true;
            taxSummariesSummaryColl.Add(taxSummary);
            serialNo++;
          }
          taxSummary = new Tax_Summary
          {
            Particulars = "    Output Tax @ " + itm.Value.ToString(Utility.Currency),
            AssessableValue = amount ?? 0,
            Tax_Amount = vatAmount ?? 0,
          };
          taxSummariesSummaryColl.Add(taxSummary);
          serialNo++;
        }
        netInput = netInput + amount;
        netInputTax = netInputTax + vatAmount;
      }
      if (netInput > 0)
      {

        taxSummary = new Tax_Summary
        {
          Particulars = "          Total Output Tax ",
          AssessableValue = netInput ?? 0,
          Tax_Amount = netInputTax ?? 0,
          bold = true
        };
        taxSummariesSummaryColl.Add(taxSummary);
        serialNo++;
        netInput = new decimal?(new decimal());
        netInputTax = new decimal?(new decimal());
      }
      // Sales returns are labelled as input tax, the same as purchases.
      foreach (var itm in vatPers)
      {
        var amount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Sales_Return).Sum(s => s.amount);
        var vatAmount = Vm.VarReportColl.Where(s => s.vat_per == itm && s.type == LocalResources.LabelResources.Sales_Return).Sum(s => s.vat_amt);
        if (amount > 0)
        {
          if (netInput == 0)
          {
            taxSummary = new Tax_Summary();
            taxSummary.Particulars = "Sales Return";
            taxSummary.bold = true;
            taxSummariesSummaryColl.Add(taxSummary);
            serialNo++;
          }
          taxSummary = new Tax_Summary
          {
            Particulars = "    Input Tax @ " + itm.Value.ToString(Utility.Currency),
            AssessableValue = amount ?? 0,
            Tax_Amount = vatAmount ?? 0,
          };
          taxSummariesSummaryColl.Add(taxSummary);
          serialNo++;
        }
        netInput = netInput + amount;
        netInputTax = netInputTax + vatAmount;
      }
      if (netInput > 0)
      {
        taxSummary = new Tax_Summary
        {
          Particulars = "          Total Input Tax ",
          AssessableValue = netInput ?? 0,
          Tax_Amount = netInputTax ?? 0,
          bold = true
        };
        taxSummariesSummaryColl.Add(taxSummary);
        serialNo++;
        netInput = new decimal?(new decimal());
        netInputTax = new decimal?(new decimal());
      }
      grdReportSummary.ItemsSource = taxSummariesSummaryColl;
    }
    private void ExtractDetailedReport()
    {
      // A new list is built on each extract, so rows from earlier runs never accumulate.
      Vm.VarReportBindingColl = new List<VatReport>();
      // Each checked type is appended in a fixed order, Purchase, Purchase Return, Sales, Sales
      // Return, whatever order the boxes were ticked in; with none checked, the grid is empty.
      if (chkPurchase.IsChecked.GetValueOrDefault())
        Vm.VarReportBindingColl.AddRange(Vm.VarReportColl.Where(s => s.type == LocalResources.LabelResources.Purchase));
      if (chkPurchase_Return.IsChecked.GetValueOrDefault())
        Vm.VarReportBindingColl.AddRange(Vm.VarReportColl.Where(s => s.type == LocalResources.LabelResources.Purchase_Return));
      if (chkSales_Ledger.IsChecked.GetValueOrDefault())
        Vm.VarReportBindingColl.AddRange(Vm.VarReportColl.Where(s => s.type == LocalResources.LabelResources.Sales));
      if (chkSales_Return.IsChecked.GetValueOrDefault())
        Vm.VarReportBindingColl.AddRange(Vm.VarReportColl.Where(s => s.type == LocalResources.LabelResources.Sales_Return));

      grdReportTax.ItemsSource = Vm.VarReportBindingColl;
      // Grouping on the type column gives one group for each included transaction type.
      grdReportTax.GroupBy("type");
    }

    private void btnExtract_Click(object sender, RoutedEventArgs e)
    {
      ExtractReport();
    }

    private void grdReportTax_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (grdReportTax.SelectedItem != null)
      {
        var report = grdReportTax.SelectedItem as VatReport;
      }
    }

    private void btnPrint_Click(object sender, RoutedEventArgs e)
    {
      UiServices.SetBusyState();
      // The checkbox is read at click time, so the preview follows the current tick, not the one
      // used for the last extract.
      if (chkSummaryReport.IsChecked.GetValueOrDefault())
      {
        // The cast to Window needs the page to be hosted directly in a Window; any other parent
        // makes the cast throw.
        UiServices.GridViewPreview(grdReportSummary, (Window)Parent);
      }
      else
      {
        UiServices.GridViewPreview(grdReportTax, (Window)Parent);
      }
    }

    private void txtToDate_LostFocus(object sender, RoutedEventArgs e)
    {
    }

    private void grdReportTax_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
    }
   
  }
}
