/*
 * Shows a window that closes when Escape is pressed; the key handler is attached in the
 * constructor, so it works from the window's first key press.
 */
using DevExpress.Xpf.RichEdit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for EditNoteDlg.xaml
    /// </summary>
    public partial class EditNoteDlg : Window
    {
        public EditNoteDlg()
        {
            InitializeComponent();
            KeyDown += new KeyEventHandler(EditNoteDlg_KeyDown);
        }

        void EditNoteDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
