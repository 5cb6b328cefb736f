/*
 * Dialog for editing Price_Informations records through the shared SettingsViewModel. On load it
 * disables New, Delete and Save for users without contributor rights, and it starts a blank record
 * stamped with the current currency, user and time. Save and Delete confirm with the user, then
 * call SavePriceInformationMaster with mode 1 (add), 2 (update) or 3 (delete), matching the
 * messages shown, and afterwards start a fresh record. Escape closes the window.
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
using CommonServiceLocator;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for PriceInformationDlg.xaml
    /// </summary>
    public partial class PriceInformationDlg : Window
    {
        public PriceInformationDlg()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<ViewModel.SettingsViewModel>();

            this.Loaded += PriceInformationDlg_Loaded;
        }

        private void PriceInformationDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // The key handler is attached on Loaded, not in the constructor, so Escape closes the
            // window only after it has finished loading.
            KeyDown += PriceInformationDlg_KeyDown;

            // Disabling the buttons is only the visible part. Delete and Save check the same right
            // again before writing anything.
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                btnNew.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnSave.IsEnabled = false;
            }

            CreateNewPrice();
            txtName.Focus();
        }

        private void PriceInformationDlg_KeyDown(object sender, KeyEventArgs e)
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
            // The new record has no Id, so Save treats it as an insert. Currency and the modifier
            // fields are filled in up front so they are set even if the user never edits them.
            Vm.SelectedPriceInformations = new Price_Informations()
            {
                currency = Utility.Currency,
                modifiedBy = Utility.Instance.Identity.Id,
                modifiedOn = System.DateTime.Now
            };
            txtName.Focus();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete does nothing for a record with Id 0, which is an unsaved record from
            // CreateNewPrice, or with Id 1.
            if (Vm.SelectedPriceInformations == null || Vm.SelectedPriceInformations.Id == 1 || Vm.SelectedPriceInformations.Id == 0)
                return;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " : " + Vm.SelectedPriceInformations.description, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            Vm.SavePriceInformationMaster(3);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            CreateNewPrice();
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only description ends Save silently, without a message.
            if (Vm.SelectedPriceInformations == null || string.IsNullOrWhiteSpace(Vm.SelectedPriceInformations.description))
                return;

            // The modifier stamp is refreshed on the selected item before the rights check, so it
            // changes even when the save is then refused.
            Vm.SelectedPriceInformations.modifiedBy = Utility.Instance.Identity.Id;
            Vm.SelectedPriceInformations.modifiedOn = System.DateTime.Now;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // A positive Id updates the existing record. Otherwise the description must be unique
            // among PriceInformationsColl, compared after trimming and upper-casing, so "Retail "
            // and "RETAIL" clash.
            if (Vm.SelectedPriceInformations.Id > 0)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Continue + " " + Vm.SelectedPriceInformations.description, MessageResources.Message, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SavePriceInformationMaster(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
                // After either branch succeeds, a fresh record replaces the saved one, so a second
                // Save cannot write the same item again.
                CreateNewPrice();
            }
            else
            {
                if (Vm.SelectedPriceInformations != null && Vm.SelectedPriceInformations.description != null && Vm.PriceInformationsColl.Where(s => s.description.Trim().ToUpper() == Vm.SelectedPriceInformations.description.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(MessageResources.Name_Already_Exists, MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(MessageResources.Do_you_want_to_Continue + " : " + Vm.SelectedPriceInformations.description, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SavePriceInformationMaster(1);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
                CreateNewPrice();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
