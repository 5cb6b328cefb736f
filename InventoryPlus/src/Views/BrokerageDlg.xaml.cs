/*
 * Dialog for maintaining brokerage records. It takes a BrokerageViewModel from the service
 * locator, loads data on Loaded when the user has view rights, and keeps an editable SelectedItem
 * that the form binds to. Save and Delete check rights and input, ask for confirmation, then call
 * Vm.SaveBroker with mode 1 (add), 2 (update) or 3 (delete), matching the messages shown
 * afterwards. Each reset through RefreshScreen also asks an open SalesEntry page in the owning
 * MainWindow to reload its lookups. Grid row buttons and Ctrl+F drive selection and searching.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using InventoryPlus.Library;
using LocalResources;
using NLog;
using System.Windows.Markup;
using CommonServiceLocator;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for BrokerageDlg.xaml
    /// </summary>
    public partial class BrokerageDlg : Window
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public BrokerageDlg()
        {
            InitializeComponent();
            // The view model is resolved before any handler runs, because Vm simply casts
            // DataContext and every handler below depends on it.
            DataContext = ServiceLocator.Current.GetInstance<ViewModel.BrokerageViewModel>();
            this.Loaded += Traders_Loaded;
            this.KeyDown += BrokerageDlg_KeyDown;
        }

        private void BrokerageDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+F is marked handled so the key does not also reach the focused control. The
            // first press opens the grid's search panel, and later presses only move focus into
            // the existing one.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;

                if (grdBroker.View.SearchControl == null)
                    grdBroker.View.ShowSearchPanel(true);
                else
                    grdBroker.View.SearchControl.Focus();
            }
        }

        private void Traders_Loaded(object sender, RoutedEventArgs e)
        {
            // Applying the current culture's language tag makes bindings in this window format
            // numbers and dates for the user's culture, not the WPF default.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView) || Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                // Data is loaded only with view rights, but the form is reset either way, so a
                // user without rights still gets an empty new record.
                Vm.onLoad();
            }
            RefreshScreen();
        }

        public ViewModel.BrokerageViewModel Vm
        {
            get { return (ViewModel.BrokerageViewModel)DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }

        private void RefreshScreen()
        {
            // Every reset replaces the bound item with a fresh Brokerage whose Type_Id is 1 and Id
            // is unset, so the next Save goes down the add path.
            Vm.SelectedItem = new Brokerage() {  Type_Id = 1};
            txtName.Focus();
            refreshAllReference();
        }

        private void refreshAllReference()
        {
            var mainWindow = Owner as MainWindow;
            if (mainWindow != null)
            {
                // The page type is recognised by the full type name that Content.ToString()
                // returns. Any other page, or no MainWindow owner, is left alone.
                if (mainWindow._mainFrame.Content.ToString() == "InventoryPlus.Views.SalesEntry")
                {
                    var sw = (mainWindow._mainFrame.Content as SalesEntry);
                    sw.Vm.onLoadOthers();
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null)
                return;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            long q;
            // A positive count in q blocks deletion, so a broker still referenced by sales
            // transactions is kept.
            Vm.IsTraderExistInInvoice(Vm.SelectedItem.Id, out q);
            if (q > 0)
            {
                MessageBox.Show(MessageResources.Account_exist_in_sales_transaction, MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The default button is No, so pressing Enter on the prompt cancels the delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.name, MessageResources.Warning,
                MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            Vm.SaveBroker(3);

            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);

            RefreshScreen();
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Rights are checked before any input validation, so a user without contributor access
            // sees only the access message.
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SelectedItem == null)
                return;

            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(MessageResources.Name_Cannot_Be_Blank, MessageResources.Message,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // SelectedIndex is -1 when nothing is chosen, which is the only value this check
            // rejects.
            if (cmbBrokerageType.SelectedIndex <= -1)
            {
                MessageBox.Show(MessageResources.BrokerageType_Cannotbe_blank, MessageResources.Message,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // A positive Id means the record already exists and is updated. Otherwise it is new
            // and must first pass the duplicate-name check.
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.name,
                    MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveBroker(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
            }
            else
            {
                // Names are compared after trimming and upper-casing, so " smith " and "SMITH"
                // count as the same broker and the new one is refused.
                if (Vm.SelectedItem != null && Vm.SelectedItem.name != null && Vm.BrokerColl.Where(s => s.name.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(MessageResources.Name_Already_Exists, MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name,
                          MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveBroker(1);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
            }

            RefreshScreen();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmbBrokerageType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 caps the amount at 100 and clears any positive value. Every other type
            // allows up to Int32.MaxValue. For example, switching to index 0 with 250 entered sets
            // the value to 0 and the maximum to 100, while switching to index 1 keeps 250.
            var maxValue = Int32.MaxValue;
            var percentageMax = 100;

            if (cmbBrokerageType.SelectedItem == null)
                return;

            lblAmountType.Content = (cmbBrokerageType.SelectedItem as InventoryPlus.DataSet.ChoiceList).DisplayName;

            // The handler can fire while the window is still being built. It returns here if
            // txtAmount is not yet assigned, after the label has already been updated.
            if (txtAmount == null)
                return;

            txtAmount.MaxValue = maxValue;
            if (cmbBrokerageType.SelectedIndex == 0)
            {
                if (txtAmount.Value > 0)
                {
                    txtAmount.Value = (0);
                }
                txtAmount.MaxValue = percentageMax;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            // Only buttons whose CommandParameter is "select" act. The grid row's Brokerage is
            // looked up again by Id in BrokerColl, so SelectedItem is the collection's own
            // instance rather than the row object.
            if (btn.CommandParameter.ToString() == "select")
            {
                var selectedId = (btn.DataContext as DevExpress.Xpf.Grid.GridCellData).RowData.Row as
                            Business.Entities.Entities.Brokerage;
                UiServices.SetBusyState();
                Vm.SelectedItem = Vm.BrokerColl.Where(s => s.Id == selectedId.Id).FirstOrDefault();

            }

        }
    }
}
