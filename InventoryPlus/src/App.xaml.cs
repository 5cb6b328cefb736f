using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using InventoryPlus.Plugin;
using InventoryPlusPlugIn;
using ModelBase.Bases;

namespace InventoryPlus
{
    public partial class App : Application
    {
        /// <summary>The plug-ins found in the program's plug-in folder.</summary>
        public static IEnumerable<IPlugin> Plugins { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Every thread starts signed out; LoginWindow puts the user's identity on this principal.
            AppDomain.CurrentDomain.SetThreadPrincipal(new CustomPrincipal());
            Plugins = new PluginLoader<IPlugin>(Path.Combine(AppContext.BaseDirectory, "Plugins")).Plugins;
            base.OnStartup(e);
        }
    }
}
