namespace InventoryPlus.Views
{
 
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using ModelBase.Bases;
    using Business.Entities.Entities;
    using DevExpress.Xpf.Grid;
    using InventoryPlus.Library;
    using InventoryPlus.ViewModel;  
    using C1.WPF.DataGrid; 
    using System.Linq;
    using CommonServiceLocator;

    /// <summary>
    /// Interaction logic for users.xaml
    /// </summary>
    public partial class frmUsers : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="frmUsers"/> class.
        /// </summary>
        public frmUsers()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<UsersViewModel>();
            this.Loaded += new RoutedEventHandler(frmUsers_Loaded);   
        }
        
        private void frmUsers_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            RefreshScreen();
        }

        /// <summary>
        /// Gets the Vm.
        /// </summary>
        public UsersViewModel Vm
        {
            get { return (UsersViewModel)DataContext; }
        }
        
        
        /// <summary>
        /// Handles the Click event of the btnNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
            enableControl();
        }

        /// <summary>
        /// Refreshes the screen.
        /// </summary>
        private void RefreshScreen()
        {
            CultureInfo ci = CultureInfo.CurrentUICulture;
            string sCurrentuICulture = "en-US";

            if (Utility.Instance.languageCodsList.ContainsKey(ci.Name))
            {
                sCurrentuICulture = ci.Name;
            }
 
            txtPassword.Password = "";
            Vm.onLoad();
            txtName.Focus();
            AuthenticationService service = new AuthenticationService();
            service.ResetUsers();
            ddlLanguage.ItemsSource = Vm.LangColl;           
            Vm.SelectedItem = new Users { LocalCulture = sCurrentuICulture, Password = "" };
            

        }

        /// <summary>
        /// Handles the Click event of the btnDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null)
                return;

            if (Vm.SelectedItem.Id == 1) // Cannot Delete Admin
            {
                MessageBox.Show(LocalResources.MessageResources.Admin_user_cannot_be_deleted, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                                                    MessageBoxImage.Asterisk);
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK,
                                                       MessageBoxImage.Asterisk);
                return;
            }

            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " - " + Vm.SelectedItem.Username,
                                               LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) ==
                                               MessageBoxResult.No)
                return;

            Vm.SaveUser((int)Utility.StatusType.delete);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            RefreshScreen();
        }

        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {            
            if (Vm.SelectedItem == null)
                return;

            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                return;
            }
            
            if (txtEmail.Text.Trim().Length > 0 && !System.Text.RegularExpressions.Regex.IsMatch(txtEmail.Text.Trim(),
            @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                MessageBox.Show(LocalResources.MessageResources.Invalid_EmailID, LocalResources.MessageResources.Message, MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK,
                                                       MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.Username, LocalResources.MessageResources.Message,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.SaveUser((int)Utility.StatusType.modify);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            }
            else
            {
                if (Vm.SelectedItem != null && Vm.SelectedItem.Username != null)
                {
                    int count = Vm.UsersColl.Where(s => s.Username.Trim().ToUpper() == Vm.SelectedItem.Username.Trim().ToUpper()).Count();

                    if (count > 0)
                    {
                        MessageBox.Show(LocalResources.MessageResources.User_name_already_exist, LocalResources.MessageResources.NotSaved);
                        return;
                    }
                }

                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " - " + Vm.SelectedItem.Username, LocalResources.MessageResources.Message,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.SaveUser((int)Utility.StatusType.New);
                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            }
            RefreshScreen();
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
        /// Handles the SelectionChanged event of the grdUsers control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridSelectionChangedEventArgs"/> instance containing the event data.</param>
        private void grdUsers_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Validations the Error
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ValidationErrorEventArgs"/> instance containing the event data.</param>
        private void txt_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                Vm.Errors++;
            if (e.Action == ValidationErrorEventAction.Removed)
                Vm.Errors--;
        }

        /// <summary>
        /// Enables the control.
        /// </summary>
        private void enableControl()
        {
            lstRole.IsEnabled = true;
            txtPassword.IsEnabled = true;
            txtName.IsEnabled = true;
            Vm.isDeleteBtnEnable = true;
        }

        /// <summary>
        /// Disables the control.
        /// </summary>
        private void disableControl()
        {
            lstRole.IsEnabled = false;
            txtPassword.IsEnabled = false;
            txtName.IsEnabled = false;
            Vm.isDeleteBtnEnable = false;
        }
        /// <summary>
        /// Handles the PasswordChanged event of the txtPassword control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Vm.SelectedItem.Password = txtPassword.Password;
        }
        /// <summary>
        /// Handles the SelectedItemChanged event of the GridControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.Xpf.Grid.SelectedItemChangedEventArgs"/> instance containing the event data.</param>
        private void GridControl_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {

            enableControl();
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                txtPassword.Password = Vm.SelectedItem.Password;
                if (Vm.SelectedItem.Id == 1)  // Disable Admin for All except Drop Down
                {
                    disableControl();
                }
            }
        }
    }
 }
