/*
 * Edits sales quick links, each an item with an optional image and text, through a
 * SalesQuickLinkModel obtained from the service locator. On load, content is fetched and a blank
 * record with a placeholder image URI is started. Save checks rights and the chosen item, copies
 * an external image into the application's quick-link folder under a prefixed name, points src at
 * the copy and calls Vm.Save(1). Delete confirms and calls Vm.Save(2). Each successful save or
 * delete begins a fresh blank record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using DialogResult = System.Windows.Forms.DialogResult;
using CommonServiceLocator;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace InventoryPlus.Views
{
    /// <summary>
    ///     Interaction logic for SalesQuickLink.xaml
    /// </summary>
    public partial class SalesQuickLink
    {
        /// <summary>
        /// Built from the executable's startup folder, so copied images live beside the application
        /// rather than at their picked location.
        /// </summary>
        private readonly string quicklinkFolder = System.Windows.Forms.Application.StartupPath + "\\Images\\QuickLinkImage";
        public SalesQuickLink()
        {
            // The DataContext is set before InitializeComponent so bindings resolve against the
            // model while the XAML loads.
            DataContext = ServiceLocator.Current.GetInstance<SalesQuickLinkModel>();
            InitializeComponent();
            Loaded += SalesQuickLink_Loaded;
        }

        void SalesQuickLink_Loaded(object sender, RoutedEventArgs e)
        {
            Vm.LoadContent();
            CreateNewQuickLink();
        }
        public SalesQuickLinkModel Vm
        {
            get { return (SalesQuickLinkModel) DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewQuickLink();
        }

        private void CreateNewQuickLink()
        {
            // Save compares src against this exact pack URI to skip copying, so both strings must
            // change together.
            Vm.SelectedSalesQuicklink = new Business.Entities.Entities.sales_quicklink {src="/InventoryPlus;component/Images/NoImageQuicklink.png"};
            cmbName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the method returns silently, before any access-denied message.
            if ( Vm.SelectedSalesQuicklink == null || Vm.SelectedSalesQuicklink.Item_Name == null)
            {
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // MessageBoxResult.No is the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_delete_Quicklink + " " + cmbName.Text, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No) return;
            // Save(2) deletes and Save(1), in the save handler, stores.
            Vm.Save(2);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            CreateNewQuickLink();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // A blank record keeps the default Item_Id of 0, meaning no item has been chosen yet.
            if (Vm.SelectedSalesQuicklink.Item_Id == 0)
            {
                MessageBox.Show(MessageResources.Select_Item, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (MessageBox.Show(MessageResources.Do_you_want_to_save_Quicklink + " " + cmbName.Text, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
            // Save an image to this path
            if (Vm.SelectedSalesQuicklink.src != null && Vm.SelectedSalesQuicklink.src != "/InventoryPlus;component/Images/NoImageQuicklink.png")
            {
                if (!Directory.Exists(quicklinkFolder))
                {
                    Directory.CreateDirectory(quicklinkFolder);
                }
                if (Vm.SelectedSalesQuicklink != null)
                    if (Vm.SelectedSalesQuicklink.src.Length > 0 && File.Exists(Vm.SelectedSalesQuicklink.src))
                {
                    var file = new FileInfo(Vm.SelectedSalesQuicklink.src);
                    // A file already inside the folder is reused as it is. Any other file is
                    // copied, for example company "Main Store", item 42 and cake.png give
                    // Main_Store_42_cake.png, overwriting a previous copy of the same name.
                    if (file.DirectoryName != quicklinkFolder)
                    {

                        var fname = Utility.Instance.CompanySettings.name.Replace(" ", "_") + "_" + Vm.SelectedSalesQuicklink.Item_Id.ToString() + "_" + file.Name;
                       var s= quicklinkFolder + "\\" + fname;
                        File.Copy(Vm.SelectedSalesQuicklink.src, s, true);
                        // src is rewritten so the stored record points at the copy, not the
                        // original.
                        Vm.SelectedSalesQuicklink.src = s;
                    }
                }
            }

            Vm.Save(1);
            CreateNewQuickLink();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            selectImage();
        }

        private void selectImage()
        {
            var dlgOpenImage = new OpenFileDialog
            {
                DefaultExt = ".png",
                Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg"
            };
            // The WinForms dialog returns a DialogResult, hence the switch on that enum rather
            // than a nullable bool.
            var dlgResult = dlgOpenImage.ShowDialog();

            switch (dlgResult)
            {
                case System.Windows.Forms.DialogResult.OK:
                    var fileName = dlgOpenImage.FileName;
                    Vm.SelectedSalesQuicklink.src = fileName;
                    // src now holds a plain file path rather than a pack URI, which is what makes
                    // Save copy it.
                    imgItem.Source = new BitmapImage(new Uri(fileName, UriKind.RelativeOrAbsolute));
                    break;
                // Cancel and any other result keep the current image.
                case System.Windows.Forms.DialogResult.Cancel:
                    if (Vm.SelectedSalesQuicklink.src.Length <= 0)
                    {
                        Vm.SelectedSalesQuicklink.src = "";
                    }
                    break;
                default:
                    if (Vm.SelectedSalesQuicklink.src.Length <= 0)
                    {
                        Vm.SelectedSalesQuicklink.src = "";
                    }
                    break;
            }
        }


        private void txtText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while InitializeComponent is still building the tree, before
            // imageText exists.
            if(imageText == null)
                return;
            imageText.Text = txtText.Text;
        }
        }
}
