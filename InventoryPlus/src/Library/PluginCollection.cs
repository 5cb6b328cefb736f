using InventoryPlusPlugIn;

namespace InventoryPlus.Library
{
    /// <summary>
    /// A loaded plug-in as the Plugins menu shows it, handed the open company file.
    /// </summary>
    public class PluginCollection
    {
        public PluginCollection(IPlugin plugin, string connectionString)
        {
            Plugin = plugin;
            Plugin.ConnectionString = connectionString;
        }

        public IPlugin Plugin { get; private set; }

        public string Name { get { return Plugin.Name; } }

        public object ViewPlugin { get { return Plugin.View; } }
    }
}
