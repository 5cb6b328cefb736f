/*
 * Code-behind for a search window that lists sales invoices and hands a chosen one to the
 * SalesViewModel taken from DataContext. On load it limits dates to the financial year, defaults
 * both dates to today and runs a first search. SearchInvoice turns the checked criteria into a
 * filter string for Vm.SearchInvoice and keeps the result in SalesDetail. The grid shows that
 * list, and the select button reads back from it. Selecting an invoice loads it into the view
 * model and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using InventoryPlus.DataSet;
using InventoryPlus.ViewModel;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using Common.Utilities;
using LocalResources;
namespace InventoryPlus.Views.Sales
{
    public partial class SalesTransaction : Window
    {
        public List<Sales_header> SalesDetail;
        public SalesTransaction()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SalesTransaction_Loaded);
        }

        /// <summary>
        /// Vm is only a cast of DataContext, so the caller must set a SalesViewModel as DataContext
        /// before the window is used.
        /// </summary>
        public SalesViewModel Vm
        {
            get { return (SalesViewModel)this.DataContext; }

        }

        void SalesTransaction_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the current culture so bound dates and numbers are formatted locally.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // Printing requires the reports view right.
            btnPrint.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView);

            // The from-date is kept inside the financial year; the to-date gets only the upper
            // bound.
            txtFromDate.MinValue = Utility.Instance.FyearStart;
            txtFromDate.MaxValue = Utility.Instance.FyearEnd;
            txtToDate.MaxValue = Utility.Instance.FyearEnd;
            txtFromDate.DateTime = DateTime.Now;
            txtToDate.DateTime = DateTime.Now;

            this.KeyDown += new KeyEventHandler(SalesTransaction_KeyDown);
            SalesDetail = new List<Sales_header>();
            grdSales.ItemsSource = SalesDetail;
            SearchInvoice();
        }

        void SalesTransaction_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// One handler serves every button, and CommandParameter picks search, select or print.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.CommandParameter.ToString() == "search")
            {
                SearchInvoice();
            }

            if (btn.CommandParameter.ToString() == "select")
            {
                // Reads the bill number from the grid row behind the clicked button. It then finds
                // the matching header in SalesDetail and passes its number, date and type to
                // FindSale.
                long selectedId = ((Business.Entities.Entities.Sales_header)((DevExpress.Xpf.Grid.GridCellData)btn.DataContext).RowData.Row).bill_no;
                UiServices.SetBusyState();
                var item = SalesDetail.Where(s => s.bill_no == selectedId).FirstOrDefault();
                Vm.FindSale(item.bill_no, item.bill_dt, item.type);
                this.Close();
            }

            if (btn.CommandParameter.ToString() == "print")
            {
                // Previews the grid for printing, passing this window's Parent as the owner
                // window.
                UiServices.GridViewPreview(grdSales, (Window)this.Parent);
            }
        }


        /// <summary>
        /// Each checked criterion adds a clause, and clauses are joined by "and". For example, date
        /// plus customer 5 gives the date-range clause followed by Head_Id=5.
        /// </summary>
        private void SearchInvoice()
        {
            string filter = "";
            if (chkByDate.IsChecked == true)
            {
                filter = string.Format(" date(bill_dt)>=date('{0}') and date(bill_dt)<=date('{1}') ", txtFromDate.DateTime.ConvertToDbStringDateOnly(), txtToDate.DateTime.ConvertToDbStringDateOnly());

            }

            // The customer filter is skipped when no customer is selected, even if its box is
            // checked.
            if (chkByCustomer.IsChecked == true && cmbCustomer.SelectedIndex != -1)
            {
                if (filter.Length > 0) filter = filter + " and ";
                filter = filter + string.Format(" Head_Id={0} ", ((Business.Entities.Entities.Heads)cmbCustomer.SelectedItem).Id);
            }

            if (chkByNo.IsChecked == true)
            {
                if (filter.Length > 0) filter = filter + " and ";

                long billNo;
                // Text that does not parse leaves billNo at 0, so the search then asks for bill_no
                // 0.
                long.TryParse((txtBillNO.Text ?? "").Trim(), out billNo);
                filter = filter + string.Format(" bill_no= {0} ", billNo);
            }


            if (chkByRefNo.IsChecked == true && !string.IsNullOrWhiteSpace(txtRefNO.Text))
            {
                if (filter.Length > 0) filter = filter + " and ";

                // Single quotes are doubled so the reference stays inside its quoted literal.
                filter = filter + string.Format(" ref_no= '{0}' ", txtRefNO.Text.Replace("'", "''"));
            }

            // With no criterion, a message is shown and no query runs, so the grid keeps its
            // previous rows.
            if (filter.Length == 0)
            {
                MessageBox.Show(MessageResources.Select_criteria_to_filter, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            UiServices.SetBusyState();
            // The row limit defaults to 50 and is replaced only by text that parses as an integer,
            // so "abc" keeps 50.
            string limitQry = "50";
            if (txtTotalRecords.Text.Length > 0)
            {
                int limit;
                if (int.TryParse(txtTotalRecords.Text.Trim(), out limit))
                {
                    limitQry = limit.ToString();
                }
            }
            // SalesDetail and the grid source are replaced together, so select lookups match what
            // the grid shows.
            SalesDetail = Vm.SearchInvoice(filter, limitQry, false);
            grdSales.ItemsSource = SalesDetail;
        }

    }

}
