using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using Business.Entities.Entities;
using Common.Utilities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Adds, edits and deletes one item: its fields, rates per price list, units of measure and
    /// opening stock. ItemsGroups finds this page in the main frame by its type name.
    /// </summary>
    public partial class ItemsDetail : Page
    {
        public ItemsDetail()
        {
            InitializeComponent();
            Loaded += ItemsDetail_Loaded;
        }

        public ItemDetailsViewModel Vm => (ItemDetailsViewModel)DataContext;

        void ItemsDetail_Loaded(object sender, RoutedEventArgs e)
        {
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            Vm.onLoad();

            // The extra fields show only where LoadCustomField gives a label.
            Vm.LoadCustomField();
            var panels = new[] { pnlFld1, pnlFld2, pnlFld3, pnlFld4, pnlFld5 };
            var labels = new[] { lblFld1, lblFld2, lblFld3, lblFld4, lblFld5 };
            for (int i = 0; i < panels.Length; i++)
            {
                var field = Vm.CustomfieldItemsColl.FirstOrDefault(s => s.Id == i + 1);
                panels[i].Visibility = field == null ? Visibility.Collapsed : Visibility.Visible;
                labels[i].Content = field == null ? null : field.label;
            }
        }

        private void lstItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstItems.SelectedItem != null)
                Vm.SelectedItem = (Items)lstItems.SelectedItem;
        }

        /// <summary>
        /// The group sets the stock type: quantity items take one opening quantity, batch items
        /// their opening stock batch by batch.
        /// </summary>
        private void cmbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var group = cmbGroup.SelectedItem as Item_groups;
            int stockType = group == null ? 0 : group.stock_type;
            lblStockType.Text = group == null ? "" : ((Utility.StockType)stockType).GetDescription();
            pnlOpeningQty.Visibility = stockType == (int)Utility.StockType.Quantity ? Visibility.Visible : Visibility.Collapsed;
            grdBatch.Visibility = stockType == (int)Utility.StockType.Batch ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            lstItems.SelectedItem = null;
            Vm.onLoad();
        }

        private void btnAddUom_Click(object sender, RoutedEventArgs e)
        {
            Vm.AddUnitofmeasures(Vm.SelectedItem.unit.GetValueOrDefault());
        }

        private void btnDeleteUom_Click(object sender, RoutedEventArgs e)
        {
            Vm.DeleteUnitofmeasures(grdUom.SelectedItem as Item_uom);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Edits still open in the grids are written to their rows first.
            grdRates.CommitEdit(DataGridEditingUnit.Row, true);
            grdUom.CommitEdit(DataGridEditingUnit.Row, true);
            grdBatch.CommitEdit(DataGridEditingUnit.Row, true);
            if (!string.IsNullOrEmpty(Vm.SelectedItem.Error))
            {
                MessageBox.Show(Vm.SelectedItem.Error, LocalResources.MessageResources.NotSaved);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            // Id 0 is the new item onLoad made; any other came from the list.
            bool isNew = Vm.SelectedItem.Id == 0;
            Vm.Save(isNew ? 1 : 2);
            MessageBox.Show(isNew ? LocalResources.MessageResources.Added_Sucessfully : LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            Vm.onLoad();
        }

        /// <summary>
        /// An item on a purchase or sales bill is not deleted; its opening stock goes with it.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            long purchase, sales;
            Vm.IsItemExistInInvoice(Vm.SelectedItem.Id, out purchase, out sales);
            if (purchase > 0 || sales > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Can_not_be_deleted, LocalResources.MessageResources.NotSaved);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No) return;

            Vm.Save(3);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            Vm.onLoad();
        }
    }
}
