/*
 * Maintains ledger heads through one AccountInfoViewModel taken from the service locator, whose
 * SelectedItem is the edited ledger and whose LedgerColl is the existing list. Picking a grid row
 * loads that ledger for editing. Save inserts or updates after validation, and Delete removes a
 * ledger only when no transaction uses it; both end in RefreshScreen. RefreshScreen starts a blank
 * entry. When the owner window is showing the purchase or voucher page, it also reloads that
 * page's accounts in the background, so changed ledgers appear there.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using InventoryPlus.ViewModel;
using InventoryPlus.Library;
using CommonServiceLocator;
using NLog;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for HeadsDlg.xaml
    /// </summary>
    public partial class HeadsDlg : Window
    {
        static Logger _logger = LogManager.GetCurrentClassLogger();
        public HeadsDlg()
        {
            InitializeComponent();
            // The Vm property below reads this same object back by casting DataContext.
            DataContext = ServiceLocator.Current.GetInstance<AccountInfoViewModel>();
            Loaded += new RoutedEventHandler(HeadsDlg_Loaded);
            KeyDown += new KeyEventHandler(HeadsDlg_KeyDown);
        }

        void HeadsDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // The modifier test is a bitwise mask, so Ctrl+Shift+F also opens search; marking the
            // event handled keeps the keystroke from reaching the focused control.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (grdLedger.View.SearchControl == null)
                {
                    grdLedger.View.ShowSearchPanel(true);
                }
                else
                {
                    grdLedger.View.SearchControl.Focus();
                }
            }
        }

        void HeadsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the window's XML language from the current culture, so bound numbers and dates
            // format by the user's locale instead of WPF's default en-US.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            RefreshScreen();
        }

        public AccountInfoViewModel Vm
        {
            get
            {
                return (AccountInfoViewModel)DataContext;
            }

        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }

        /// <summary>
        /// Resets the form to an empty new entry: parent pages reload, the type box and grid
        /// selection clear, and a fresh Heads (opening balance 0, CR, group 1) becomes the edited
        /// item. Its Id stays at the default, not above 0, so saving it takes the insert path.
        /// </summary>
        void RefreshScreen()
        {
            refreshAllReference();
            obType.SelectedIndex = 0;
            grdLedger.SelectedItem = null;
            Vm.SelectedItem = new Business.Entities.Entities.Heads() { interstate_party = false, ob = 0, obtype = "CR", Group_Id = 1 };
            txtName.Focus();
        }
        /// <summary>
        /// Reacts only when the owner is MainWindow; the frame's page is recognised by ToString,
        /// which for a class not overriding it returns the full type name.
        /// </summary>
        void refreshAllReference()
        {
            var main = Owner as MainWindow;
            if (main != null)
            {
                if (main._mainFrame.Content.ToString() == "InventoryPlus.Views.Purchase")
                {
                    // The reload runs as a thread-pool task so the dialog does not wait for it;
                    // the string passed is only the task's AsyncState and the lambda ignores it.
                    var t = new System.Threading.Tasks.Task((obj) =>
                    {
                        ServiceLocator.Current.GetInstance<PurchaseViewModel>().onLoad();
                    },
                    "refreshParentPurchaseInProgress");
                    t.Start();
                }
                if (main._mainFrame.Content.ToString() == "InventoryPlus.Views.Voucher")
                {
                    var t = new System.Threading.Tasks.Task((obj) =>
                    {
                        var sl= ServiceLocator.Current.GetInstance<VoucherViewModel>();
                       
                        sl.loadAccounts();
                        // RefreshHeads touches the Voucher page's controls, so it is marshalled to
                        // the UI thread at ContextIdle priority after the accounts load on the
                        // task thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            (main._mainFrame.Content as Voucher).RefreshHeads();
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                       
                    },
                    "refreshParentVoucherInProgress");
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Checks stop at the first failure: a selection, MasterEntryContributor access, not the
        /// cash account group, and no use in purchase, sales or general transactions; then a
        /// confirmation.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null)
                return;
            if (!InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The cash account setting is compared with Group_Id, so every ledger in that group is
            // refused.
            if (Vm.SelectedItem.Group_Id == InventoryPlus.Library.Utility.Instance.CashAccount)
            {
                MessageBox.Show(LocalResources.MessageResources.Special_ledger_cannot_be_deleted, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            long _purchaseCnt = 0, _salesCnt = 0, _generalCnt = 0;
            Vm.IsLedgerExistInTransaction(Vm.SelectedItem.Id, out _purchaseCnt, out _salesCnt, out _generalCnt);
            if (_purchaseCnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_purchase_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (_salesCnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_sales_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (_generalCnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_general_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // No is the default button, so pressing Enter keeps the ledger.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.head, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }
            Vm.Save((int)Utility.StatusType.delete);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            RefreshScreen();
        }
        /// <summary>
        /// Checks selection, a non-blank name, a group other than 0, then access; a positive Id
        /// updates the ledger, anything else inserts.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null)
            {
                return;
            }
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (Vm.SelectedItem.Group_Id == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Group_Name_CannotBe_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (!InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.head, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.Save((int)Utility.StatusType.modify);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            }
             
            else
            {
                // Both sides are trimmed and upper-cased, so an existing head "Cash " blocks a new
                // name "cash"; a null name skips the test.
                if (Vm.SelectedItem != null && Vm.SelectedItem.name != null && Vm.LedgerColl.Where(s => s.head.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Name_Already_Exists, LocalResources.MessageResources.NotSaved);
                    return;
                }
                
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                Vm.Save((int)Utility.StatusType.New);
                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            }
            RefreshScreen();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Only the row button with CommandParameter "select" does anything.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.CommandParameter.ToString() == "select")
            {
                var selectedId = ((Business.Entities.Entities.Heads)(btn.DataContext as DevExpress.Xpf.Grid.GridCellData).RowData.Row).Id;
                UiServices.SetBusyState();
                // The ledger is looked up again in LedgerColl by Id, so the edited object is the
                // collection's instance; the result is null if no entry has that Id.
                Vm.SelectedItem = Vm.LedgerColl.Where(s => s.Id == selectedId).FirstOrDefault();
            }
        }

    }
}
