using System.Collections.Generic;
using System.Windows;
using InventoryPlusPlugIn;

namespace InventoryPlus
{
    public partial class App : Application
    {
        /// <summary>The plug-ins found in the program's plug-in folder.</summary>
        public static IEnumerable<IPlugin> Plugins { get; set; }
    }
}
