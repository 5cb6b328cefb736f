/*
 * Hosts a SalesEntry view as the window content. If the window closes while any invoice line is
 * still flagged IsNewEntry, the user is asked to confirm, and closing is cancelled unless they
 * answer Yes. Vm reads the SalesViewModel from the hosted view's DataContext.
 */
using InventoryPlus.DataSet;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesDlg.xaml
    /// </summary>
    public partial class SalesDlg : Window
    {
        public SalesDlg()
        {
            InitializeComponent();
            this.Closing += SalesDlg_Closing;
            this.Loaded += SalesDlg_Loaded;
        }

        void SalesDlg_Loaded(object sender, RoutedEventArgs e)
        {
          // Makes bound dates and numbers use the current culture rather than the WPF default of
          // en-US.
          this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        void SalesDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Vm.SalesInvoice != null)
            {
                if (Vm.SalesInvoice.Where(s => s.IsNewEntry).Count() > 0)
                {
                    if (MessageBox.Show(LocalResources.MessageResources.sale_entry_not_saved_Do_you_want_to_close_the_window,
                                                       LocalResources.MessageResources.Message,
                                                               MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }


        public ViewModel.SalesViewModel Vm
        {
            // Content must be a SalesEntry, or the as-cast yields null and reading DataContext
            // throws.
            get { return (ViewModel.SalesViewModel)(this.Content as SalesEntry).DataContext; }
        }
    }
}
