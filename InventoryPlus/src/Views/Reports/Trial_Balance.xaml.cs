/*
 * A page whose code-behind does nothing beyond building the components declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.Library;
using Business.Entities.Entities;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for Trial_Balance.xaml
    /// </summary>
    public partial class Trial_Balance : Page
    {
        public Trial_Balance()
        {
            InitializeComponent();
        }
    }
}
