/*
 * Lets a user sign in or out by replacing the Identity on the thread's CustomPrincipal. The
 * constructor hides the message and header rows. The Loaded handler then shows either a signed-in
 * header with a logout button or a first-use hint. Login can be started from the button or from
 * Enter in the password box. It authenticates, may enforce the trial limit, installs the new
 * identity, clears view models, applies the user's culture, sets LoggedIn and closes. Failures are
 * written in red into the message row. Logout swaps in an anonymous identity and asks the owning
 * MainWindow to revalidate its menu.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using ModelBase.Bases;

namespace InventoryPlus.Views
{
    public partial class LoginWindow
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in the constructor and used only by Login. The catch blocks there show that bad
        /// credentials arrive as an UnauthorizedAccessException.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;


        /// <summary>
        /// Becomes true only when the Loaded handler shows the first-use hint.
        /// </summary>
        public bool IsFistTimeLoaded =false ;

        public LoginWindow()
        {
            InitializeComponent();
            // Both rows start at zero height, so the message and the signed-in header stay hidden
            // until a state sets a visible height.
            rowMessage.Height =new GridLength(0);
            rowHeader.Height = new GridLength(0);
            _authenticationService = new AuthenticationService();
            Loaded += LoginWindow_Loaded;
            
            txtUserName.Focus();
        }

        public bool LoggedIn { get; set; }

        void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The check reads the thread principal, so opening the window while signed in gives
            // the header and logout button instead of the exit button.
            if (IsAuthenticated)
            {
                txtAuthenticatedUser.Text = String.Format("Signed in as - {0}",
                Thread.CurrentPrincipal.Identity.Name.ToUpper());
                btnExist.Visibility = Visibility.Collapsed;
                btnLogout.Visibility = Visibility.Visible;
                rowHeader.Height =new GridLength(30);
            }
            else
            {
                btnLogout.Visibility = Visibility.Collapsed;
            }
            txtUserName.Focus();

            // A null last entry date counts as first use. The 45-pixel row is taller than the
            // 30-pixel error row so the three-line hint fits.
            if (Utility.Instance.CompanySettings.last_date_of_entry == null)
            {
                txtStatus.Foreground = System.Windows.Media.Brushes.Blue;
                txtStatus.Text = "User name: admin \nPassword: 1 \nGo to Others tab to change password";
                rowMessage.Height = new GridLength(45);
                IsFistTimeLoaded = true;
            }
        }

        public bool IsAuthenticated
        {
            get { return Thread.CurrentPrincipal.Identity.IsAuthenticated; }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
          Login();  
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            // Logout acts only when the principal is a CustomPrincipal. It restores the signed-out
            // layout, and the Owner must be a MainWindow for the menu refresh.
            var customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;
            if (customPrincipal != null)
            {
                customPrincipal.Identity = new AnonymousIdentity();
                txtStatus.Text = string.Empty;
                txtUserName.Focus();
                btnLogout.Visibility = Visibility.Collapsed;
                btnExist.Visibility = Visibility.Visible;
                txtAuthenticatedUser.Text = "";
                rowMessage.Height = new GridLength(0);
                rowHeader.Height = new GridLength(0);
                ((MainWindow)Owner).ValidateMenu();

            }

        }

        /// <summary>
        /// The process ends only while no user is authenticated; a signed-in user never sees this
        /// button.
        /// </summary>
        private void btnExist_Click(object sender, RoutedEventArgs e)
        {
            var customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;
            if (!customPrincipal.Identity.IsAuthenticated)
            {
                Environment.Exit(0);

            }
        }

        private void Login()
        {
            try
            {
                // A failed authentication throws here, so the trial check and identity change
                // below are skipped and the current identity stays as it was.
                var user = _authenticationService.AuthenticateUser(txtUserName.Text, txtPassword.Password);
                // Until support is registered the trial limit applies to every sign-in.
                if (!Utility.Instance.SupportRegistered)
                    TrialRun();
                // A missing CustomPrincipal throws ArgumentException, which the general catch
                // shows as "ERROR:" text.
                var customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;
                if (customPrincipal == null)
                    throw new ArgumentException(
                        "The application's default thread principal must be set to a CustomPrincipal object on startup.");
                customPrincipal.Identity = new CustomIdentity(user.Id, user.Username, user.Email,
                user.LocalCulture, DateTime.Now, user.Roles);
                // View models are cleared and the culture applied only after the new identity is
                // installed.
                ViewModelLocator.Cleanup();
                UiServices.SetCulture(user.LocalCulture);
                LoggedIn = true;
                Close();
            }

            catch (UnauthorizedAccessException)
            {
                txtStatus.Foreground = System.Windows.Media.Brushes.Red;
                txtStatus.Text = "Login failed! Please provide valid credentials.";
                rowMessage.Height = new GridLength(30);

            }
            catch (Exception ex)
            {
                txtStatus.Foreground = System.Windows.Media.Brushes.Red;
                txtStatus.Text = String.Format("ERROR: {0}", ex.Message);
                rowMessage.Height = new GridLength(30);
            }
            // After a failure, both fields are selected so retyping replaces them.
            txtUserName.SelectAll();
            txtPassword.SelectAll();
            txtUserName.Focus();
        }

        /// <summary>
        /// A count above 500 ends the process: for example 501 stops, while 500 lets login
        /// continue. The call happens before the identity is set, so exiting leaves no one signed
        /// in.
        /// </summary>
        public void TrialRun()
        {
            long outletCount = Utility.Instance.SalesCountForTrialPeriod();
            if (outletCount > 500)
            {
                MessageBox.Show("Trial Period expired, Please register the application More information contact sales@vendor.example", MessageResources.Message);
                new AboutUSDlg { Owner = this }.ShowDialog();
                Environment.Exit(0);
            }

        }

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With both fields filled, Enter logs in. Otherwise each empty field takes focus; when
            // both are empty the user name is checked last and wins. Handled keeps Enter from
            // reaching other handlers.
            if (e.Key == Key.Return)
            {
                if (txtPassword.Password.Length > 0 && txtUserName.Text.Length > 0)
                {
                    e.Handled = true;
                    Login();
                    txtUserName.Focus();
                }
                if (txtPassword.Password.Length == 0)
                {
                    e.Handled = true;
                    txtPassword.Focus();
                }
                if (txtUserName.Text.Length == 0)
                {
                    e.Handled = true;
                    txtUserName.Focus();
                }
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
           // Focusing in the constructor happens before the window is shown, so focus is repeated
           // once content has rendered.
           Activate();
           txtUserName.Focus();
        }
    }
}
