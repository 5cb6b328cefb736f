// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid's view: its settings and the focused-row, editing and search API. It is not in the
    /// visual tree; its DataContext follows the grid's, and its PreviewKeyDown and
    /// MouseDoubleClick fire for the grid's keys and double clicks.
    /// </summary>
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty IsRowSelectedProperty = DependencyProperty.RegisterAttached(
            "IsRowSelected", typeof(bool), typeof(DataViewBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly RoutedEvent FocusedRowChangedEvent = EventManager.RegisterRoutedEvent(
            "FocusedRowChanged", RoutingStrategy.Direct, typeof(FocusedRowChangedEventHandler), typeof(DataViewBase));

        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(
            "AllowEditing", typeof(bool), typeof(DataViewBase), new PropertyMetadata(true, OnGridSettingChanged));

        public static readonly DependencyProperty AllowPerPixelScrollingProperty = DependencyProperty.Register(
            "AllowPerPixelScrolling", typeof(bool), typeof(DataViewBase), new PropertyMetadata(false, OnGridSettingChanged));

        public static readonly DependencyProperty ShowTotalSummaryProperty = DependencyProperty.Register(
            "ShowTotalSummary", typeof(bool), typeof(DataViewBase), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowFilterPanelModeProperty = DependencyProperty.Register(
            "ShowFilterPanelMode", typeof(ShowFilterPanelMode), typeof(DataViewBase), new PropertyMetadata(ShowFilterPanelMode.Default));

        public static readonly DependencyProperty NavigationStyleProperty = DependencyProperty.Register(
            "NavigationStyle", typeof(GridViewNavigationStyle), typeof(DataViewBase), new PropertyMetadata(GridViewNavigationStyle.Cell));

        public static readonly DependencyProperty ColumnHeaderContentTemplateProperty = DependencyProperty.Register(
            "ColumnHeaderContentTemplate", typeof(DataTemplate), typeof(DataViewBase), new PropertyMetadata(null));

        public static readonly DependencyProperty FocusedRowProperty = DependencyProperty.Register(
            "FocusedRow", typeof(object), typeof(DataViewBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataViewBase)d).OnFocusedRowPropertyChanged(e.NewValue)));

        private DataControlBase grid;
        private SearchControl searchControl;
        private bool syncingFocusedRow;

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

        /// <summary>The grid the view belongs to.</summary>
        public DataControlBase DataControl
        {
            get { return grid; }
        }

        public bool AllowEditing
        {
            get { return (bool)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public bool AllowPerPixelScrolling
        {
            get { return (bool)GetValue(AllowPerPixelScrollingProperty); }
            set { SetValue(AllowPerPixelScrollingProperty, value); }
        }

        public bool ShowTotalSummary
        {
            get { return (bool)GetValue(ShowTotalSummaryProperty); }
            set { SetValue(ShowTotalSummaryProperty, value); }
        }

        public ShowFilterPanelMode ShowFilterPanelMode
        {
            get { return (ShowFilterPanelMode)GetValue(ShowFilterPanelModeProperty); }
            set { SetValue(ShowFilterPanelModeProperty, value); }
        }

        public GridViewNavigationStyle NavigationStyle
        {
            get { return (GridViewNavigationStyle)GetValue(NavigationStyleProperty); }
            set { SetValue(NavigationStyleProperty, value); }
        }

        /// <summary>Kept; the stand-in grid shows the column headers as they are.</summary>
        public DataTemplate ColumnHeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(ColumnHeaderContentTemplateProperty); }
            set { SetValue(ColumnHeaderContentTemplateProperty, value); }
        }

        /// <summary>The focused row (the grid's CurrentItem).</summary>
        public object FocusedRow
        {
            get { return GetValue(FocusedRowProperty); }
            set { SetValue(FocusedRowProperty, value); }
        }

        /// <summary>The focused row's handle (its index in the shown order), or DataControlBase.InvalidRowHandle.</summary>
        public int FocusedRowHandle
        {
            get { return grid == null ? DataControlBase.InvalidRowHandle : grid.RowHandleOf(grid.CurrentItem); }
            set
            {
                if (grid != null)
                {
                    grid.FocusRow(grid.GetRow(value));
                }
            }
        }

        /// <summary>The search box, once ShowSearchPanel showed it; null before.</summary>
        public SearchControl SearchControl
        {
            get { return searchControl; }
        }

        /// <summary>The visible columns in the order shown.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get { return new ReadOnlyCollection<GridColumn>(grid == null ? new List<GridColumn>() : grid.VisibleColumnList()); }
        }

        /// <summary>
        /// Shows a search box above the rows; typing in it shows only the rows whose visible
        /// columns hold every typed word (Escape clears it).
        /// </summary>
        public void ShowSearchPanel(bool moveFocus)
        {
            if (searchControl == null)
            {
                searchControl = new SearchControl();
                searchControl.Margin = new Thickness(2);
                searchControl.SearchTextChanged += (sender, e) =>
                {
                    if (grid != null)
                    {
                        grid.ApplySearch(searchControl.SearchText);
                    }
                };
            }
            if (grid != null)
            {
                grid.PlaceSearchControl(searchControl);
            }
            if (moveFocus)
            {
                SearchControl box = searchControl;
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => box.Focus()));
            }
        }

        /// <summary>Starts editing the focused cell.</summary>
        public void ShowEditor()
        {
            if (grid != null)
            {
                grid.ShowEditor();
            }
        }

        public void ShowEditor(bool selectAll)
        {
            ShowEditor();
        }

        /// <summary>Writes the value being edited to the row.</summary>
        public void PostEditor()
        {
            if (grid != null)
            {
                grid.PostEditor();
            }
        }

        /// <summary>Moves keyboard focus to the grid (the view itself is not shown).</summary>
        public new bool Focus()
        {
            return grid != null && grid.Focus();
        }

        internal void Attach(DataControlBase owner)
        {
            grid = owner;
            SetBinding(DataContextProperty, new Binding("DataContext") { Source = owner });
            if (searchControl != null)
            {
                owner.PlaceSearchControl(searchControl);
            }
        }

        internal void Detach(DataControlBase owner)
        {
            if (grid == owner)
            {
                BindingOperations.ClearBinding(this, DataContextProperty);
                grid = null;
            }
        }

        internal void OnFocusedRowChanged(object oldRow, object newRow)
        {
            syncingFocusedRow = true;
            try
            {
                SetCurrentValue(FocusedRowProperty, newRow);
            }
            finally
            {
                syncingFocusedRow = false;
            }
            RaiseEvent(new FocusedRowChangedEventArgs(FocusedRowChangedEvent, this, oldRow, newRow));
        }

        private void OnFocusedRowPropertyChanged(object row)
        {
            if (!syncingFocusedRow && grid != null)
            {
                grid.FocusRow(row);
            }
        }

        protected static void OnGridSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataViewBase view = (DataViewBase)d;
            if (view.grid != null)
            {
                view.grid.ApplyViewSettings();
            }
        }
    }

    /// <summary>A view of a GridControl: adds the cell editing events.</summary>
    public abstract class GridViewBase : DataViewBase
    {
        public static readonly RoutedEvent CellValueChangedEvent = EventManager.RegisterRoutedEvent(
            "CellValueChanged", RoutingStrategy.Direct, typeof(CellValueChangedEventHandler), typeof(GridViewBase));

        public static readonly RoutedEvent ShowingEditorEvent = EventManager.RegisterRoutedEvent(
            "ShowingEditor", RoutingStrategy.Direct, typeof(ShowingEditorEventHandler), typeof(GridViewBase));

        public static readonly RoutedEvent ValidateCellEvent = EventManager.RegisterRoutedEvent(
            "ValidateCell", RoutingStrategy.Direct, typeof(GridCellValidationEventHandler), typeof(GridViewBase));

        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
            "ShowGroupPanel", typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));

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

        /// <summary>Kept; the stand-in grid has no group panel.</summary>
        public bool ShowGroupPanel
        {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }
    }

    /// <summary>The table view of a grid: AutoWidth, RowMinHeight and RowStyle reach the WPF grid.</summary>
    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(
            "AutoWidth", typeof(bool), typeof(TableView), new PropertyMetadata(false, OnGridSettingChanged));

        public static readonly DependencyProperty RowMinHeightProperty = DependencyProperty.Register(
            "RowMinHeight", typeof(double), typeof(TableView), new PropertyMetadata(0d, OnGridSettingChanged));

        public static readonly DependencyProperty RowStyleProperty = DependencyProperty.Register(
            "RowStyle", typeof(Style), typeof(TableView), new PropertyMetadata(null, OnGridSettingChanged));

        public static readonly DependencyProperty ShowAutoFilterRowProperty = DependencyProperty.Register(
            "ShowAutoFilterRow", typeof(bool), typeof(TableView), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowFixedTotalSummaryProperty = DependencyProperty.Register(
            "ShowFixedTotalSummary", typeof(bool), typeof(TableView), new PropertyMetadata(false));

        public static readonly DependencyProperty BestFitModeProperty = DependencyProperty.Register(
            "BestFitMode", typeof(BestFitMode), typeof(TableView), new PropertyMetadata(BestFitMode.Default));

        /// <summary>Columns share the grid's width (star widths) instead of sizing to their content.</summary>
        public bool AutoWidth
        {
            get { return (bool)GetValue(AutoWidthProperty); }
            set { SetValue(AutoWidthProperty, value); }
        }

        public double RowMinHeight
        {
            get { return (double)GetValue(RowMinHeightProperty); }
            set { SetValue(RowMinHeightProperty, value); }
        }

        /// <summary>
        /// A style for the rows (TargetType RowControl); the grid applies its setters and its
        /// triggers to its WPF rows, with DataViewBase.IsRowSelected read as the row's IsSelected.
        /// </summary>
        public Style RowStyle
        {
            get { return (Style)GetValue(RowStyleProperty); }
            set { SetValue(RowStyleProperty, value); }
        }

        public bool ShowAutoFilterRow
        {
            get { return (bool)GetValue(ShowAutoFilterRowProperty); }
            set { SetValue(ShowAutoFilterRowProperty, value); }
        }

        public bool ShowFixedTotalSummary
        {
            get { return (bool)GetValue(ShowFixedTotalSummaryProperty); }
            set { SetValue(ShowFixedTotalSummaryProperty, value); }
        }

        public BestFitMode BestFitMode
        {
            get { return (BestFitMode)GetValue(BestFitModeProperty); }
            set { SetValue(BestFitModeProperty, value); }
        }
    }

    /// <summary>Turns a RowControl style into a style for the WPF DataGridRow.</summary>
    internal static class RowStyleConverter
    {
        public static Style ToDataGridRowStyle(Style style)
        {
            if (style == null || style.TargetType != null && typeof(DataGridRow).IsAssignableFrom(style.TargetType))
            {
                return style;
            }
            Style rowStyle = new Style(typeof(DataGridRow));
            foreach (SetterBase setter in style.Setters)
            {
                Setter copy = CopySetter(setter);
                if (copy != null)
                {
                    rowStyle.Setters.Add(copy);
                }
            }
            foreach (TriggerBase trigger in style.Triggers)
            {
                Trigger plain = trigger as Trigger;
                DataTrigger data = trigger as DataTrigger;
                if (plain != null)
                {
                    Trigger copy = new Trigger();
                    copy.Property = plain.Property == DataViewBase.IsRowSelectedProperty ? DataGridRow.IsSelectedProperty : plain.Property;
                    copy.Value = plain.Value;
                    AddSetters(plain.Setters, copy.Setters);
                    rowStyle.Triggers.Add(copy);
                }
                else if (data != null)
                {
                    DataTrigger copy = new DataTrigger();
                    copy.Binding = data.Binding;
                    copy.Value = data.Value;
                    AddSetters(data.Setters, copy.Setters);
                    rowStyle.Triggers.Add(copy);
                }
            }
            return rowStyle;
        }

        private static void AddSetters(SetterBaseCollection from, SetterBaseCollection to)
        {
            foreach (SetterBase setter in from)
            {
                Setter copy = CopySetter(setter);
                if (copy != null)
                {
                    to.Add(copy);
                }
            }
        }

        private static Setter CopySetter(SetterBase setter)
        {
            Setter plain = setter as Setter;
            if (plain == null || plain.Property == null || !string.IsNullOrEmpty(plain.TargetName))
            {
                return null;
            }
            return new Setter(plain.Property, plain.Value);
        }
    }
}
