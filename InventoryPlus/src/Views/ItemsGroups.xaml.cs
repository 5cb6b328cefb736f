/*
 * Code-behind for a window that views, creates, updates and deletes item groups through an
 * ItemsGroupsViewModel taken from the service locator and used as DataContext. Every action works
 * on Vm.SelectedGroupItem and writes through Vm.SaveGroup, which is called with 1 to create, 2 to
 * update and 3 to delete. After a create or a delete the form is reset through CreateNewGroup,
 * while an update leaves the group selected. A create also reloads the item-details view model in
 * the background when that page is open in the owner window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.ViewModel;
using System.Windows.Threading;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using InventoryPlus.Library;
using Business.Entities.Entities;
using CommonServiceLocator;


namespace InventoryPlus.Views
{
    public partial class ItemsGroups : Window
    {
        public ItemsGroups()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<ItemsGroupsViewModel>();
            this.Loaded += ItemsGroups_Loaded;
        }

        void ItemsGroups_Loaded(object sender, RoutedEventArgs e)
        {
            // Bindings then format numbers and dates with the current culture instead of the WPF
            // default language.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            // The group list loads only with contributor or view rights; without them the form
            // still opens on a blank group.
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) ||
                Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                Vm.onLoadItemsGroups();
                cmbStock_type.SelectedIndex = 0;
            }
            this.txtName.Focus();

            CreateNewGroup();
        }

        /// <summary>
        /// Every handler reaches the view model through this cast, so DataContext must stay an
        /// ItemsGroupsViewModel.
        /// </summary>
        public InventoryPlus.ViewModel.ItemsGroupsViewModel Vm
        {
            get { return (ItemsGroupsViewModel)DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewGroup();
        }

        /// <summary>
        /// Clears the grid selection, disables delete and selects a new group with fixed default
        /// head ids. Its stock_type of 0 is rejected on save, so a stock type must be picked before
        /// saving.
        /// </summary>
        private void CreateNewGroup()
        {
            this.grdGroups.SelectedItem = null;
            Vm.IsDeleteBtnEnable = false;
            Vm.SelectedGroupItem = new Item_groups
            {
                show_batchno = false,
                show_expiredt = false,
                purchase_Head_Id = 2,
                purchaseReturn_Head_Id = 2,
                sales_Head_Id = 3,
                SalesReturn_Head_Id = 3,
                stock_type = 0
            };

            this.txtName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Groups with an Id of 1 or lower are never deleted, which also skips a new unsaved
            // group; a null name counts as no selection.
            if (Vm.SelectedGroupItem == null || Vm.SelectedGroupItem.group_name == null || Vm.SelectedGroupItem.Id <= 1) return;
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }


            // A group that GroupNameExistInItem reports as used by items is not deleted.
            if (this.Vm.GroupNameExistInItem(Vm.SelectedGroupItem.Id))
            {
                MessageBox.Show(LocalResources.MessageResources.Group_Exist_in_material, LocalResources.MessageResources.NotSaved);
                return;
            }
            // No is the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_delete_the_Group + " " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand,MessageBoxResult.No) == MessageBoxResult.No) return;

            Vm.SaveGroup(3);

            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);

            CreateNewGroup();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            // The checks run in this order: selection, contributor right, non-blank name, then
            // nonzero stock type. The first one that fails shows its message and stops the save.
            if (Vm.SelectedGroupItem == null) return;
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SelectedGroupItem != null && string.IsNullOrWhiteSpace(Vm.SelectedGroupItem.group_name))
            {
                MessageBox.Show(LocalResources.MessageResources.Group_Name_CannotBe_Blank, LocalResources.MessageResources.NotSaved);
                return;
            }
            if (Vm.SelectedGroupItem != null && Vm.SelectedGroupItem.stock_type == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Stock_Maintenance_Cannot_Blank, LocalResources.MessageResources.NotSaved);
                return;
            }

            // Trimming here means both the update and the create path store the name without
            // surrounding spaces.
            Vm.SelectedGroupItem.group_name = Vm.SelectedGroupItem.group_name.Trim();
            // A positive Id marks a group that is already saved; it is updated and stays selected.
            if (Vm.SelectedGroupItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update_the_Group + " " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                Vm.SaveGroup(2);

                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                
            }
            else
            {
                // New names are compared trimmed and upper-cased against the loaded
                // Vm.ItemsGroups. For example, " food " is blocked by an existing "Food" because
                // both become "FOOD". This check runs only on the create path.
                if (Vm.SelectedGroupItem != null && Vm.SelectedGroupItem.group_name != null
                    && Vm.ItemsGroups.Where(s => s.group_name.Trim().ToUpper() == Vm.SelectedGroupItem.group_name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Group_already_exist, LocalResources.MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Create_the_Group + " " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                Vm.SaveGroup(1);

                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully,LocalResources.MessageResources.Saved);

                CreateNewGroup();

                refreshAllReference(); 
            }




        }
        /// <summary>
        /// Reloads only when the owner is the MainWindow and the string form of its frame content
        /// is the ItemsDetail type name. ItemDetailsViewModel.onLoad then runs on a thread-pool
        /// task that is not awaited; the string given to the Task is only its state object.
        /// </summary>
        void refreshAllReference()
        {

            MainWindow mw = this.Owner as MainWindow;
            if (mw != null && mw._mainFrame.Content.ToString() == "InventoryPlus.Views.ItemsDetail")
            {
                var task = new System.Threading.Tasks.Task(delegate
                {
                    ItemDetailsViewModel itemDetailsViewModel = ServiceLocator.Current.GetInstance<ItemDetailsViewModel>();
                    itemDetailsViewModel.onLoad();
                }, "refreshParentInProgress");
               task.Start();
            }


        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stock type 2 enables the expiry-date checkbox and stock type 0 disables it; any other
        /// value leaves the checkbox as it was.
        /// </summary>
        private void cmbStock_type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (Vm.SelectedGroupItem.stock_type != 0)
            {
                if (Vm.SelectedGroupItem.stock_type == 2)
                {
                    if (this.chkShowExpiredDate != null)
                    {
                        this.chkShowExpiredDate.IsEnabled = true;
                    }
                }
            }
            else
            {
                if (this.chkShowExpiredDate != null)
                {
                    this.chkShowExpiredDate.IsEnabled = false;
                }

            }
        }


    }
}
