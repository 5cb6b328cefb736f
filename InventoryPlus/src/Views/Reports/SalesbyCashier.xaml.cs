/*
 * A window that searches sale headers by date range, cashier and sale type and lists the results
 * in a grid with a bill count and cash and net totals. The Vm property reads the window's
 * DataContext, so a ReportsViewModel has to be set there before a search runs. Loaded sets the
 * date limits and the grid totals, starts the grid on an empty list and makes Escape close the
 * window. The Search button builds a filter string from the checked options and replaces the
 * grid's list with what Vm returns.
 */
namespace InventoryPlus.Views.Reports
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using InventoryPlus.Library;
    using System.Windows.Input;
    using Microsoft.Reporting.WinForms;
    using System.Globalization;
    using Business.Entities.Entities;
    using System.Windows.Markup;
    using System.Collections.Generic;
    using Common.Utilities;

    /// <summary>
    /// Interaction logic for SalesbyCashier.xaml
    /// </summary>
    public partial class SalesbyCashier : Window
    {
        #region Constructor
        public SalesbyCashier()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SalesbyCashier_Loaded);
        }
               
        /// <summary>
        /// Vm casts DataContext, the ReportsViewModel the XAML binds.
        /// </summary>
        public ViewModel.ReportsViewModel Vm
        {
            get
            {
                // The property returns null when DataContext is null and throws when DataContext
                // holds another type.
                return (ViewModel.ReportsViewModel)this.DataContext;
            }
        }

        void SalesbyCashier_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            txtFromDate.MinValue = Utility.Instance.FyearStart;
            txtFromDate.MaxValue = Utility.Instance.FyearEnd;
            txtToDate.MaxValue = Utility.Instance.FyearEnd;
            // Escape handling is attached on load and closes the window.
            this.KeyDown += new KeyEventHandler(SalesTransaction_KeyDown);
            SalesDetail = new List<Sales_header>();
            // The grid starts bound to an empty list until the first search.
            grdSales.ItemsSource = SalesDetail;
            txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
            txtToDate.DateTime = Utility.Instance.LoginDate;
            grdSales.TotalSummary.Add(DevExpress.Data.SummaryItemType.Count, "bill_no");
            // Each sum is shown with a format built as "{0:" + Utility.Currency + "}".
            grdSales.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "cash_amt").DisplayFormat = "{0:" + Utility.Currency + "}";
            grdSales.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "net_amount").DisplayFormat = "{0:" + Utility.Currency + "}";
        }

        #endregion
        public List<Sales_header> SalesDetail;
        void SalesTransaction_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Both checks run on every click and are not exclusive; the CommandParameter chooses
            // between searching and previewing the grid.
            if ((sender as Button).CommandParameter.ToString() == "Search")
            {
                SearchInvoice();
            }

            if (btn.CommandParameter.ToString() == "Preview")
            {
                UiServices.GridViewPreview(grdSales, this);
            }
        }

        private void SearchInvoice()
        {
            string filter = "";
            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked.
            if (chkByDate.IsChecked == true)
            {
                // Both bounds are inclusive and compare only the date part of bill_dt.
                filter = string.Format(" date(bill_dt)>=date('{0}') and date(bill_dt)<=date('{1}') ",
                        txtFromDate.DateTime.ConvertToDbStringDateOnly(), txtToDate.DateTime.ConvertToDbStringDateOnly());
            }
            // The cashier filter is added only when a user is actually chosen, and it uses that
            // user's Id.
            if (chkByUsers.IsChecked == true && cmbUsers.SelectedItemValue != null)
            {
                if (filter.Length > 0)
                    filter += " and ";
                filter += string.Format(" createdBy={0} ", ((Users)cmbUsers.SelectedItemValue).Id.ToString());
            }
            // Index 0 adds type 'S' and index 1 adds type 'C'; any other index adds nothing. For
            // example, by-date plus index 1 gives the date range " and  type='C' ".
            if (chkType.IsChecked == true && (cmbType.SelectedIndex == 0 || cmbType.SelectedIndex == 1))
            {
                if (filter.Length > 0)
                    filter += " and ";
                if (cmbType.SelectedIndex == 0)
                {
                    filter += string.Format(" type='{0}' ", "S");
                }
                if (cmbType.SelectedIndex == 1)
                {
                    filter += string.Format(" type='{0}' ", "C");
                }
            }
            // Without any criterion no query is run, and only a message is shown.
            if (filter.Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Select_criteria_to_filter, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            UiServices.SetBusyState();

            // The result replaces SalesDetail, and the grid is rebound to the new list.
            SalesDetail = Vm.SearchInvoiceByCashiers(filter);
            grdSales.ItemsSource = SalesDetail;
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
