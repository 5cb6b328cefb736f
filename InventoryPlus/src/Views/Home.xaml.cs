/*
 * Shows the start page once it is loaded and the window's MainViewModel is the data context. If a
 * company name is set, the page shows a login panel whose date picker is limited to the financial
 * year and bound to the shared login date. It also shows the user, the date, company details and,
 * for registered support, the company logo and a random home image; otherwise it shows the
 * freeware panel. Edits to the date picker are written back to Utility.Instance.LoginDate, and
 * help links open with the program version appended.
 */
using DevExpress.Xpf.Printing;
using InventoryPlus.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using LocalResources;
using InventoryPlus.ViewModel;
using DevExpress.Xpf.Editors;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : Page
    {
        /// <summary>
        /// Reads the view model from the hosting window's DataContext, so the page must already sit
        /// in a window when this is read.
        /// </summary>
        public MainViewModel Vm
        {
            get { return ((MainViewModel)Window.GetWindow(this).DataContext as MainViewModel); }
        }

        public Home()
        {
            InitializeComponent();
            Loaded += Home_Loaded;
        }

        void Home_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            DataContext = Vm;
            // An empty company name means no company is open, so the login panel is hidden and the
            // rest of the company setup is skipped.
            if (Vm.CompanyName.Length > 0)
            {
                grpLogin.Visibility = System.Windows.Visibility.Visible;
                // The picker accepts only dates between the financial year's start and end.
                txtLoginDate.MinValue = Utility.Instance.FyearStart;
                txtLoginDate.MaxValue = Utility.Instance.FyearEnd;
                var storedLoginDate = Utility.Instance.LoginDate;
                txtLoginDate.DateTime = DateTime.Now;

                // If today is past the year end, the picker shows the year end; otherwise it shows
                // the stored login date.
                if (DateTime.Now.CompareTo(Utility.Instance.FyearEnd) > 0)
                {
                    txtLoginDate.DateTime = Utility.Instance.FyearEnd;
                }
                else 
                {
                    txtLoginDate.DateTime = storedLoginDate;
                }

                 lblLoginUser.Text=Thread.CurrentPrincipal.Identity.Name;
                 // "D" gives the culture's long date pattern, and "hh:mm:ss tt" gives a 12-hour
                 // time with its AM/PM designator.
                 lblStatusBarDate.Text = "Login Date : " + DateTime.Now.ToString("D", Thread.CurrentThread.CurrentCulture) + " "+DateTime.Now.ToString("hh:mm:ss tt");

                 // When the login date is exactly the financial year end, the help text prompts
                 // the user to start a new financial year.
                 if (Utility.Instance.LoginDate.CompareTo(Utility.Instance.FyearEnd) == 0)
                 {
                     lblHelpText.Text = LabelResources.StatusBarDescriptionStartNewFinancialYear;
                     lblHelpText.FontWeight = FontWeights.Medium;
                 }
                 
                 if (Utility.Instance.CompanySettings != null)
                 {
                     // Produces "address1, address2" on the first line and "address3  Phone:phone"
                     // on the second, with the phone label taken from the resources.
                     txtCompanyInfo.Text = string.Format("{0}, {1}\n{2}  " + LabelResources.Phone + ":{3}", Utility.Instance.CompanySettings.address1, Utility.Instance.CompanySettings.address2, Utility.Instance.CompanySettings.address3, Utility.Instance.CompanySettings.phone);
                 }  
                
                if (Utility.Instance.SupportRegistered)
                {
                    grdFreeWare.Visibility = System.Windows.Visibility.Collapsed;
                    grdCompanyDetails.Visibility = System.Windows.Visibility.Visible;
                    // CompanySettings may not be loaded, so it is checked before the logo is read.
                    if (Utility.Instance.CompanySettings != null && Utility.Instance.CompanySettings.company_logo != null)
                    {
                        setLogoImage();
                    }
                    displayHomePageImage();  
                }
                else
                {
                    grdFreeWare.Visibility = System.Windows.Visibility.Visible;
                    grdCompanyDetails.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                grpLogin.Visibility = System.Windows.Visibility.Hidden;
            }

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            AppVersion.Content = string.Format("Ver {0}",version.ToString());
        }

        private void HyperlinkHelpText_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // Opens the link's absolute URI with "?Ver=" and the assembly version appended. If
                // starting the process fails, the error is swallowed and the event is left
                // unhandled.
                Process.Start(new ProcessStartInfo(string.Concat(e.Uri.AbsoluteUri, "?Ver=", version.ToString())));
                e.Handled = true;
            }
            catch
            {}
        }

        /// <summary>
        /// Decodes the stored logo bytes with System.Drawing and saves them again as a BMP. The
        /// stream is then rewound to position 0, because Save leaves it at the end and BitmapImage
        /// must read from the start. Any decoding failure leaves the logo as it was.
        /// </summary>
        private void setLogoImage()
        {
            try
            {
                System.Drawing.Image image1 = System.Drawing.Image.FromStream(new MemoryStream(Utility.Instance.CompanySettings.company_logo));
                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                MemoryStream memory1 = new MemoryStream();
                image1.Save(memory1, ImageFormat.Bmp);
                memory1.Seek(0L, SeekOrigin.Begin);
                image2.StreamSource = memory1;
                image2.EndInit();

                imgCompanyLogo.Source = image2;
            }
            catch
            { }
        }

        /// <summary>
        /// Looks in the "Images" folder beside the executing assembly and keeps only the files
        /// whose lower-cased extension is in the supported list.
        /// </summary>
        private void displayHomePageImage()
        {
            string binDIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string[] supportedExtensions = new string[] { ".bmp", ".jpeg", ".jpg", ".png", ".tiff" };
            List<string> list = Directory.GetFiles(Path.Combine(binDIR, "Images"), "*.*", SearchOption.TopDirectoryOnly)
                .Where(s =>
            {
                var extension = Path.GetExtension(s);
                return extension != null && supportedExtensions.Contains(extension.ToLower());
            }).ToList();

            if (list.Count() > 0)
            {
                Random rand = new Random();
                // Next's upper bound is exclusive, so with 3 files the index is 0, 1 or 2. When no
                // file matches, the image is left unchanged.
                this.imgHome.Source = new BitmapImage(new Uri(list[rand.Next(0, list.Count)], UriKind.Absolute));
            }
        }

        private void btnNotification_Click(object sender, RoutedEventArgs e)
        {
            // The notification window opens modeless and is owned by this page's window.
            new Others.Notification { Owner = Window.GetWindow(this) }.Show();
        }

        private void txtLoginDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Stores the picked date in the shared Utility instance, where other code reads the
            // login date.
            Utility.Instance.LoginDate = txtLoginDate.DateTime;
        }
       
    }
}
