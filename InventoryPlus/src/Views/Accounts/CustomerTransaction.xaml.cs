/*
 * Edits a grid of bill-wise payments, Customer_Transaction, against a limit held in AmountVRA.
 * When the window loads, it adds a currency-formatted sum of the paid column, focuses the first
 * row and opens the editor on the sixth visible column. When focus leaves a row while the paid
 * total is over the limit, the handler may lower that row's paid amount and marks the event
 * handled. Both properties must be set before the window is shown.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.DataSet;
using InventoryPlus.Library;


namespace InventoryPlus.Views.Accounts
{
    /// <summary>
    /// Interaction logic for CustomerTransaction.xaml
    /// </summary>
    public partial class CustomerTransaction : Window
    {
        public decimal AmountVRA { get; set; }
        public ObservableCollection<Invoice_BillWise_payment> Customer_Transaction { get; set; }

        private void CustomerTransaction_Loaded(object sender, RoutedEventArgs e)
        {
            grdTransaction.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, "paid").DisplayFormat = "{0:" + InventoryPlus.Library.Utility.Currency + "}";
            
            gv.FocusedRowHandle = 0;

            // Index 5 requires at least six visible columns in the grid view.
            grdTransaction.CurrentColumn = gv.VisibleColumns[5];

            gv.ShowEditor();
        }


        public CustomerTransaction()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CustomerTransaction_Loaded);
        
        
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Posts any pending cell edit, so the last typed value reaches the bound item before
            // the window closes.
            gv.PostEditor();
            Close();
        }

        private void grdTransaction_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            Invoice_BillWise_payment item = e.OldItem as Invoice_BillWise_payment;
           
                    if (item!=null)
                    {
                        if (Customer_Transaction.Sum(s=> s.paid)  > AmountVRA)
                             {
                                 // The row being left is refilled with its balance minus the other
                                 // rows' paid total, when that fits the limit. With limit 100 and
                                 // rows paid 60 and 70 (balance 80), the others total 60, so the
                                 // row becomes 80 - 60 = 20.
                                 if ((item.balance - (Customer_Transaction.Sum(s => s.paid) - item.paid)) <= AmountVRA)
                                 {
                                    item.paid = item.balance - (Customer_Transaction.Sum(s => s.paid) - item.paid);
                                 }
                                e.Handled=true;

                             }
                    }

           
        }
    }
}
