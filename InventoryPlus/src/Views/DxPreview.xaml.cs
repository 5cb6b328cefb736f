using System.Windows;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Shows a designed report (bill, barcode labels) to print.
    /// </summary>
    public partial class DxPreview : Window
    {
        public DxPreview()
        {
            InitializeComponent();
        }
    }
}
