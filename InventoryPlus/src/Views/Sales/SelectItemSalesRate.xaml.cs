/*
 * Lists the Sales_invoice records given in SalesInvoice so the user can pick one. A double-click
 * or a row's select button stores the chosen invoice in SelectedInvoice and closes with
 * DialogResult true. Escape closes with DialogResult false, so the caller fills SalesInvoice
 * before showing the dialog and reads SelectedInvoice afterward.
 */
using Business.Entities.Entities;
using DevExpress.Xpf.Grid;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SelectItemSalesRate.xaml
    /// </summary>
    public partial class SelectItemSalesRate : Window
    {
        public List<Sales_invoice> SalesInvoice;
        public Sales_invoice SelectedInvoice;

        public SelectItemSalesRate()
        {
            InitializeComponent();
            Loaded += SelectItemSalesRate_Loaded;
        }

        void SelectItemSalesRate_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            grdItemSales.ItemsSource = SalesInvoice;
            KeyDown += new KeyEventHandler(BatchStock_KeyDown);        
        }

        /// <summary>
        /// Only hides the invoice grid; nothing else is changed.
        /// </summary>
        public void DisplaySalesBatchList()
        {
            grdItemSales.Visibility = Visibility.Hidden;
        }

        private void BatchStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                this.Close();
            }
        }

        public SalesViewModel Vm
        {
            get { return (SalesViewModel)this.DataContext; }
        }

        private void CloseWithSuccess()
        {
            DialogResult = true;
            this.Close();
        }

        private void grdItemSales_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected row does nothing.
            if (grdItemSales.SelectedItem == null)
                return;
            else
            {
                SelectedInvoice = grdItemSales.SelectedItem as Sales_invoice;
                CloseWithSuccess();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.CommandParameter.ToString() == "select")
            {
                // The button sits in a grid cell, so its DataContext is the cell's GridCellData,
                // and RowData.Row is that row's invoice, whatever row is selected.
                SelectedInvoice = (Sales_invoice)((GridCellData)btn.DataContext).RowData.Row;
                CloseWithSuccess();
            }
        }
    }
}
