namespace InventoryPlusPlugIn
{
    /// <summary>
    /// The contract of a plug-in: an assembly in the program's plug-in folder exports it (MEF)
    /// and the Plugins menu lists it by Name.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        /// <summary>The open company file, set before the plug-in runs.</summary>
        string ConnectionString { set; }

        /// <summary>The view shown in the main frame, or null for a plug-in that only runs Proc.</summary>
        object View { get; }

        void Proc();
    }
}
