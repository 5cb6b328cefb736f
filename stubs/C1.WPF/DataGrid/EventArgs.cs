// Stand-in for ComponentOne WPF (C1.WPF.DataGrid): arguments of the C1DataGrid events the
// program handles. A plain stand-in written for this project from its callers.
using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.DataGrid
{
    /// <summary>C1DataGrid.BeginningEdit: the cell about to be edited; Cancel keeps it from editing.</summary>
    public class DataGridBeginningEditEventArgs : CancelEventArgs
    {
        public DataGridBeginningEditEventArgs(DataGridRow row, DataGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataGridRow Row { get; }

        public DataGridColumn Column { get; }
    }

    /// <summary>C1DataGrid.BeganEdit: the column being edited and its editor.</summary>
    public class DataGridBeganEditEventArgs : EventArgs
    {
        public DataGridBeganEditEventArgs(DataGridColumn column, FrameworkElement editingElement)
        {
            Column = column;
            EditingElement = editingElement;
        }

        public DataGridColumn Column { get; }

        public FrameworkElement EditingElement { get; }
    }

    /// <summary>C1DataGrid.CommittedEdit, LoadedCellPresenter and UnloadedCellPresenter: the cell.</summary>
    public class DataGridCellEventArgs : EventArgs
    {
        public DataGridCellEventArgs(DataGridCell cell)
        {
            Cell = cell;
        }

        public DataGridCell Cell { get; }
    }

    /// <summary>
    /// Arguments of a selection change. The program names this type in a handler of a form whose
    /// XAML is not in the first commit; no member of it is used.
    /// </summary>
    public class DataGridSelectionChangedEventArgs : EventArgs
    {
    }
}
