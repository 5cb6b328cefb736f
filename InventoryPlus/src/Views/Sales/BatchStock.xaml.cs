/*
 * Provides a dialog that returns a Sales_Ledger row for an item. Before showing it, the caller
 * sets stockLedgerColl and selectedItm and gives it a SalesViewModel as DataContext. The caller
 * may call DisplayExpireDate and may call DisplaySalesBatchList to switch from the batch grid to
 * the sales-ledger grid. A row can be picked in the visible grid or created through Add batch, and
 * each way sets SelectedRow and closes with DialogResult true. Escape closes it with DialogResult
 * false.
 */
using InventoryPlus.DataSet;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using InventoryPlus.ViewModel;
using Business.Entities.Entities;
using DevExpress.Xpf.Editors;
using Business.Entities;
using LocalResources;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for BatchStock.xaml
    /// </summary>
    public partial class BatchStock : Window
    {
        /// <summary>
        /// Rows shown by the grids; the caller fills this before the dialog loads.
        /// </summary>
        public List<Sales_Ledger> stockLedgerColl;
        /// <summary>
        /// The result, which the caller reads after a true DialogResult.
        /// </summary>
        public Sales_Ledger SelectedRow;
        /// <summary>
        /// The item used only by Add batch to build a new row.
        /// </summary>
        public Items selectedItm;

        public BatchStock()
        {
            InitializeComponent();
            this.Loaded += BatchStock_Loaded;
        }

        /// <summary>
        /// The grid is bound here, so stockLedgerColl must be set before the dialog is shown. With
        /// at least one row, the selection is cleared, row 0 gets focus, and the search panel is
        /// opened, or focused if it already exists.
        /// </summary>
        void BatchStock_Loaded(object sender, RoutedEventArgs e)
        {
            KeyDown += new KeyEventHandler(BatchStock_KeyDown);  
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            
            grdBatchDetails.ItemsSource = stockLedgerColl;
            if (stockLedgerColl != null && stockLedgerColl.Count > 0)
            {
                grdBatchDetails.UnselectAll();
                gvBatch.FocusedRowHandle = 0;
                if (gvBatch.SearchControl == null)
                    gvBatch.ShowSearchPanel(true);
                else
                    gvBatch.SearchControl.Focus();
            }

        }

        /// <summary>
        /// Hiding grdBatchDetails also makes the Select button act on the sales-ledger grid,
        /// because Button_Click decides by that grid's visibility.
        /// </summary>
        public void DisplaySalesBatchList()
        {
            grdBatchDetails.Visibility = Visibility.Hidden;
            grdPickBatchFromSalesLedger.Visibility = Visibility.Visible;
            grdPickBatchFromSalesLedger.ItemsSource = stockLedgerColl;
            pnlBatchDetails.Visibility = Visibility.Visible;
            if (gvSales.SearchControl == null)
                gvSales.ShowSearchPanel(true);
            else
                gvSales.SearchControl.Focus();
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

        /// <summary>
        /// Write-only switch that shows or hides the "expire_dt" column of the batch grid.
        /// </summary>
        public bool DisplayExpireDate
        {
            set 
            {
                if (value)
                {
                    grdBatchDetails.Columns["expire_dt"].Visible = true;
                }
                else
                {
                    grdBatchDetails.Columns["expire_dt"].Visible = false;
                }
            }
        }


        private void linkSelectFromSalesLedger_Click(object sender, RoutedEventArgs e)
        {
            // The row is carried in the clicked button's Tag.
            SelectedRow = (sender as Button).Tag as Sales_Ledger;
            CloseWithSuccess();
        }

        private void CloseWithSuccess()
        {
            DialogResult = true;
            this.Close();
        }

        private void btnAddBatch_Click(object sender, RoutedEventArgs e)
        {
            // An empty batch number shows a message and keeps the dialog open.
            if (txtBatchNo.Text.Length == 0)
            {
                MessageBox.Show(MessageResources.Enter_Valid_batch_number,MessageResources.Message,MessageBoxButton.OK,MessageBoxImage.Asterisk);
                return;
            }
            // Builds a new row from selectedItm, then stamps it with the typed batch number and
            // date.
            SelectedRow = addItem(selectedItm);
            SelectedRow.batch_no = txtBatchNo.Text;
            SelectedRow.batch_dt = txtBatchDate.DateTime;
            DialogResult = true;
            this.Close();
        }

        private void grdBatchDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (grdBatchDetails.SelectedItem != null)
            {
                SelectBatch();
            }
        }

        private void grdBatchDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // When a row is selected, Enter is marked handled and the row is picked. With no
                // selection, the first Enter selects row 0 and focuses the view, so a second Enter
                // picks that row.
                if (grdBatchDetails.SelectedItems.Count > 0)
                {
                    e.Handled = true;
                    SelectBatch();
                }
                else
                {
                    grdBatchDetails.SelectItem(0);
                    grdBatchDetails.View.Focus();
                }
            }
        }


        /// <summary>
        /// Copies id, name, rack, unit and stock quantity from the item and sets quantity 1, marks
        /// the row as new, and takes the sales type from the view model. Then it lets the view
        /// model fill in the selling rate.
        /// </summary>
        private Sales_Ledger addItem(Items selectedItem)
        {
            Sales_Ledger row = new Sales_Ledger();
            row.Item_Id = selectedItem.Id;
            row.item_name = selectedItem.name;
            row.qty = 1m;
            row.rack_no = selectedItem.rack_no;
            row.stock_qty = selectedItem.qty;
            row.IsNewEntry = true;
            row.type = Vm.SalesType;
            row.item=selectedItem;
            row.uom = selectedItem.unit;
            Vm.RefreshSellingRate(row, selectedItem);
            return row;
        }

        private void SelectBatch()
        {
            SelectedRow = grdBatchDetails.SelectedItem as Sales_Ledger;
            CloseWithSuccess();
        }

        private void SelectSalesReturn()
        {
            SelectedRow = grdPickBatchFromSalesLedger.SelectedItem as Sales_Ledger;
            CloseWithSuccess();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Only the "select" parameter acts; it picks from whichever grid is visible.
            if (btn.CommandParameter.ToString() == "select")
            {
                if (grdBatchDetails.Visibility == System.Windows.Visibility.Visible)
                {
                    SelectBatch();
                }
                else
                {
                    SelectSalesReturn();
                }
            }
        }

        private void grdPickBatchFromSalesLedger_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (grdPickBatchFromSalesLedger.SelectedItem != null)
            {
                SelectSalesReturn();
            }
        }

        private void grdPickBatchFromSalesLedger_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (grdPickBatchFromSalesLedger.SelectedItems.Count > 0)
                {
                    e.Handled = true;
                    SelectSalesReturn();
                }
            }
        }
    }
}
