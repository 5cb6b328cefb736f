// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    /// <summary>Whether a grid makes columns from its items' properties (None by default).</summary>
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew
    }

    /// <summary>How many rows (or cells) can be selected at once.</summary>
    public enum MultiSelectMode
    {
        None,
        Row,
        Cell
    }

    public enum BestFitMode
    {
        AllRows,
        VisibleRows
    }

    public enum ShowFilterPanelMode
    {
        Never
    }

    public enum GridViewNavigationStyle
    {
        Cell
    }

    /// <summary>A grid row as a cell template sees it: Row is the item.</summary>
    public class RowData
    {
        public RowData(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    /// <summary>The DataContext of the content of a column's CellTemplate: the row (Row, RowData.Row).</summary>
    public class GridCellData
    {
        public GridCellData(object row)
        {
            RowData = new RowData(row);
        }

        public RowData RowData { get; }

        public object Row
        {
            get { return RowData.Row; }
        }
    }

    /// <summary>The element a TableView.RowStyle targets (the style is kept, not applied).</summary>
    public class RowControl : System.Windows.Controls.Control
    {
    }

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(RoutedEvent routedEvent, object source, object oldItem)
            : base(routedEvent, source)
        {
            OldItem = oldItem;
        }

        public object OldItem { get; }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemChangedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(RoutedEvent routedEvent, object source, object newRow)
            : base(routedEvent, source)
        {
            NewRow = newRow;
        }

        public object NewRow { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>A cell's value was edited and written to its row.</summary>
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(RoutedEvent routedEvent, object source, object row, GridColumn column, object value, object oldValue)
            : base(routedEvent, source)
        {
            Row = row;
            Column = column;
            Value = value;
            OldValue = oldValue;
        }

        public object Row { get; }
        public GridColumn Column { get; }
        public object Value { get; }
        public object OldValue { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>A cell is about to be edited; Cancel keeps it from being edited.</summary>
    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public ShowingEditorEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    /// <summary>
    /// A cell's edited value (as the editor holds it: the text of a text cell) is about to be
    /// written; IsValid = false keeps the cell in edit mode and shows ErrorContent.
    /// </summary>
    public class GridCellValidationEventArgs : RoutedEventArgs
    {
        public GridCellValidationEventArgs(RoutedEvent routedEvent, object source, object value, GridColumn column)
            : base(routedEvent, source)
        {
            Value = value;
            Column = column;
        }

        public object Value { get; }
        public GridColumn Column { get; }
        public bool IsValid { get; set; } = true;
        public object ErrorContent { get; set; }
    }

    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);
}
