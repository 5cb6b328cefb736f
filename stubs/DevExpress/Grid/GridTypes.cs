// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    /// <summary>Whether and how a grid makes columns from its items' properties.</summary>
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
        KeepOld,
        RemoveOld
    }

    /// <summary>How many rows (or cells) can be selected at once.</summary>
    public enum MultiSelectMode
    {
        None,
        Row,
        MultipleRow,
        Cell
    }

    public enum BestFitMode
    {
        Default,
        AllRows,
        VisibleRows,
        DistinctValues,
        Smart
    }

    public enum ShowFilterPanelMode
    {
        Default,
        ShowAlways,
        Never
    }

    public enum GridViewNavigationStyle
    {
        Row,
        Cell,
        None
    }

    /// <summary>A grid row as a cell template sees it: Row is the item.</summary>
    public class RowData
    {
        public RowData(object row, int rowHandle)
        {
            Row = row;
            RowHandle = rowHandle;
        }

        public object Row { get; private set; }
        public int RowHandle { get; private set; }
    }

    /// <summary>
    /// The DataContext of the content of a column's CellTemplate: the row (Row, RowData.Row),
    /// the column and the cell's value.
    /// </summary>
    public class GridCellData
    {
        public GridCellData(object row, int rowHandle, GridColumn column, object value, DataViewBase view)
        {
            RowData = new RowData(row, rowHandle);
            Column = column;
            Value = value;
            View = view;
        }

        public RowData RowData { get; private set; }

        public object Row
        {
            get { return RowData.Row; }
        }

        public object Data
        {
            get { return RowData.Row; }
        }

        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
        public DataViewBase View { get; private set; }
    }

    /// <summary>The element a TableView.RowStyle targets; the stand-in grid applies such a style to its WPF rows.</summary>
    public class RowControl : System.Windows.Controls.Control
    {
    }

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(RoutedEvent routedEvent, object source, object oldItem, object newItem)
            : base(routedEvent, source)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; private set; }
        public object NewItem { get; private set; }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(RoutedEvent routedEvent, object source, object oldItem, object newItem)
            : base(routedEvent, source)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; private set; }
        public object NewItem { get; private set; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(RoutedEvent routedEvent, object source, object oldRow, object newRow)
            : base(routedEvent, source)
        {
            OldRow = oldRow;
            NewRow = newRow;
        }

        public object OldRow { get; private set; }
        public object NewRow { get; private set; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>A cell's value was edited and written to its row.</summary>
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(RoutedEvent routedEvent, object source, object row, int rowHandle,
            GridColumn column, object value, object oldValue)
            : base(routedEvent, source)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            Value = value;
            OldValue = oldValue;
        }

        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
        public object OldValue { get; private set; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>A cell is about to be edited; Cancel keeps it from being edited.</summary>
    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public ShowingEditorEventArgs(RoutedEvent routedEvent, object source, object row, int rowHandle,
            GridColumn column, object value)
            : base(routedEvent, source)
        {
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public bool Cancel { get; set; }
        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    /// <summary>
    /// A cell's edited value (as the editor holds it: the text of a text cell) is about to be
    /// written; IsValid = false keeps the cell in edit mode and shows ErrorContent.
    /// </summary>
    public class GridCellValidationEventArgs : RoutedEventArgs
    {
        public GridCellValidationEventArgs(RoutedEvent routedEvent, object source, object value, object row,
            int rowHandle, GridColumn column)
            : base(routedEvent, source)
        {
            Value = value;
            Row = row;
            RowHandle = rowHandle;
            Column = column;
            IsValid = true;
        }

        public object Value { get; private set; }
        public object Row { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public bool IsValid { get; set; }
        public object ErrorContent { get; set; }
    }

    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);
}
