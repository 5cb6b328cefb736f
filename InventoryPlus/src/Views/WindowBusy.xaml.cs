/*
 * Window code-behind that only loads its XAML-defined content and adds no behaviour.
 */
using System.Windows;
using LocalResources;

namespace InventoryPlus.Views
{
    public partial class WindowBusy : Window
    {
        public WindowBusy()
        {
            InitializeComponent();
        }
    }
}
