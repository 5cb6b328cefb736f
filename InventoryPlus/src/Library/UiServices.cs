using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace InventoryPlus.Library
{
    /// <summary>
    /// Helpers the screens share: the wait cursor while work runs, and the culture of numbers,
    /// dates and texts.
    /// </summary>
    public static class UiServices
    {
        private static bool _isBusy;

        /// <summary>Shows the wait cursor until the dispatcher is idle again.</summary>
        public static void SetBusyState()
        {
            if (_isBusy) return;
            _isBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, (sender, e) =>
            {
                _isBusy = false;
                Mouse.OverrideCursor = null;
                ((DispatcherTimer)sender).Stop();
            }, Application.Current.Dispatcher).Start();
        }

        /// <summary>
        /// Shows the grid's view in the print preview, to print or export it. The DevExpress
        /// stand-in keeps the document and renders nothing.
        /// </summary>
        public static void GridViewPreview(DevExpress.Xpf.Grid.GridControl grid, Window owner)
        {
            var preview = new Views.DxPreview { Owner = owner };
            preview.PreviewControl.DocumentSource = grid.View;
            preview.ShowDialog();
        }

        /// <summary>Makes the named culture the culture of this thread and of new threads.</summary>
        public static void SetCulture(string cultureName)
        {
            var culture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
