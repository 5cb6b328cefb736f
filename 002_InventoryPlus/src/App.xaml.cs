using System.Windows;

namespace InventoryPlus
{
    public partial class App : Application
    {
    }
}
