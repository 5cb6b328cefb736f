/*
 * Maintains tax entries through a settings view model taken from the service locator, which holds
 * the selected entry and the list that new descriptions are checked against. On load the window
 * sets the display culture, wires Escape to close, disables the edit buttons for users without the
 * contributor right and starts a blank entry. Save validates the description, checks access and
 * then either updates or adds, depending on whether the entry already has an Id above zero. Each
 * handler passes a mode number to SaveTaxInformationMaster, and every completed save or delete
 * resets the form through CreateNewPrice.
 */
using InventoryPlus.Library;
using LocalResources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Globalization;
using System.Linq;
using Business.Entities.Entities;
using System;
using CommonServiceLocator;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for TaxManagementDlg.xaml
    /// </summary>
    public partial class TaxManagementDlg : Window
    {
        public TaxManagementDlg()
        {
            InitializeComponent();
            // Vm casts DataContext back to this type, so setting DataContext to anything else
            // would make every Vm access throw InvalidCastException.
            DataContext = ServiceLocator.Current.GetInstance<ViewModel.SettingsViewModel>();

            this.Loaded += TaxManagementDlg_Loaded;
        }

        private void TaxManagementDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // Escape handling is attached here rather than in the constructor, so it starts
            // working only once the window has loaded.
            KeyDown += TaxManagementDlg_KeyDown;

            // Without the contributor right the edit buttons are disabled. The handlers still
            // check the right themselves.
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                btnNew.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnSave.IsEnabled = false;
            }

            // This runs whether or not the access check passed, so read-only users also start on a
            // blank, unsaved entry.
            CreateNewPrice();
            txtName.Focus();
        }

        private void TaxManagementDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        public ViewModel.SettingsViewModel Vm { get { return (ViewModel.SettingsViewModel)DataContext; } }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewPrice();
        }

        private void CreateNewPrice()
        {
            // This starts a blank tax entry at 0 percent with tax_head_Id 4, using the current
            // user and time as modifier.
            Vm.SelectedTaxInformations = new Tax_Informations
            {
                percentage = 0,
                tax_head_Id = 4,
                modifiedOn = System.DateTime.Now,
                modifiedBy = Utility.Instance.Identity.Id
            };
            // Focus returns to the name box after every reset, so the user can type the next entry
            // at once.
            txtName.Focus();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved entries (Id 0) and the entry with Id 1 are never deleted here.
            if (Vm.SelectedTaxInformations == null || Vm.SelectedTaxInformations.Id == 1 || Vm.SelectedTaxInformations.Id == 0)
                return;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // MessageBoxResult.No is the default, so pressing Enter at this prompt cancels the
            // delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " : " + Vm.SelectedTaxInformations.description, 
                MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            // Mode 3 removes the selected entry. The reset that follows drops the deleted row from
            // the selection.
            Vm.SaveTaxInformationMaster(3);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            CreateNewPrice();
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A blank description ends the save without a message.
            if (Vm.SelectedTaxInformations == null || string.IsNullOrWhiteSpace(Vm.SelectedTaxInformations.description))
                return;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // These are stamped before the confirmation, so a declined update still leaves the new
            // values on the in-memory row.
            Vm.SelectedTaxInformations.modifiedBy = Utility.Instance.Identity.Id;
            Vm.SelectedTaxInformations.modifiedOn = DateTime.Now;

            // A blank entry from CreateNewPrice has no Id set, so it falls to the add branch
            // below. Picking a stored row gives an Id above zero, which leads to an update.
            if (Vm.SelectedTaxInformations.Id > 0)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Continue + " " + Vm.SelectedTaxInformations.description,
                    MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveTaxInformationMaster(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
                CreateNewPrice();
            }
            else
            {
                // Only new entries are checked. Descriptions compare trimmed and case-insensitive,
                // so " VAT " matches "vat".
                if (Vm.SelectedTaxInformations != null && Vm.SelectedTaxInformations.description != null && Vm.TaxInformationsColl.Where(s => s.description.Trim().ToUpper() == Vm.SelectedTaxInformations.description.Trim().ToUpper()).Count() > 0)
                {
                    // The duplicate check runs before the confirmation, so the user is never asked
                    // to confirm an entry that would then be rejected.
                    MessageBox.Show(MessageResources.Name_Already_Exists, MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(MessageResources.Do_you_want_to_Continue + " : " + Vm.SelectedTaxInformations.description, MessageResources.Message, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                // SaveTaxInformationMaster modes: 1 adds, 2 updates, 3 deletes. Every completed
                // action resets the form to a blank entry.
                Vm.SaveTaxInformationMaster(1);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
                // After an add the form starts a new blank entry, so pressing Save again without
                // edits stops at the blank-description check.
                CreateNewPrice();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
