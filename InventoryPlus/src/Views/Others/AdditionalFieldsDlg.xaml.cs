/*
 * A window that closes itself when Escape is pressed, with the key handler attached only after the
 * window has finished loading.
 */
using System.Windows;
using System.Windows.Input;

namespace InventoryPlus.Views.Others
{
    /// <summary>
    /// Interaction logic for AdditionalFieldsDlg.xaml
    /// </summary>
    public partial class AdditionalFieldsDlg : Window
    {
        public AdditionalFieldsDlg()
        {
            InitializeComponent();
            Loaded += AdditionalFieldsDlg_Loaded;
        }

        void AdditionalFieldsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Because the handler is subscribed in Loaded rather than in the constructor, Escape
            // does nothing until the window has loaded.
            this.KeyDown += AdditionalFieldsDlg_KeyDown;
        }

        void AdditionalFieldsDlg_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                { 
                    Close();
                }
        }

    }
}
