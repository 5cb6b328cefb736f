// Stand-in for ComponentOne WPF (C1.WPF.DataGrid): rows, cells and their presenters.
// A plain stand-in written for this project from its callers. A DataGridRow or DataGridCell is
// a small object naming an item (and a column); its Presenter is the element that shows it.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
    /// <summary>A row of a C1DataGrid: its item, its index and the element that shows it.</summary>
    public class DataGridRow
    {
        private readonly C1DataGrid _grid;
        private readonly DataGridRowPresenter _presenter;

        /// <summary>A row that belongs to no grid (used for rows written in XAML, such as summary rows).</summary>
        public DataGridRow()
        {
        }

        internal DataGridRow(C1DataGrid grid, object dataItem, DataGridRowPresenter presenter = null)
        {
            _grid = grid;
            DataItem = dataItem;
            _presenter = presenter;
        }

        /// <summary>The item the row shows.</summary>
        public object DataItem { get; }

        /// <summary>Position of the item in the grid's Items, or -1.</summary>
        public int Index
        {
            get { return _grid == null ? -1 : _grid.Items.IndexOf(DataItem); }
        }

        /// <summary>The element that shows the row, or null while the row is not shown.</summary>
        public DataGridRowPresenter Presenter
        {
            get { return _presenter ?? _grid?.ItemContainerGenerator.ContainerFromItem(DataItem) as DataGridRowPresenter; }
        }
    }

    /// <summary>Rows of a C1DataGrid (C1DataGrid.Rows, C1DataGrid.BottomRows).</summary>
    public class DataGridRowCollection : Collection<DataGridRow>
    {
    }

    /// <summary>A cell: a row and a column.</summary>
    public class DataGridCell
    {
        private readonly DataGridCellPresenter _presenter;

        internal DataGridCell(DataGridRow row, DataGridColumn column, DataGridCellPresenter presenter = null)
        {
            Row = row;
            Column = column;
            _presenter = presenter;
        }

        public DataGridRow Row { get; }

        public DataGridColumn Column { get; }

        /// <summary>The element that shows the cell's value, or null while the cell is not shown or is being edited.</summary>
        public DataGridCellPresenter Presenter
        {
            get { return _presenter ?? (Row.Presenter is DataGridRowPresenter row ? Column.GetCellContent(row) as DataGridCellPresenter : null); }
        }
    }

    /// <summary>The element that shows a row (the WPF DataGridRow container of the item).</summary>
    public class DataGridRowPresenter : System.Windows.Controls.DataGridRow
    {
    }

    /// <summary>The element that shows a cell's value (not while the cell is being edited).</summary>
    public class DataGridCellPresenter : ContentControl
    {
        static DataGridCellPresenter()
        {
            FocusableProperty.OverrideMetadata(typeof(DataGridCellPresenter), new FrameworkPropertyMetadata(false));
        }

        internal DataGridRowPresenter RowPresenter { get; set; }
    }

    /// <summary>The element that shows a column header.</summary>
    public class DataGridColumnHeaderPresenter : ContentControl
    {
    }
}
