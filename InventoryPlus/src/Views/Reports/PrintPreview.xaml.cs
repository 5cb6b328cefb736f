using System.Windows;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Shows a report of the report viewer, to print or export.
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview()
        {
            InitializeComponent();
        }
    }
}
