/*
 * A page with no behaviour of its own beyond building the components declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace InventoryPlus.Views.Others
{
    /// <summary>
    /// Interaction logic for Host.xaml
    /// </summary>
    public partial class Host : Page
    {
        public Host()
        {
            InitializeComponent();
        }
    }
}
