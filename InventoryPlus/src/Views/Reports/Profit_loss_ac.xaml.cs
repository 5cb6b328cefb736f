namespace InventoryPlus.Views.Reports
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Profit_loss_ac.xaml
    /// </summary>
    public partial class Profit_loss_ac : Page
    {
        /// <summary>
        /// Placeholder page with no logic.
        /// </summary>
        public Profit_loss_ac()
        {
            InitializeComponent();
        }
    }
}
