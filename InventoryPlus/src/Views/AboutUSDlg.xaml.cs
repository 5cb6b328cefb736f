namespace InventoryPlus.Views
{
    using System.Windows;
    using System.Windows.Input;
    using AutoUpdaterDotNET;
    using InventoryPlus.Library;
    using ViewModel;
    using System.Configuration;

    /// <summary>
    /// View to display Copy write and other details
    /// </summary>
    public partial class AboutUSDlg
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutUSDlg"/> class.
        /// </summary>
        public AboutUSDlg()
        {
            this.InitializeComponent();
            this.Loaded += this.AboutUSDlg_Loaded;
        }

        #region Control Events

        /// <summary>
        /// The about us dlg_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AboutUSDlg_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown += this.AboutUSDlg_KeyDown;
            if(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                btnApply.Visibility = Visibility.Visible;
                btnSupporRegister.Visibility = Visibility.Visible;
            }
            else
            {
                btnApply.Visibility = Visibility.Collapsed;
                btnSupporRegister.Visibility = Visibility.Collapsed;
            }
            // Run after the admin check so the register button is hidden again once support is
            // registered, even for administrators.
            validateSupport();

        }

        /// <summary>
        /// Handles the KeyDown event of the AboutUSDlg control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="KeyEventArgs"/> instance containing the event data.
        /// </param>
        private void AboutUSDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        #endregion Control Events

        #region Properties

        /// <summary>
        /// Gets the Vm.
        /// </summary>
        public MainViewModel Vm
        {
            get
            {
                // A cast, not an "as", so this throws if the DataContext is anything other than a
                // MainViewModel.
                return (MainViewModel)this.DataContext;
            }
        }

        #endregion Properties

        #region Button Events
        /// <summary>
        /// The btn close_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// The btn_ apply click responsible to update vesion profile
        /// checksfor update
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState(); 
            // The registration flag is passed to the updater so it can act on whether support is
            // registered; a missing UpgradeURL setting throws here.
            AutoUpdater.Start(ConfigurationManager.AppSettings["UpgradeURL"].ToString(),"InventoryPlus",Utility.Instance.SupportRegistered);
        }

        private void btnSupporRegister_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Accounts.RegisterSupport();
            dlg.ShowDialog();
            // The dialog is modal, so this refresh runs only after registration closes and picks
            // up any new registration.
            validateSupport();
        }

        private void validateSupport()
        {
            // Details are shown only when both the flag and the record are set; a flag without a
            // record falls back to showing the register button.
            if(Utility.Instance.SupportRegistered && Utility.Instance.RegisterSupport != null)
            {
                btnSupporRegister.Visibility = Visibility.Collapsed;
                
                lblRegisterType.Visibility = Visibility.Visible;
                lblRegisteredName.Visibility = Visibility.Visible;
                lblValidUpto.Visibility = Visibility.Visible;
                txtValidUpto.Visibility = Visibility.Visible;
                lblAgentCode.Visibility = Visibility.Visible;
                txtAgentCode.Visibility = Visibility.Visible;
                lblRegisteredName.Text = Utility.Instance.RegisterSupport.Company;
                // A registration with no end date shows today's date instead of leaving the field
                // blank.
                txtValidUpto.Text = Utility.Instance.RegisterSupport.ToDate.GetValueOrDefault(System.DateTime.Now).ToShortDateString();
                txtAgentCode.Text = Utility.Instance.RegisterSupport.AgentName;
            }
            else
            {
                btnSupporRegister.Visibility = Visibility.Visible;

                lblRegisterType.Visibility = Visibility.Collapsed;
                lblRegisteredName.Visibility = Visibility.Collapsed;
                lblValidUpto.Visibility = Visibility.Collapsed;
                txtValidUpto.Visibility = Visibility.Collapsed;
                lblAgentCode.Visibility = Visibility.Collapsed;
                txtAgentCode.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Button Events
    }
}
