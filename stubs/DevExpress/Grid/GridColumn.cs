// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the grid shows each GridColumn as a WPF DataGridColumn it makes from it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid column: the field (FieldName, or Binding) it shows, its Header, whether it is
    /// Visible, where (VisibleIndex), how wide, whether its cells can be edited, the editor
    /// settings and the cell template. Header and Visible show at once in the WPF column the grid
    /// made; the rest is read when the grid makes it. MinWidth and FixedWidth are kept, not used.
    /// </summary>
    public class GridColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(GridColumn), new PropertyMetadata(null, (d, e) => ((GridColumn)d).Changed()));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(bool), typeof(GridColumn), new PropertyMetadata(true, (d, e) => ((GridColumn)d).Changed()));

        private BaseEditSettings editSettings;
        private int requestedVisibleIndex = -1;

        /// <summary>The grid the column belongs to.</summary>
        internal DataControlBase OwnerControl { get; set; }

        /// <summary>The WPF column the grid shows for this column.</summary>
        internal System.Windows.Controls.DataGridColumn DataGridColumn { get; set; }

        public string FieldName { get; set; }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// The column's place among the visible columns (-1 when hidden). Setting it moves the
        /// column there.
        /// </summary>
        public int VisibleIndex
        {
            get { return OwnerControl != null && DataGridColumn != null ? OwnerControl.GetVisibleIndex(this) : requestedVisibleIndex; }
            set
            {
                requestedVisibleIndex = value;
                OwnerControl?.MoveColumn(this, value);
            }
        }

        /// <summary>VisibleIndex as set (from XAML or code), before the grid placed the column.</summary>
        internal int RequestedVisibleIndex
        {
            get { return requestedVisibleIndex; }
        }

        public double Width { get; set; } = double.NaN;

        public double MinWidth { get; set; }

        public bool FixedWidth { get; set; }

        public bool ReadOnly { get; set; }

        public bool AllowEditing { get; set; } = true;

        public bool AllowSorting { get; set; } = true;

        public bool AllowDragging { get; set; } = true;

        /// <summary>
        /// The editor of the cells; a logical child of the column (and so of the grid), so that
        /// bindings on it see the grid's DataContext.
        /// </summary>
        public BaseEditSettings EditSettings
        {
            get { return editSettings; }
            set
            {
                editSettings = value;
                value.Column = this;
                AddLogicalChild(value);
            }
        }

        public DataTemplate CellTemplate { get; set; }

        /// <summary>The binding of the cells to the row, used instead of FieldName when set.</summary>
        public BindingBase Binding { get; set; }

        protected override IEnumerator LogicalChildren
        {
            get { return (editSettings == null ? new object[0] : new object[] { editSettings }).GetEnumerator(); }
        }

        /// <summary>Has the grid show the change in its WPF column (remade when the column must be made anew).</summary>
        internal void Changed(bool remake = false)
        {
            OwnerControl?.OnColumnChanged(this, remake);
        }
    }

    /// <summary>A grid's columns, which can be looked up by field name as well as by position.</summary>
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        private readonly DataControlBase owner;
        private bool adding;

        internal GridColumnCollection(DataControlBase owner)
        {
            this.owner = owner;
        }

        /// <summary>The column showing the field; null when there is none.</summary>
        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }

        /// <summary>Adds several columns and has the grid remake its WPF columns once.</summary>
        internal void AddRange(IEnumerable<GridColumn> columns)
        {
            adding = true;
            foreach (GridColumn column in columns)
            {
                Add(column);
            }
            adding = false;
            owner.OnColumnsChanged();
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            owner.AttachColumn(item);
            base.InsertItem(index, item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (!adding)
            {
                owner.OnColumnsChanged();
            }
        }
    }

    /// <summary>A total or group summary: the aggregate of a field, kept (the stand-in grid shows no footer).</summary>
    public class GridSummaryItem
    {
        public string FieldName { get; set; }

        public string ShowInColumn { get; set; }

        public SummaryItemType SummaryType { get; set; }

        public string DisplayFormat { get; set; }
    }

    public class GridSummaryItemCollection : Collection<GridSummaryItem>
    {
        /// <summary>Adds a summary of the field and returns it (so its DisplayFormat can be set).</summary>
        public GridSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            GridSummaryItem item = new GridSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            Add(item);
            return item;
        }
    }
}
