/*
 * Code-behind for a window that maintains unit types through a UnitViewModel taken from the
 * service locator and used as DataContext. Loading fills the unit list only for users with
 * contributor or view rights, then starts a blank unit. Save and delete act on Vm.SelectedUnitItem
 * and call Vm.SaveUnit with 1 to create, 2 to update or 3 to delete; after a successful call the
 * form resets to a blank unit. Binding validation errors are counted into Vm.UnitErrors.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using CommonServiceLocator;


namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsUnits.xaml
    /// </summary>
    public partial class ItemsUnits : Window
    {
        public ItemsUnits()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<UnitViewModel>();
            this.Loaded +=new RoutedEventHandler(ItemsUnits_Loaded);

        }

        void ItemsUnits_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown += ItemsUnits_KeyDown;

            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) ||
                Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                Vm.onLoadUnitType();
                
            }

            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            CreateNewUnit();
            this.txtName.Focus();
        }

        void ItemsUnits_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Every handler reaches the view model through this cast, so DataContext must stay a
        /// UnitViewModel.
        /// </summary>
        public InventoryPlus.ViewModel.UnitViewModel Vm
        {
            get { return (UnitViewModel)DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewUnit();
        }

        /// <summary>
        /// The new unit starts with an empty name, an empty symbol and decimal_part 0; the grid
        /// selection is not cleared here.
        /// </summary>
        private void CreateNewUnit()
        {

            Vm.SelectedUnitItem = new Unit_type
            {
                decimal_part=0,
                name=string.Empty,
                symbol=string.Empty
            };
           

            this.txtName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only Id 1 is protected from deletion here; other Ids, including 0, go on to the
            // rights check and the confirmation.
            if (Vm.SelectedUnitItem == null || Vm.SelectedUnitItem.Id == 1) return;
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // No is the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_delete_the_Unit + " " + Vm.SelectedUnitItem.name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand,MessageBoxResult.No) == MessageBoxResult.No) return;

            Vm.SaveUnit(3);

            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);

            CreateNewUnit();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedUnitItem == null) return;
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The update path is chosen when Vm.SelectedUnitType has a nonzero Length, not by the
            // unit's Id; otherwise the unit is treated as new.
            if (Vm.SelectedUnitType != null && Vm.SelectedUnitType.Length > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update_the_Unit + " " + Vm.SelectedUnitItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                Vm.SaveUnit(2);

                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                
                CreateNewUnit();
            }
            else
            {

                // New names are compared trimmed and upper-cased against Vm.UnitType, so "kg "
                // matches an existing "KG". The name itself is saved without trimming.
                if (Vm.SelectedUnitItem != null && Vm.SelectedUnitItem.name != null
                    && Vm.UnitType.Where(s => s.name.Trim().ToUpper() == Vm.SelectedUnitItem.name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Unit_already_exist, LocalResources.MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Create_the_Unit + " " + Vm.SelectedUnitItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                Vm.SaveUnit(1);

                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
                
                CreateNewUnit();
                
               
            }

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each binding error that is added raises Vm.UnitErrors by one and each removal lowers it,
        /// so the count tracks the errors currently active.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                Vm.UnitErrors++;

            }
            if (e.Action == ValidationErrorEventAction.Removed)
            {
                Vm.UnitErrors--;
            }

            // Without contributor rights, save and delete are disabled again on every validation
            // event, whether an error was added or removed.
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                btnSave.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
        }

        /// <summary>
        /// Warns only when no saved unit (Id above 0) is selected; when one is selected, it does
        /// nothing further.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedUnitItem == null || Vm.SelectedUnitItem.Id <= 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Select_Unit, LocalResources.MessageResources.Message);
                return;
            }
        }
    }
}
