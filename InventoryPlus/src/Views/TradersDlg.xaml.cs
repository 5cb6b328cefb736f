/*
 * Code-behind for a window that lists and edits supplier or customer records (Heads) held by a
 * TradersViewModel taken from the service locator. The caller must call UsersType after
 * construction: it sets the view model's user type, loads the data, relabels the window and calls
 * RefreshScreen to prepare a blank record. Save and delete check access rights, ask for
 * confirmation and call SaveTraders with 1 for a new record, 2 for an update or 3 for a delete,
 * then reset the form. Each reset also makes the purchase, voucher or sales page open in the
 * owning main window reload its account data. Customer rows can show a photo copied into an
 * Images\Customers folder beside the executable.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Linq;
using InventoryPlus.ViewModel;
using System.Windows.Input;
using LocalResources;
using CommonServiceLocator;
using InventoryPlus.Library;
using static InventoryPlus.Library.Utility;
using Business.Entities.Entities;
using NLog;
using System.Globalization;
using System.Threading.Tasks;
using System.Reflection;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace InventoryPlus.Views
{
    public partial class TradersDlg : Window
    {

        /// <summary>
        /// DataContext is set before the Loaded and KeyDown handlers are attached, so Vm is usable
        /// as soon as the constructor returns, before UsersType or Loaded run.
        /// </summary>
        public TradersDlg()
        {
            InitializeComponent();
            DataContext = ServiceLocator.Current.GetInstance<TradersViewModel>();
            this.Loaded += new RoutedEventHandler(Traders_Loaded);
            this.KeyDown += TradersDlg_KeyDown;
        }

        void TradersDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+F opens the grid's search panel the first time and only moves focus into it
            // afterwards; marking the key handled keeps it from reaching other controls.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (grdTraders.View.SearchControl == null)
                    grdTraders.View.ShowSearchPanel(true);
                else
                    grdTraders.View.SearchControl.Focus();

            }
        }

        private void Traders_Loaded(object sender, RoutedEventArgs e)
        {

            // WPF formats bound values with en-US by default, so the window language is switched
            // to the current culture to make numbers and dates in bindings follow local
            // conventions.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // Runs on Loaded rather than in the constructor so the custom field controls exist; it
            // reads CustomfieldmasterColl as it is at that moment.
            AdditionalFieldsDisplay();
        }

        public void UsersType(UserTypes UserType)
        {
            // Resets obType to its first entry before the data is loaded.
            obType.SelectedIndex = 0;
            this.Vm.UserType = UserType;
            // Without one of these rights the view model is not loaded and no blank record is
            // made, although UserType has already been set.
            if (Instance.GrantAccess(AccessRights.MasterEntryView) || Instance.GrantAccess(AccessRights.MasterEntryView)
                || Instance.GrantAccess(AccessRights.CustomerContributor) || Instance.GrantAccess(AccessRights.SupplierContributor))
            {
                Vm.onLoad();
                // Only Trader and Customer change the title and group headers; customers also show
                // the coupon code fields and hide the image button until a row is chosen.
                if (UserType == UserTypes.Trader)
                {
                    this.Title = TitleResources.Suppliers_Detail;
                    grpDetails.Header = LabelResources.Supplier_Details;
                    grpList.Header = LabelResources.Suppliers;
                }
                if (UserType == UserTypes.Customer)
                {
                    this.Title = TitleResources.Customers_Detail;
                    grpDetails.Header = LabelResources.Customer_Details;
                    grpList.Header = LabelResources.Customers;
                    lblCouponCode.Visibility = System.Windows.Visibility.Visible;
                    txtCouponCode.Visibility = System.Windows.Visibility.Visible;
                    btnSelectImage.Visibility = System.Windows.Visibility.Hidden;
                }

                // Prepares the first blank record, which depends on UserType and on TranderColl as
                // loaded by onLoad just above.
                RefreshScreen();
            }
        }

        public TradersViewModel Vm
        {
            // Casts DataContext on every call, so replacing DataContext with another type makes
            // every use of Vm throw InvalidCastException.
            get { return (TradersViewModel)this.DataContext; }
        }
        private void AdditionalFieldsDisplay()
        {
            // Each custom field master with Id 1 to 5 shows the matching text box and puts its
            // label text on the matching label; other Ids are ignored, and fields with no master
            // keep their XAML visibility.
            foreach (Custom_field_master cfm in Vm.CustomfieldmasterColl)
            {
                if (cfm.Id == 1)
                {
                    this.txtFld1.Visibility = Visibility.Visible;
                    lblFld1.Content = cfm.label;
                }
                if (cfm.Id == 2)
                {
                    this.txtFld2.Visibility = Visibility.Visible;
                    lblFld2.Content = cfm.label;
                }
                if (cfm.Id == 3)
                {
                    this.txtFld3.Visibility = Visibility.Visible;
                    lblFld3.Content = cfm.label;
                }
                if (cfm.Id == 4)
                {
                    this.txtFld4.Visibility = Visibility.Visible;
                    lblFld4.Content = cfm.label;
                }
                if (cfm.Id == 5)
                {
                    this.txtFld5.Visibility = Visibility.Visible;
                    lblFld5.Content = cfm.label;
                }
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Starting a new entry is the same reset used after save and delete.
            this.RefreshScreen();
        }

        private void RefreshScreen()
        {
            // The suggested code is one past the highest numeric code in the list, so with codes up
            // to "13" the new code is "14", also after deletions.
            string nextCode = (this.Vm.TranderColl.Select(s => long.TryParse(s.cust_code, out long code) ? code : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            // Suppliers start on the credit side ("CR") in the Instance.TradeCreditor group and
            // customers on the debit side ("DB") in TradeDebtor, with a zero opening amount; any
            // other user type leaves SelectedItem unchanged.
            if (Vm.UserType == UserTypes.Trader) this.Vm.SelectedItem = new Heads() { Group_Id = Instance.TradeCreditor, interstate_party = false, ob = 0, obtype = "CR", cust_code = nextCode, Balance_bybill = false };
            if (Vm.UserType == UserTypes.Customer) this.Vm.SelectedItem = new Heads() { Group_Id = Instance.TradeDebtor, interstate_party = false, ob = 0, obtype = "DB", cust_code = nextCode, Balance_bybill = false };
            // Clearing the grid selection stops the grid from showing an old row as current while
            // the form holds the new blank record.
            this.grdTraders.SelectedItem = null;
            // A new record has no photo, so the image button stays hidden until setPhoto runs for
            // a selected customer.
            btnSelectImage.Visibility = System.Windows.Visibility.Hidden;
            txtName.Focus();
            // Runs after every reset, so parent screens also reload after each save and delete.
            refreshAllReference();
        }
        /// <summary>
        ///  refresh parent windows
        /// </summary>
        private void refreshAllReference()
        {
            //Refresh Main window
            MainWindow window = this.Owner as MainWindow;
            //Purchase
            if (window != null && (window._mainFrame.Content).ToString() == "InventoryPlus.Views.Purchase")
            {
                // Runs only when Owner is a MainWindow whose frame shows the purchase page,
                // recognised by the page's full type name from ToString; the purchase view model
                // reloads on a thread-pool task so the dialog does not wait for it.
                Task RefreshParentWindow = new Task(delegate (object obj)
                {
                    ServiceLocator.Current.GetInstance<PurchaseViewModel>().onLoad();//refresh Purchase Screen- source supplier
                }, "refreshParentPurchaseInProgress");
                RefreshParentWindow.Start();

            }
            //Vouchers
            if (window != null && (window._mainFrame.Content).ToString() == "InventoryPlus.Views.Voucher")
            {
                // The voucher page reloads its accounts on a background task the same way, while
                // the sales entry page below is refreshed synchronously on the UI thread.
                Task RefreshParentWindow = new Task(delegate (object obj)
                {
                    ServiceLocator.Current.GetInstance<VoucherViewModel>().loadAccounts();//refresh voucher
                }, "refreshParentVoucherInProgress");
                RefreshParentWindow.Start();
            }
            //Sales Entry
            if (window != null && (window._mainFrame.Content).ToString() == "InventoryPlus.Views.SalesEntry")
            {
                ((SalesEntry)(window._mainFrame.Content)).Vm.LoadRefreshInfo(true, true);
            }
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deleting requires a selected record and at least one of the three contributor
            // rights.
            if (Vm.SelectedItem == null) return;
            if (!Instance.GrantAccess(AccessRights.MasterEntryContributor) && !Instance.GrantAccess(AccessRights.CustomerContributor) && !Instance.GrantAccess(AccessRights.SupplierContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            long mprowcnt = 0, sprowcnt = 0, trefrowcnt = 0;


            // The three out values count the record's rows in purchase, sales and general
            // transactions; they are checked in that order, so only the first blocking reason is
            // shown.
            Vm.IsTraderExistInInvoice(Vm.SelectedItem.Id, out mprowcnt, out sprowcnt, out trefrowcnt);

            if (mprowcnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_purchase_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (sprowcnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_sales_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (trefrowcnt > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_general_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }



            // No is the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.name, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.No) == MessageBoxResult.No) return;
            // The action code 3 deletes the selected record.
            Vm.SaveTraders(3);

            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            RefreshScreen();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null) return;
            // The name is checked on the text box itself, so a name made only of spaces, such as "
            // ", is rejected.
            if (this.txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
          
            if (!Instance.GrantAccess(AccessRights.MasterEntryContributor) && !Instance.GrantAccess(AccessRights.CustomerContributor) && !Instance.GrantAccess(AccessRights.SupplierContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A stored record has a positive Id, while the blank record built by RefreshScreen
            // does not set Id and so takes the add path.
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)//update
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.name, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                // The action code 2 updates the existing record.
                Vm.SaveTraders(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
            }
            else//new
            {
                // The duplicate check runs only for new records and compares trimmed, upper-cased
                // names, so " acme " clashes with "ACME"; updates skip it.
                if (Vm.SelectedItem != null && Vm.SelectedItem.name != null && Vm.TranderColl != null && Vm.TranderColl.Where(s => s.name.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Name_Already_Exists, LocalResources.MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                // The action code 1 adds the new record.
                Vm.SaveTraders(1);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
            }

            // After either save the form resets to a new blank record and parent screens reload.
            RefreshScreen();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".png";
            // Each filter entry allows a single extension, so the user picks JPEG, PNG or JPG
            // files one type at a time.
            dlg.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";
            switch (dlg.ShowDialog())
            {
                case System.Windows.Forms.DialogResult.OK:
                    // Any failure in naming, copying or loading is swallowed; if the copy fails,
                    // photo is left as it was.
                    try
                    {
                        // The file is named after the trimmed customer code, or the Id when the
                        // code is null: code "14" with a chosen "a.png" becomes
                        // Images\Customers\14.png and overwrites any earlier file of that name.
                        string Path = Vm.SelectedItem.cust_code == null ? Vm.SelectedItem.Id.ToString() : Vm.SelectedItem.cust_code.Trim();
                        // To save the file to a specified path
                        var appPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        var filename = appPath + "\\Images\\Customers\\" + Path + System.IO.Path.GetExtension(dlg.FileName);
                        File.Copy(dlg.FileName, filename, true);
                        // Only the file name such as "14.png" is stored on the record; setPhoto
                        // rebuilds the full path from the executable's folder.
                        Vm.SelectedItem.photo = Path + System.IO.Path.GetExtension(dlg.FileName);
                        BitmapImage bi3 = new BitmapImage();//to set image
                        bi3.BeginInit();
                        bi3.UriSource = new Uri(filename);
                        bi3.EndInit();
                        imgItem.Source = bi3;

                    }
                    catch (Exception)
                    {
                    }
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                default:
                    // Cancelling the dialog keeps the photo already on the record.
                    setPhoto();
                    break;
            }
        }

        /// <summary>
        /// Makes the image button visible and shows the record's photo, or the packaged placeholder
        /// image when no record or no photo name is set.
        /// </summary>
        private void setPhoto()
        {
            btnSelectImage.Visibility = System.Windows.Visibility.Visible;
            if (Vm.SelectedItem == null || Vm.SelectedItem.photo == null)
            {
                imgItem.Source = new BitmapImage(new Uri("/InventoryPlus;component/Images/no_profile_image.png", UriKind.Relative));
                return;
            }
            // If the stored file cannot be loaded, the error is swallowed and the image shown
            // before stays on screen.
            try
            {
                var appPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var filename = appPath + "\\Images\\Customers\\" + Vm.SelectedItem.photo;
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri(filename);
                bi3.EndInit();
                imgItem.Source = bi3;
            }
            catch
            {
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            // The row's select button finds the record by Id in TranderColl, so SelectedItem
            // becomes the instance held in the collection rather than the grid's row object.
            if (btn.CommandParameter.ToString() == "select")
            {
                long selectedId = (((GridCellData)(btn.DataContext)).RowData.Row as Heads).Id;
                UiServices.SetBusyState();
                Vm.SelectedItem = Vm.TranderColl.Where(s => s.Id == selectedId).FirstOrDefault();
                if (Vm.UserType == UserTypes.Customer && Vm.SelectedItem != null) setPhoto();
            }

        }

        private void gv_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Focusing a row selects it only for customers; for suppliers, selection happens
            // through the row's select button.
            if (Vm.UserType == UserTypes.Customer && e.NewRow != null)
            {
                Vm.SelectedItem = e.NewRow as Heads;
                if (Vm.SelectedItem != null) setPhoto();
            }

        }

        private void grdCustomer_FilterChanged(object sender, RoutedEventArgs e)
        {
            // Refocuses the first row of the filtered result after each filter change.
            this.gv.FocusedRowHandle = 0;
        }

        private void gv_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With a row already selected, Return is swallowed; otherwise it selects the first row
            // and moves focus into the grid.
            if (e.Key == Key.Return)
            {
                if (grdTraders.SelectedItems.Count > 0) e.Handled = true;
                else
                {
                    grdTraders.SelectItem(0);
                    grdTraders.View.Focus();
                }
            }
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
