/*
 * Loads every exported T from the assemblies in one directory through MEF, filling Plugins by
 * composition; Dispose releases the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;


namespace InventoryPlus.Plugin
{
    public class PluginLoader<T> : IDisposable
    {
        private readonly CompositionContainer _container;

        [ImportMany]
        public IEnumerable<T> Plugins { get; set; }
      

        public PluginLoader(string path)
        {
            // Any exception, such as a path that does not exist, is discarded, leaving Plugins
            // null and possibly _container null.
            try
            {
                var catalog = new DirectoryCatalog(path);
                _container = new CompositionContainer(catalog);          
                _container.ComposeParts(this);
            }
            catch (Exception )
            {
            }
        }       

        public void Dispose()
        {
            _container?.Dispose();
        }
    }
}
