// Stand-in for ComponentOne WPF (C1.WPF.DataGrid): the collection behind C1DataGrid.Columns.
// A plain stand-in written for this project from its callers: a view over the WPF DataGrid's own
// column collection (so columns XAML adds reach the WPF grid), which adds lookup by column name.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WpfColumn = System.Windows.Controls.DataGridColumn;

namespace C1.WPF.DataGrid
{
    public class DataGridColumnCollection : Collection<WpfColumn>
    {
        internal DataGridColumnCollection(IList<WpfColumn> inner)
            : base(inner)
        {
        }

        public new DataGridColumn this[int index]
        {
            get { return base[index] as DataGridColumn; }
        }

        /// <summary>The column whose Name is the given name, or null.</summary>
        public DataGridColumn this[string name]
        {
            get { return this.OfType<DataGridColumn>().FirstOrDefault(c => c.Name == name); }
        }
    }
}
