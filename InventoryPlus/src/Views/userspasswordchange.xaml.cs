namespace InventoryPlus.Views
{

    using System.Windows;
    using System.Windows.Controls;
    using Business.Entities.Entities; 
    using ModelBase.Bases;
    using System.Threading;
    using InventoryPlus.Library;
    using InventoryPlus.ViewModel;
    using CommonServiceLocator;

    /// <summary>
    /// Interaction logic for userspasswordchange.xaml
    /// </summary>
    public partial class UsersPasswordChange : Window
    {
        /// <summary>
        /// Represents UsersPasswordChange
        /// </summary>
        public UsersPasswordChange()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<UsersViewModel>();
            this.Loaded += new RoutedEventHandler(UsersPasswordChange_Loaded);
        }

        private void UsersPasswordChange_Loaded(object sender, RoutedEventArgs e)
        {
            CustomPrincipal ident = Thread.CurrentPrincipal as CustomPrincipal;

            this.txtName.Text = ident.Identity.Name;

            Vm.GetCurrentLoggedInUser(ident.Identity.Id);
        }
        /// <summary>
        /// Gets the Vm.
        /// </summary>
        public UsersViewModel Vm
        {
            get { return (UsersViewModel)DataContext; }
        }
        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            if (txtPasswordOld.Password.Trim() != Vm.SelectedItem.Password.Trim())
            {
                MessageBox.Show(LocalResources.MessageResources.Invalid_old_password, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                txtPasswordOld.SelectAll();
                txtPasswordOld.Focus();

                return;
            }

            if (txtPasswordNew.Password.Trim() == txtPasswordOld.Password.Trim())
            {
                MessageBox.Show(LocalResources.MessageResources.old_password_and_new_password_cannot_be_same, LocalResources.MessageResources.Message,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                txtPasswordNew.SelectAll();
                txtPasswordNew.Focus();
                return;
            }

            if (txtPasswordNew.Password.Trim() != txtCnfPassword.Password.Trim())
            {
                MessageBox.Show(LocalResources.MessageResources.new_password_and_confirm_password_do_not_match, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                txtPasswordNew.SelectAll();
                txtPasswordNew.Focus();
                return;
            }
            
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            
            if (Vm.UpdatePassword(Vm.SelectedItem.Id, txtCnfPassword.Password))
            {
                AuthenticationService service = new AuthenticationService();
                service.ResetUsers();
                MessageBox.Show(LocalResources.MessageResources.Password_changed_sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                Close();
            }
        }
        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the PasswordChanged event of the txtPasswordOld control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtPasswordOld_PasswordChanged(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Handles the PasswordChanged event of the txtCnfPassword control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtCnfPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }
    }
}
