// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid's view: its settings and the focused-row, editing and search API. It is not in the
    /// visual tree; its PreviewKeyDown and MouseDoubleClick fire for the grid's keys and double
    /// clicks. Settings other than AllowEditing are kept, not used.
    /// </summary>
    public abstract class DataViewBase : Control
    {
        /// <summary>Named by a trigger of the program's RowStyle (which the stand-in keeps, not applies).</summary>
        public static readonly DependencyProperty IsRowSelectedProperty = DependencyProperty.RegisterAttached(
            "IsRowSelected", typeof(bool), typeof(DataViewBase), new PropertyMetadata(false));

        public static readonly RoutedEvent FocusedRowChangedEvent = EventManager.RegisterRoutedEvent(
            "FocusedRowChanged", RoutingStrategy.Direct, typeof(FocusedRowChangedEventHandler), typeof(DataViewBase));

        internal DataControlBase grid;

        public static bool GetIsRowSelected(DependencyObject element)
        {
            return (bool)element.GetValue(IsRowSelectedProperty);
        }

        public static void SetIsRowSelected(DependencyObject element, bool value)
        {
            element.SetValue(IsRowSelectedProperty, value);
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged
        {
            add { AddHandler(FocusedRowChangedEvent, value); }
            remove { RemoveHandler(FocusedRowChangedEvent, value); }
        }

        /// <summary>Whether the grid's cells can be edited (read when the view joins the grid).</summary>
        public bool AllowEditing { get; set; } = true;

        public bool AllowPerPixelScrolling { get; set; }

        public bool ShowTotalSummary { get; set; }

        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

        public GridViewNavigationStyle NavigationStyle { get; set; }

        public DataTemplate ColumnHeaderContentTemplate { get; set; }

        /// <summary>The focused row's handle (its index in the shown order), or DataControlBase.InvalidRowHandle.</summary>
        public int FocusedRowHandle
        {
            get { return grid == null ? DataControlBase.InvalidRowHandle : grid.RowHandleOf(grid.CurrentItem); }
            set { grid?.FocusRow(grid.GetRow(value)); }
        }

        /// <summary>The search box, once ShowSearchPanel showed it; null before.</summary>
        public SearchControl SearchControl { get; private set; }

        /// <summary>The visible columns in the order shown.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get { return grid == null ? new List<GridColumn>() : grid.VisibleColumnList(); }
        }

        /// <summary>
        /// Shows a search box above the rows; typing in it shows only the rows whose visible
        /// columns hold every typed word.
        /// </summary>
        public void ShowSearchPanel(bool moveFocus)
        {
            if (SearchControl == null)
            {
                SearchControl box = new SearchControl { Margin = new Thickness(2) };
                box.TextChanged += (sender, e) => grid?.ApplySearch(box.Text);
                SearchControl = box;
            }
            grid?.PlaceSearchControl(SearchControl);
            if (moveFocus)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => SearchControl.Focus()));
            }
        }

        /// <summary>Starts editing the focused cell.</summary>
        public void ShowEditor()
        {
            grid?.ShowEditor();
        }

        public void ShowEditor(bool selectAll)
        {
            ShowEditor();
        }

        /// <summary>Writes the value being edited to the row.</summary>
        public void PostEditor()
        {
            grid?.PostEditor();
        }

        /// <summary>Moves keyboard focus to the grid (the view itself is not shown).</summary>
        public new bool Focus()
        {
            return grid != null && grid.Focus();
        }
    }

    /// <summary>The table view of a grid, with the cell editing events. Its layout settings are kept, not used.</summary>
    public class TableView : DataViewBase
    {
        public static readonly RoutedEvent CellValueChangedEvent = EventManager.RegisterRoutedEvent(
            "CellValueChanged", RoutingStrategy.Direct, typeof(CellValueChangedEventHandler), typeof(TableView));

        public static readonly RoutedEvent ShowingEditorEvent = EventManager.RegisterRoutedEvent(
            "ShowingEditor", RoutingStrategy.Direct, typeof(ShowingEditorEventHandler), typeof(TableView));

        public static readonly RoutedEvent ValidateCellEvent = EventManager.RegisterRoutedEvent(
            "ValidateCell", RoutingStrategy.Direct, typeof(GridCellValidationEventHandler), typeof(TableView));

        /// <summary>A cell's edited value was written to its row (raised only when it differs from before).</summary>
        public event CellValueChangedEventHandler CellValueChanged
        {
            add { AddHandler(CellValueChangedEvent, value); }
            remove { RemoveHandler(CellValueChangedEvent, value); }
        }

        /// <summary>A cell is about to be edited; set Cancel to keep it read-only.</summary>
        public event ShowingEditorEventHandler ShowingEditor
        {
            add { AddHandler(ShowingEditorEvent, value); }
            remove { RemoveHandler(ShowingEditorEvent, value); }
        }

        /// <summary>A cell's edited value is about to be written; set IsValid false to refuse it.</summary>
        public event GridCellValidationEventHandler ValidateCell
        {
            add { AddHandler(ValidateCellEvent, value); }
            remove { RemoveHandler(ValidateCellEvent, value); }
        }

        public bool ShowGroupPanel { get; set; }

        public bool AutoWidth { get; set; }

        public double RowMinHeight { get; set; }

        public Style RowStyle { get; set; }

        public bool ShowAutoFilterRow { get; set; }

        public bool ShowFixedTotalSummary { get; set; }

        public BestFitMode BestFitMode { get; set; }
    }
}
