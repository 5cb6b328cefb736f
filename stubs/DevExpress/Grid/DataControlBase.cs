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
using System.Windows.Controls.Primitives;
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
        public const int InvalidRowHandle = int.MinValue + 1;

        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(
            "CurrentItemChanged", RoutingStrategy.Direct, typeof(CurrentItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemChanged", RoutingStrategy.Direct, typeof(SelectedItemChangedEventHandler), typeof(DataControlBase));

        public static readonly RoutedEvent FilterChangedEvent = EventManager.RegisterRoutedEvent(
            "FilterChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DataControlBase));

        public static readonly new DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            "AutoGenerateColumns", typeof(AutoGenerateColumnsMode), typeof(DataControlBase),
            new PropertyMetadata(AutoGenerateColumnsMode.None, (d, e) => ((DataControlBase)d).GenerateColumns(((DataControlBase)d).ItemsSource)));

        public static readonly new DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(MultiSelectMode), typeof(DataControlBase),
            new PropertyMetadata(MultiSelectMode.None, (d, e) => ((DataControlBase)d).ApplySelectionMode()));

        public static readonly DependencyProperty EnableSmartColumnsGenerationProperty = DependencyProperty.Register(
            "EnableSmartColumnsGeneration", typeof(bool), typeof(DataControlBase), new PropertyMetadata(false));

        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(DataViewBase), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        private readonly GridColumnCollection columns;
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

        public bool EnableSmartColumnsGeneration
        {
            get { return (bool)GetValue(EnableSmartColumnsGenerationProperty); }
            set { SetValue(EnableSmartColumnsGenerationProperty, value); }
        }

        public DataViewBase View
        {
            get { return (DataViewBase)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public new GridColumnCollection Columns
        {
            get { return columns; }
        }

        /// <summary>The focused column; while no cell is focused, the first column shown (DevExpress always focuses one).</summary>
        public new GridColumn CurrentColumn
        {
            get { return ColumnOf(base.CurrentColumn ?? base.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault()); }
            set { base.CurrentColumn = value == null ? null : value.DataGridColumn; }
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

        /// <summary>Selects the row (adds it to the selection when several rows can be selected).</summary>
        public void SelectItem(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row == null)
            {
                return;
            }
            if (base.SelectionMode == DataGridSelectionMode.Single)
            {
                SetCurrentValue(SelectedItemProperty, row);
            }
            else if (!SelectedItems.Contains(row))
            {
                SelectedItems.Add(row);
            }
        }

        /// <summary>Reads the items again (sorting, grouping and filtering them anew).</summary>
        public void RefreshData()
        {
            CommitEdits();
            try
            {
                Items.Refresh();
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal int RowHandleOf(object row)
        {
            if (row == null || row == CollectionView.NewItemPlaceholder)
            {
                return InvalidRowHandle;
            }
            int index = Items.IndexOf(row);
            return index >= 0 ? index : InvalidRowHandle;
        }

        /// <summary>Makes the row the focused (current) one and brings it into view.</summary>
        internal void FocusRow(object row)
        {
            if (row == null || !Items.Contains(row))
            {
                return;
            }
            if (!Equals(CurrentItem, row))
            {
                SetCurrentValue(CurrentItemProperty, row);
            }
            ScrollIntoView(row);
        }

        internal static object FieldValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName) || row == CollectionView.NewItemPlaceholder)
            {
                return null;
            }
            return EditorHelper.GetMemberValue(row, fieldName);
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
            if (column.OwnerControl != null && column.OwnerControl != this)
            {
                throw new InvalidOperationException("The column already belongs to another grid.");
            }
            column.OwnerControl = this;
            AddLogicalChild(column);
        }

        internal void DetachColumn(GridColumn column)
        {
            column.OwnerControl = null;
            column.DataGridColumn = null;
            RemoveLogicalChild(column);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                List<object> children = new List<object>();
                IEnumerator inherited = base.LogicalChildren;
                if (inherited != null)
                {
                    while (inherited.MoveNext())
                    {
                        children.Add(inherited.Current);
                    }
                }
                children.AddRange(columns);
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
            List<GridColumn> ordered = columns
                .Select((column, index) => new { column, index, key = column.RequestedVisibleIndex >= 0 ? column.RequestedVisibleIndex : index })
                .OrderBy(x => x.key)
                .ThenBy(x => x.index)
                .Select(x => x.column)
                .ToList();
            foreach (GridColumn column in ordered)
            {
                DataGridColumn made = MakeColumn(column);
                column.DataGridColumn = made;
                base.Columns.Add(made);
            }
            if (current != null && current.DataGridColumn != null)
            {
                base.CurrentColumn = current.DataGridColumn;
            }
        }

        private DataGridColumn MakeColumn(GridColumn column)
        {
            DataGridColumn made;
            string field = column.FieldName;
            BindingBase cellBinding = column.Binding;
            if (cellBinding == null && !string.IsNullOrEmpty(field))
            {
                cellBinding = new Binding(field);
            }
            LookUpEditSettingsBase lookup = column.EditSettings as LookUpEditSettingsBase;
            if (column.CellTemplate != null)
            {
                DataGridTemplateColumn templated = new DataGridTemplateColumn();
                templated.CellTemplate = CellTemplateFor(column);
                made = templated;
            }
            else if (lookup != null && lookup.ItemsSource != null && cellBinding != null)
            {
                // A lookup whose ItemsSource binding found no list stays a text column below, so
                // its cells still show the value.
                DataGridComboBoxColumn combo = new DataGridComboBoxColumn();
                combo.DisplayMemberPath = lookup.DisplayMember ?? string.Empty;
                combo.SelectedValuePath = lookup.ValueMember ?? string.Empty;
                if (string.IsNullOrEmpty(lookup.ValueMember))
                {
                    combo.SelectedItemBinding = cellBinding;
                }
                else
                {
                    combo.SelectedValueBinding = cellBinding;
                }
                BindingOperations.SetBinding(combo, DataGridComboBoxColumn.ItemsSourceProperty,
                    new Binding("ItemsSource") { Source = lookup });
                made = combo;
            }
            else
            {
                DataGridTextColumn text = new DataGridTextColumn();
                if (cellBinding != null)
                {
                    text.Binding = cellBinding;
                }
                made = text;
            }
            made.SortMemberPath = field;
            ApplyColumnProperties(column, made);
            return made;
        }

        /// <summary>
        /// A cell template whose content sees a GridCellData (Row, RowData.Row, Value) as its
        /// DataContext, as DevExpress cell templates expect, instead of the row itself.
        /// </summary>
        private DataTemplate CellTemplateFor(GridColumn column)
        {
            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellDataConverter(this, column) });
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate);
            DataTemplate template = new DataTemplate();
            template.VisualTree = presenter;
            template.Seal();
            return template;
        }

        private sealed class CellDataConverter : IValueConverter
        {
            private readonly DataControlBase grid;
            private readonly GridColumn column;

            public CellDataConverter(DataControlBase grid, GridColumn column)
            {
                this.grid = grid;
                this.column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new GridCellData(value, grid.RowHandleOf(value), column, FieldValue(value, column.FieldName), grid.View);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }

        private void ApplyColumnProperties(GridColumn column, DataGridColumn made)
        {
            made.Header = column.Header ?? column.FieldName;
            made.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
            made.IsReadOnly = column.ReadOnly || !column.AllowEditing;
            made.CanUserSort = column.AllowSorting && !string.IsNullOrEmpty(column.FieldName);
            made.CanUserReorder = column.AllowDragging;
            made.CanUserResize = !column.FixedWidth;
            if (column.MinWidth > 0)
            {
                made.MinWidth = column.MinWidth;
            }
            TableView table = View as TableView;
            bool fill = table != null && table.AutoWidth && !column.FixedWidth;
            double width = column.Width;
            if (double.IsNaN(width) || width <= 0)
            {
                made.Width = fill ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto;
            }
            else
            {
                made.Width = fill ? new DataGridLength(width, DataGridLengthUnitType.Star) : new DataGridLength(width);
            }
        }

        private GridColumn ColumnOf(DataGridColumn made)
        {
            if (made == null)
            {
                return null;
            }
            foreach (GridColumn column in columns)
            {
                if (column.DataGridColumn == made)
                {
                    return column;
                }
            }
            return null;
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
            int target = visibleIndex < visible.Count ? visible[visibleIndex].DataGridColumn.DisplayIndex : base.Columns.Count - 1;
            if (column.DataGridColumn.DisplayIndex != target)
            {
                column.DataGridColumn.DisplayIndex = target;
            }
        }

        // ---- columns made from the items ----

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            GenerateColumns(newValue);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (!generated && AutoGenerateColumns != AutoGenerateColumnsMode.None && Items.Count > 0)
            {
                GenerateColumns(ItemsSource);
            }
        }

        private void GenerateColumns(IEnumerable source)
        {
            if (source == null || AutoGenerateColumns == AutoGenerateColumnsMode.None)
            {
                return;
            }
            PropertyDescriptorCollection properties = null;
            ITypedList typed = source as ITypedList;
            if (typed != null)
            {
                properties = typed.GetItemProperties(null);
            }
            else
            {
                Type itemType = ItemTypeOf(source);
                if (itemType != null && itemType != typeof(object))
                {
                    properties = TypeDescriptor.GetProperties(itemType);
                }
                else
                {
                    object first = source.Cast<object>().FirstOrDefault();
                    if (first != null)
                    {
                        properties = TypeDescriptor.GetProperties(first);
                    }
                }
            }
            if (properties == null)
            {
                return;
            }
            generated = true;
            if (AutoGenerateColumns == AutoGenerateColumnsMode.RemoveOld)
            {
                columns.Clear();
            }
            List<GridColumn> added = new List<GridColumn>();
            foreach (PropertyDescriptor property in properties)
            {
                if (!property.IsBrowsable || columns[property.Name] != null && columns[property.Name].FieldName == property.Name)
                {
                    continue;
                }
                GridColumn column = new GridColumn();
                column.FieldName = property.Name;
                column.Header = property.DisplayName;
                column.ReadOnly = property.IsReadOnly;
                column.IsAutoGenerated = true;
                added.Add(column);
            }
            if (added.Count > 0)
            {
                columns.AddRange(added);
            }
        }

        private static Type ItemTypeOf(IEnumerable source)
        {
            Type type = source.GetType();
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            foreach (Type candidate in new[] { type }.Concat(type.GetInterfaces()))
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    Type item = candidate.GetGenericArguments()[0];
                    if (item != typeof(object))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        // ---- focused row and selection ----

        private void OnCurrentItemChanged(object oldItem, object newItem)
        {
            if (newItem == CollectionView.NewItemPlaceholder)
            {
                return;
            }
            // The selection follows first, so the handlers below read the new row as SelectedItem.
            if (!syncingSelection && base.SelectionMode == DataGridSelectionMode.Single && newItem != null && !Equals(SelectedItem, newItem))
            {
                syncingSelection = true;
                try
                {
                    SetCurrentValue(SelectedItemProperty, newItem);
                }
                finally
                {
                    syncingSelection = false;
                }
            }
            RaiseEvent(new CurrentItemChangedEventArgs(CurrentItemChangedEvent, this, oldItem, newItem));
            DataViewBase view = View;
            if (view != null)
            {
                view.OnFocusedRowChanged(oldItem, newItem);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = SelectedItem;
            if (!Equals(oldItem, newItem))
            {
                RaiseEvent(new SelectedItemChangedEventArgs(SelectedItemChangedEvent, this, oldItem, newItem));
            }
            if (!syncingSelection && base.SelectionMode == DataGridSelectionMode.Single && newItem != null && !Equals(CurrentItem, newItem))
            {
                syncingSelection = true;
                try
                {
                    SetCurrentValue(CurrentItemProperty, newItem);
                }
                finally
                {
                    syncingSelection = false;
                }
            }
        }

        private void ApplySelectionMode()
        {
            base.SelectionMode = SelectionMode == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
        }

        // ---- view ----

        private void OnViewChanged(DataViewBase oldView, DataViewBase newView)
        {
            if (oldView != null)
            {
                oldView.Detach(this);
            }
            if (newView != null)
            {
                newView.Attach(this);
            }
            ApplyViewSettings();
        }

        /// <summary>Applies the view's settings (editing, row height and style, column widths) to the grid.</summary>
        internal void ApplyViewSettings()
        {
            DataViewBase view = View;
            IsReadOnly = view != null && !view.AllowEditing;
            VirtualizingPanel.SetScrollUnit(this, view != null && view.AllowPerPixelScrolling ? ScrollUnit.Pixel : ScrollUnit.Item);
            TableView table = view as TableView;
            if (table != null)
            {
                MinRowHeight = table.RowMinHeight > 0 ? table.RowMinHeight : 0;
                if (table.RowStyle != null)
                {
                    RowStyle = RowStyleConverter.ToDataGridRowStyle(table.RowStyle);
                }
            }
            foreach (GridColumn column in columns)
            {
                if (column.DataGridColumn != null)
                {
                    ApplyColumnProperties(column, column.DataGridColumn);
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            DataViewBase view = View;
            if (view == null || e.Handled || e.InputSource == null)
            {
                return;
            }
            // The view is not in the visual tree; its PreviewKeyDown handlers get the grid's keys
            // (the search box's too, as it sits in the grid).
            KeyEventArgs copy = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key);
            copy.RoutedEvent = Keyboard.PreviewKeyDownEvent;
            view.RaiseEvent(copy);
            if (copy.Handled)
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DataViewBase view = View;
            if (view == null)
            {
                return;
            }
            MouseButtonEventArgs copy = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice);
            copy.RoutedEvent = MouseDoubleClickEvent;
            view.RaiseEvent(copy);
            if (copy.Handled)
            {
                e.Handled = true;
            }
        }

        // ---- editing ----

        internal void ShowEditor()
        {
            object row = CurrentItem;
            if (row == null || IsReadOnly)
            {
                return;
            }
            DataGridColumn column = base.CurrentColumn ?? base.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
            if (column == null)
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
            GridViewBase view = View as GridViewBase;
            GridColumn column = ColumnOf(e.Column);
            if (e.Cancel || view == null || column == null)
            {
                return;
            }
            object row = e.Row.Item;
            ShowingEditorEventArgs args = new ShowingEditorEventArgs(GridViewBase.ShowingEditorEvent, view, row, RowHandleOf(row),
                column, FieldValue(row, column.FieldName));
            view.RaiseEvent(args);
            if (args.Cancel)
            {
                e.Cancel = true;
            }
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            editRow = e.Row.Item;
            editColumn = ColumnOf(e.Column);
            editOldValue = editColumn == null ? null : FieldValue(editRow, editColumn.FieldName);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            GridColumn column = ColumnOf(e.Column);
            if (e.Cancel || e.EditAction != DataGridEditAction.Commit || column == null)
            {
                return;
            }
            object row = e.Row.Item;
            GridViewBase view = View as GridViewBase;
            if (view == null)
            {
                return;
            }
            GridCellValidationEventArgs validation = new GridCellValidationEventArgs(GridViewBase.ValidateCellEvent, view,
                EditorValue(e.EditingElement), row, RowHandleOf(row), column);
            view.RaiseEvent(validation);
            if (!validation.IsValid)
            {
                e.Cancel = true;
                ShowCellError(e.EditingElement, validation.ErrorContent);
                return;
            }
            object oldValue = ReferenceEquals(row, editRow) && column == editColumn ? editOldValue : FieldValue(row, column.FieldName);
            // The binding writes the value to the row after this event; CellValueChanged follows.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                object value = FieldValue(row, column.FieldName);
                if (!Equals(value, oldValue))
                {
                    view.RaiseEvent(new CellValueChangedEventArgs(GridViewBase.CellValueChangedEvent, view, row, RowHandleOf(row),
                        column, value, oldValue));
                }
            }));
        }

        private static object EditorValue(FrameworkElement editor)
        {
            TextBox text = editor as TextBox;
            if (text != null)
            {
                return text.Text;
            }
            ComboBox combo = editor as ComboBox;
            if (combo != null)
            {
                return string.IsNullOrEmpty(combo.SelectedValuePath) ? combo.SelectedItem : combo.SelectedValue;
            }
            ToggleButton toggle = editor as ToggleButton;
            if (toggle != null)
            {
                return toggle.IsChecked;
            }
            DatePicker picker = editor as DatePicker;
            if (picker != null)
            {
                return picker.SelectedDate;
            }
            return null;
        }

        private static void ShowCellError(FrameworkElement editor, object error)
        {
            if (editor == null)
            {
                return;
            }
            object content = error ?? "Invalid value";
            BindingExpressionBase expression = null;
            if (editor is TextBox)
            {
                expression = BindingOperations.GetBindingExpressionBase(editor, TextBox.TextProperty);
            }
            else if (editor is ComboBox)
            {
                expression = BindingOperations.GetBindingExpressionBase(editor, Selector.SelectedValueProperty)
                    ?? BindingOperations.GetBindingExpressionBase(editor, Selector.SelectedItemProperty);
            }
            if (expression != null)
            {
                Validation.MarkInvalid(expression, new ValidationError(new ExceptionValidationRule(), expression, content, null));
            }
            editor.ToolTip = content;
        }

        // ---- search panel ----

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (View != null && View.SearchControl != null)
            {
                PlaceSearchControl(View.SearchControl);
            }
        }

        /// <summary>
        /// Puts the view's search box above the rows: the WPF DataGrid template is a Border
        /// around the scroll viewer, and the box is docked on top of that viewer inside it.
        /// </summary>
        internal void PlaceSearchControl(SearchControl search)
        {
            ApplyTemplate();
            Border root = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as Border : null;
            if (root == null || root.Child == null)
            {
                return;
            }
            DockPanel dock = root.Child as DockPanel;
            if (dock != null && dock.Children.Contains(search))
            {
                return;
            }
            Panel previous = search.Parent as Panel;
            if (previous != null)
            {
                previous.Children.Remove(search);
            }
            UIElement rows = root.Child;
            root.Child = null;
            dock = new DockPanel();
            dock.LastChildFill = true;
            DockPanel.SetDock(search, Dock.Top);
            dock.Children.Add(search);
            dock.Children.Add(rows);
            root.Child = dock;
        }

        /// <summary>Shows only the rows whose visible columns hold every word of the text.</summary>
        internal void ApplySearch(string text)
        {
            CommitEdits();
            string[] words = (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<GridColumn> searched = columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
            try
            {
                if (words.Length == 0)
                {
                    Items.Filter = null;
                }
                else
                {
                    Items.Filter = row => words.All(word => Matches(row, word, searched));
                }
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            RaiseEvent(new RoutedEventArgs(FilterChangedEvent, this));
        }

        private static bool Matches(object row, string word, List<GridColumn> searched)
        {
            if (searched.Count == 0)
            {
                return Contains(row, word);
            }
            foreach (GridColumn column in searched)
            {
                if (Contains(FieldValue(row, column.FieldName), word))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Contains(object value, string word)
        {
            if (value == null)
            {
                return false;
            }
            string text = System.Convert.ToString(value, CultureInfo.CurrentCulture);
            return text != null && text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
