// Stand-in for ComponentOne WPF (C1.WPF.DataGrid.C1DataGrid). A plain stand-in written for this
// project from its callers: the WPF DataGrid with the C1 names on top - columns found by name,
// rows and cells as objects with an index, the C1 editing events, and BottomRows that only keeps
// the rows XAML puts there (the summary row is not drawn).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WpfColumn = System.Windows.Controls.DataGridColumn;
using WpfDataGrid = System.Windows.Controls.DataGrid;
using WpfRow = System.Windows.Controls.DataGridRow;

namespace C1.WPF.DataGrid
{
    public class C1DataGrid : WpfDataGrid
    {
        private FrameworkElement _editingElement;

        public C1DataGrid()
        {
            Columns = new DataGridColumnCollection(base.Columns);
        }

        /// <summary>Raised before a cell goes into edit mode; setting Cancel keeps it from editing.</summary>
        public new event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;

        /// <summary>Raised once the editor of a cell is in place.</summary>
        public event EventHandler<DataGridBeganEditEventArgs> BeganEdit;

        /// <summary>Raised after the value of an edited cell has been written to its item.</summary>
        public event EventHandler<DataGridCellEventArgs> CommittedEdit;

        /// <summary>Raised when the presenter of a cell (its display element) is loaded.</summary>
        public event EventHandler<DataGridCellEventArgs> LoadedCellPresenter;

        /// <summary>Raised when the presenter of a cell is unloaded.</summary>
        public event EventHandler<DataGridCellEventArgs> UnloadedCellPresenter;

        /// <summary>The columns, by position or by name (DataGridColumn.Name).</summary>
        public new DataGridColumnCollection Columns { get; }

        /// <summary>One row per item, in the order of Items (a new collection on every call).</summary>
        public DataGridRowCollection Rows
        {
            get
            {
                var rows = new DataGridRowCollection();
                foreach (object item in Items)
                    rows.Add(new DataGridRow(this, item));
                return rows;
            }
        }

        /// <summary>Rows shown under the items, such as a summary row. The stand-in keeps them only.</summary>
        public DataGridRowCollection BottomRows { get; } = new DataGridRowCollection();

        /// <summary>The row of the current cell, or null.</summary>
        public DataGridRow CurrentRow
        {
            get
            {
                object item = CurrentItem;
                if (item == null || item == CollectionView.NewItemPlaceholder)
                    return null;
                return new DataGridRow(this, item);
            }
        }

        /// <summary>The column of the current cell, or null.</summary>
        public new DataGridColumn CurrentColumn
        {
            get { return base.CurrentColumn as DataGridColumn; }
        }

        /// <summary>Setting the current cell scrolls to it and selects its row.</summary>
        public new DataGridCell CurrentCell
        {
            set { MoveTo(value.Row.DataItem, value.Column); }
        }

        /// <summary>The cell at a row index (as in Rows) and a column index (as in Columns).</summary>
        public DataGridCell this[int row, int column]
        {
            get { return new DataGridCell(new DataGridRow(this, Items[row]), Columns[column]); }
        }

        /// <summary>Puts the current cell into edit mode.</summary>
        public new bool BeginEdit()
        {
            UpdateLayout();
            return base.BeginEdit();
        }

        /// <summary>Makes the cell at the given row and column index current and puts it into edit mode.</summary>
        public bool BeginEdit(int row, int column)
        {
            MoveTo(Items[row], Columns[column]);
            return base.BeginEdit();
        }

        /// <summary>Commits the cell being edited (and its row) and leaves edit mode.</summary>
        public bool EndEdit()
        {
            return CommitEdit(DataGridEditingUnit.Row, true);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridRowPresenter();
        }

        protected override void OnBeginningEdit(System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            if (e.Cancel)
                return;
            var args = new DataGridBeginningEditEventArgs(
                new DataGridRow(this, e.Row.Item, e.Row as DataGridRowPresenter), e.Column as DataGridColumn);
            BeginningEdit?.Invoke(this, args);
            if (args.Cancel)
                e.Cancel = true;
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            _editingElement = e.EditingElement;
            BeganEdit?.Invoke(this, new DataGridBeganEditEventArgs(e.Column as DataGridColumn, e.EditingElement));
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (!e.Cancel)
                _editingElement = null;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus given to the grid itself while a cell is being edited goes on to the editor.
            if (e.NewFocus == this && _editingElement != null && _editingElement.IsVisible)
                FocusEditor(_editingElement, null);
        }

        /// <summary>
        /// Focuses the editor of a cell and selects its text; a key typed on a cell that was not
        /// being edited (editingEventArgs a TextCompositionEventArgs) becomes the new text.
        /// </summary>
        internal static void FocusEditor(FrameworkElement editor, RoutedEventArgs editingEventArgs)
        {
            var numericBox = editor as C1NumericBox;
            TextBox textBox = numericBox != null ? numericBox.TextBoxPart : editor as TextBox;
            if (numericBox != null)
                numericBox.Focus();
            else
                editor.Focus();
            if (textBox != null && editingEventArgs is TextCompositionEventArgs typed && !string.IsNullOrEmpty(typed.Text))
            {
                textBox.Text = typed.Text;
                textBox.CaretIndex = textBox.Text.Length;
            }
            else
            {
                textBox?.SelectAll();
            }
        }

        internal void OnCellCommitted(DataGridColumn column, FrameworkElement editingElement)
        {
            WpfRow rowContainer = WpfRow.GetRowContainingElement(editingElement);
            object item = rowContainer != null ? rowContainer.Item : CurrentItem;
            var cell = new DataGridCell(new DataGridRow(this, item, rowContainer as DataGridRowPresenter), column);
            CommittedEdit?.Invoke(this, new DataGridCellEventArgs(cell));
        }

        /// <summary>Raises LoadedCellPresenter or UnloadedCellPresenter for a cell presenter of a shown row.</summary>
        internal void OnCellPresenter(DataGridColumn column, DataGridCellPresenter presenter, bool loaded)
        {
            if (loaded)
                presenter.RowPresenter = WpfRow.GetRowContainingElement(presenter) as DataGridRowPresenter;
            DataGridRowPresenter row = presenter.RowPresenter;
            if (row == null)
                return;
            var args = new DataGridCellEventArgs(new DataGridCell(new DataGridRow(this, row.Item, row), column, presenter));
            (loaded ? LoadedCellPresenter : UnloadedCellPresenter)?.Invoke(this, args);
        }

        private void MoveTo(object item, WpfColumn column)
        {
            // The cell being edited is committed while it is still the current cell, as the
            // CommittedEdit handlers read CurrentRow and CurrentColumn.
            if (_editingElement != null)
                CommitEdit(DataGridEditingUnit.Cell, true);
            ScrollIntoView(item, column);
            UpdateLayout();
            if (SelectionUnit != DataGridSelectionUnit.Cell && !Equals(SelectedItem, item))
                SelectedItem = item;
            base.CurrentCell = new DataGridCellInfo(item, column);
        }
    }
}
