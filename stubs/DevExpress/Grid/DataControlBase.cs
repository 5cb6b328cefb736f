// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the grid is WPF's own DataGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A WPF DataGrid with the DevExpress grid API. Its Columns are DevExpress GridColumns (looked
    /// up by field name), shown as WPF columns made from them; View holds the view settings and
    /// events. Rows are addressed by row handle, which is the row's index in the shown (sorted,
    /// grouped, filtered) order. CurrentItem is the focused row; with SelectionMode None,
    /// SelectedItem follows it.
    /// </summary>
    public class DataControlBase : DataGrid
    {
        /// <summary>The row handle of no row.</summary>
        internal const int InvalidRowHandle = int.MinValue + 1;

        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(
            "CurrentItemChanged", RoutingStrategy.Direct, typeof(CurrentItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged", RoutingStrategy.Direct, typeof(SelectedItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent FilterChangedEvent = EventManager.RegisterRoutedEvent(
            "FilterChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataControlBase));

        // These two hide the WPF DataGrid's dependency properties of the same names (of other
        // types), so they stay dependency properties for XAML to find them first.
        public static readonly new DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            "AutoGenerateColumns", typeof(AutoGenerateColumnsMode), typeof(DataControlBase), new PropertyMetadata(AutoGenerateColumnsMode.None));

        public static readonly new DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(MultiSelectMode), typeof(DataControlBase),
            new PropertyMetadata(MultiSelectMode.None, (d, e) => ((DataControlBase)d).ApplySelectionMode()));

        private readonly GridColumnCollection columns;
        private DataViewBase view;
        private bool syncingSelection;
        private bool generated;
        private object editRow;
        private GridColumn editColumn;
        private object editOldValue;

        static DataControlBase()
        {
            CurrentItemProperty.OverrideMetadata(typeof(DataControlBase), new FrameworkPropertyMetadata(
                null, (d, e) => ((DataControlBase)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));
        }

        public DataControlBase()
        {
            columns = new GridColumnCollection(this);
            base.AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            SelectionUnit = DataGridSelectionUnit.FullRow;
            base.SelectionMode = DataGridSelectionMode.Single;
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged
        {
            add { AddHandler(CurrentItemChangedEvent, value); }
            remove { RemoveHandler(CurrentItemChangedEvent, value); }
        }

        public event SelectedItemChangedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        /// <summary>Raised after the rows shown were filtered anew (by the search panel).</summary>
        public event RoutedEventHandler FilterChanged
        {
            add { AddHandler(FilterChangedEvent, value); }
            remove { RemoveHandler(FilterChangedEvent, value); }
        }

        /// <summary>Whether columns are made from the items' properties (None by default).</summary>
        public new AutoGenerateColumnsMode AutoGenerateColumns
        {
            get { return (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        /// <summary>None selects one row; the others allow several rows.</summary>
        public new MultiSelectMode SelectionMode
        {
            get { return (MultiSelectMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>Kept, not used.</summary>
        public bool EnableSmartColumnsGeneration { get; set; }

        /// <summary>The view: its settings (AllowEditing makes the grid editable) and events.</summary>
        public DataViewBase View
        {
            get { return view; }
            set
            {
                view = value;
                view.grid = this;
                IsReadOnly = !view.AllowEditing;
            }
        }

        public new GridColumnCollection Columns
        {
            get { return columns; }
        }

        /// <summary>The focused column; while no cell is focused, the first column shown (DevExpress always focuses one).</summary>
        public new GridColumn CurrentColumn
        {
            get { return ColumnOf(base.CurrentColumn ?? FirstShownColumn()); }
            set { base.CurrentColumn = value?.DataGridColumn; }
        }

        /// <summary>The number of rows shown.</summary>
        public int VisibleRowCount
        {
            get { return Items.Count; }
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Items.Count ? Items[rowHandle] : null;
        }

        public int GetRowHandleByVisibleIndex(int visibleIndex)
        {
            return visibleIndex >= 0 && visibleIndex < Items.Count ? visibleIndex : InvalidRowHandle;
        }

        /// <summary>Selects the row.</summary>
        public void SelectItem(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row != null)
            {
                SetCurrentValue(SelectedItemProperty, row);
            }
        }

        /// <summary>Reads the items again (sorting, grouping and filtering them anew).</summary>
        public void RefreshData()
        {
            CommitEdits();
            Items.Refresh();
        }

        internal int RowHandleOf(object row)
        {
            int index = row == null ? -1 : Items.IndexOf(row);
            return index >= 0 ? index : InvalidRowHandle;
        }

        /// <summary>Makes the row the focused (current) one and brings it into view.</summary>
        internal void FocusRow(object row)
        {
            if (row == null || !Items.Contains(row))
            {
                return;
            }
            SetCurrentValue(CurrentItemProperty, row);
            ScrollIntoView(row);
        }

        internal static object FieldValue(object row, string fieldName)
        {
            return row == null || string.IsNullOrEmpty(fieldName) ? null : EditorHelper.GetMemberValue(row, fieldName);
        }

        internal void CommitEdits()
        {
            try
            {
                CommitEdit(DataGridEditingUnit.Row, true);
            }
            catch (InvalidOperationException)
            {
            }
        }

        // ---- columns ----

        internal void AttachColumn(GridColumn column)
        {
            column.OwnerControl = this;
            AddLogicalChild(column);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                List<object> children = new List<object>(columns);
                IEnumerator inherited = base.LogicalChildren;
                while (inherited != null && inherited.MoveNext())
                {
                    children.Add(inherited.Current);
                }
                return children.GetEnumerator();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            RebuildColumns();
        }

        internal void OnColumnsChanged()
        {
            if (IsInitialized)
            {
                RebuildColumns();
            }
        }

        internal void OnColumnChanged(GridColumn column, bool remake)
        {
            if (!IsInitialized)
            {
                return;
            }
            if (remake || column.DataGridColumn == null)
            {
                RebuildColumns();
            }
            else
            {
                ApplyColumnProperties(column, column.DataGridColumn);
            }
        }

        /// <summary>Makes the WPF columns from the GridColumns, ordered by their VisibleIndex.</summary>
        private void RebuildColumns()
        {
            GridColumn current = CurrentColumn;
            CommitEdits();
            base.Columns.Clear();
            IEnumerable<GridColumn> ordered = columns
                .Select((column, index) => new { column, key = column.RequestedVisibleIndex >= 0 ? column.RequestedVisibleIndex : index })
                .OrderBy(x => x.key)
                .Select(x => x.column)
                .ToList();
            foreach (GridColumn column in ordered)
            {
                column.DataGridColumn = MakeColumn(column);
                base.Columns.Add(column.DataGridColumn);
            }
            if (current != null && current.DataGridColumn != null)
            {
                base.CurrentColumn = current.DataGridColumn;
            }
        }

        private DataGridColumn MakeColumn(GridColumn column)
        {
            DataGridColumn made;
            BindingBase cellBinding = column.Binding;
            if (cellBinding == null && !string.IsNullOrEmpty(column.FieldName))
            {
                cellBinding = new Binding(column.FieldName);
            }
            LookUpEditSettings lookup = column.EditSettings as LookUpEditSettings;
            if (column.CellTemplate != null)
            {
                // The template's content sees a GridCellData (Row, RowData.Row) as its DataContext,
                // as DevExpress cell templates expect, instead of the row itself.
                FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
                presenter.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = CellDataConverter.Instance });
                presenter.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate);
                made = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = presenter } };
            }
            else if (lookup != null && lookup.ItemsSource != null)
            {
                // A lookup whose ItemsSource binding found no list stays a text column below, so
                // its cells still show the value.
                made = new DataGridComboBoxColumn
                {
                    ItemsSource = lookup.ItemsSource,
                    DisplayMemberPath = lookup.DisplayMember,
                    SelectedValuePath = lookup.ValueMember,
                    SelectedValueBinding = cellBinding,
                };
            }
            else
            {
                made = new DataGridTextColumn { Binding = cellBinding };
            }
            made.SortMemberPath = column.FieldName;
            made.IsReadOnly = column.ReadOnly || !column.AllowEditing;
            made.CanUserSort = column.AllowSorting && !string.IsNullOrEmpty(column.FieldName);
            made.CanUserReorder = column.AllowDragging;
            made.Width = double.IsNaN(column.Width) || column.Width <= 0 ? DataGridLength.Auto : new DataGridLength(column.Width);
            ApplyColumnProperties(column, made);
            return made;
        }

        private sealed class CellDataConverter : IValueConverter
        {
            public static readonly CellDataConverter Instance = new CellDataConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new GridCellData(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }

        /// <summary>Shows the column's Header and Visible in the WPF column.</summary>
        private static void ApplyColumnProperties(GridColumn column, DataGridColumn made)
        {
            made.Header = column.Header ?? column.FieldName;
            made.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private GridColumn ColumnOf(DataGridColumn made)
        {
            return made == null ? null : columns.FirstOrDefault(c => c.DataGridColumn == made);
        }

        private DataGridColumn FirstShownColumn()
        {
            return base.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
        }

        /// <summary>The visible columns in the order shown.</summary>
        internal IList<GridColumn> VisibleColumnList()
        {
            return columns
                .Where(c => c.Visible && c.DataGridColumn != null && base.Columns.Contains(c.DataGridColumn))
                .OrderBy(c => c.DataGridColumn.DisplayIndex)
                .ToList();
        }

        internal int GetVisibleIndex(GridColumn column)
        {
            return VisibleColumnList().IndexOf(column);
        }

        internal void MoveColumn(GridColumn column, int visibleIndex)
        {
            if (column.DataGridColumn == null || visibleIndex < 0 || !base.Columns.Contains(column.DataGridColumn))
            {
                return;
            }
            IList<GridColumn> visible = VisibleColumnList();
            column.DataGridColumn.DisplayIndex = visibleIndex < visible.Count ? visible[visibleIndex].DataGridColumn.DisplayIndex : base.Columns.Count - 1;
        }

        // ---- columns made from the items ----

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            generated = false;
            GenerateColumns();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            GenerateColumns();
        }

        /// <summary>
        /// With AddNew, adds a column for each property of the items that no column shows yet: of
        /// the first row, or, while there is none, of the item type of the list (an empty list
        /// still has its columns; the first row then adds any the type did not give).
        /// </summary>
        private void GenerateColumns()
        {
            object first = Items.Count > 0 ? Items[0] : null;
            Type itemType = ItemsSource?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (generated || (first == null && itemType == null) || AutoGenerateColumns == AutoGenerateColumnsMode.None)
            {
                return;
            }
            generated = first != null;
            columns.AddRange((first != null ? TypeDescriptor.GetProperties(first) : TypeDescriptor.GetProperties(itemType)).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable && columns[p.Name] == null)
                .Select(p => new GridColumn { FieldName = p.Name, Header = p.DisplayName, ReadOnly = p.IsReadOnly })
                .ToList());
        }

        // ---- focused row and selection ----

        private void OnCurrentItemChanged(object oldItem, object newItem)
        {
            // The selection follows first, so the handlers below read the new row as SelectedItem.
            if (base.SelectionMode == DataGridSelectionMode.Single && newItem != null)
            {
                SyncSelection(SelectedItemProperty, newItem);
            }
            RaiseEvent(new CurrentItemChangedEventArgs(CurrentItemChangedEvent, this, oldItem));
            view?.RaiseEvent(new FocusedRowChangedEventArgs(DataViewBase.FocusedRowChangedEvent, view, newItem));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            if (!Equals(oldItem, SelectedItem))
            {
                RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, this));
            }
            if (base.SelectionMode == DataGridSelectionMode.Single && SelectedItem != null)
            {
                SyncSelection(CurrentItemProperty, SelectedItem);
            }
        }

        /// <summary>Sets CurrentItem or SelectedItem to follow the other (not while the other follows this one).</summary>
        private void SyncSelection(DependencyProperty property, object item)
        {
            if (syncingSelection || Equals(GetValue(property), item))
            {
                return;
            }
            syncingSelection = true;
            SetCurrentValue(property, item);
            syncingSelection = false;
        }

        private void ApplySelectionMode()
        {
            base.SelectionMode = SelectionMode == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
        }

        // ---- view events ----

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (view == null || e.Handled || e.InputSource == null)
            {
                return;
            }
            // The view is not in the visual tree; its PreviewKeyDown handlers get the grid's keys
            // (the search box's too, as it sits in the grid).
            KeyEventArgs copy = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = Keyboard.PreviewKeyDownEvent };
            view.RaiseEvent(copy);
            e.Handled = copy.Handled;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (view == null)
            {
                return;
            }
            MouseButtonEventArgs copy = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice) { RoutedEvent = MouseDoubleClickEvent };
            view.RaiseEvent(copy);
            e.Handled = copy.Handled;
        }

        // ---- editing ----

        internal void ShowEditor()
        {
            object row = CurrentItem;
            DataGridColumn column = base.CurrentColumn ?? FirstShownColumn();
            if (row == null || column == null || IsReadOnly)
            {
                return;
            }
            CurrentCell = new DataGridCellInfo(row, column);
            ScrollIntoView(row, column);
            UpdateLayout();
            BeginEdit();
        }

        internal void PostEditor()
        {
            try
            {
                CommitEdit(DataGridEditingUnit.Cell, true);
            }
            catch (InvalidOperationException)
            {
            }
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            if (e.Cancel || view == null)
            {
                return;
            }
            ShowingEditorEventArgs args = new ShowingEditorEventArgs(TableView.ShowingEditorEvent, view);
            view.RaiseEvent(args);
            e.Cancel = args.Cancel;
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            editRow = e.Row.Item;
            editColumn = ColumnOf(e.Column);
            editOldValue = FieldValue(editRow, editColumn?.FieldName);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            GridColumn column = ColumnOf(e.Column);
            if (e.Cancel || e.EditAction != DataGridEditAction.Commit || column == null || view == null)
            {
                return;
            }
            GridCellValidationEventArgs validation = new GridCellValidationEventArgs(TableView.ValidateCellEvent, view, (e.EditingElement as TextBox)?.Text, column);
            view.RaiseEvent(validation);
            if (!validation.IsValid)
            {
                e.Cancel = true;
                e.EditingElement.ToolTip = validation.ErrorContent;
                return;
            }
            object row = e.Row.Item;
            object oldValue = ReferenceEquals(row, editRow) && column == editColumn ? editOldValue : FieldValue(row, column.FieldName);
            // The binding writes the value to the row after this event; CellValueChanged follows.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                object value = FieldValue(row, column.FieldName);
                if (!Equals(value, oldValue))
                {
                    view.RaiseEvent(new CellValueChangedEventArgs(TableView.CellValueChangedEvent, view, row, column, value, oldValue));
                }
            }));
        }

        // ---- search panel ----

        /// <summary>
        /// Puts the view's search box above the rows: the WPF DataGrid template is a Border
        /// around the scroll viewer, and the box is docked on top of that viewer inside it.
        /// </summary>
        internal void PlaceSearchControl(SearchControl search)
        {
            ApplyTemplate();
            Border root = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as Border : null;
            if (root == null || root.Child == null || search.Parent != null)
            {
                return;
            }
            UIElement rows = root.Child;
            root.Child = null;
            DockPanel dock = new DockPanel();
            DockPanel.SetDock(search, Dock.Top);
            dock.Children.Add(search);
            dock.Children.Add(rows);
            root.Child = dock;
        }

        /// <summary>Shows only the rows whose visible columns hold every word of the text.</summary>
        internal void ApplySearch(string text)
        {
            CommitEdits();
            string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<GridColumn> searched = columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
            Items.Filter = words.Length == 0 ? null : new Predicate<object>(row => words.All(word => searched.Any(column =>
                System.Convert.ToString(FieldValue(row, column.FieldName), CultureInfo.CurrentCulture)
                    .IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0)));
            RaiseEvent(new RoutedEventArgs(FilterChangedEvent, this));
        }
    }
}
