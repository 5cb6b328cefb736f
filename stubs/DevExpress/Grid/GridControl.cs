// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the grid is WPF's own DataGrid, and grouping uses its GroupStyle.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The DevExpress grid: a DataControlBase (a WPF DataGrid) with a TableView by default,
    /// summaries (kept, not shown), grouping and sorting by column.
    /// </summary>
    public class GridControl : DataControlBase
    {
        private readonly GridSummaryItemCollection totalSummary = new GridSummaryItemCollection();
        private readonly GridSummaryItemCollection groupSummary = new GridSummaryItemCollection();

        public GridControl()
        {
            View = new TableView();
        }

        public GridSummaryItemCollection TotalSummary
        {
            get { return totalSummary; }
        }

        public GridSummaryItemCollection GroupSummary
        {
            get { return groupSummary; }
        }

        /// <summary>Groups the rows by the column's field (nothing happens if they already are).</summary>
        public void GroupBy(GridColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            GroupBy(column.FieldName);
        }

        /// <summary>Groups the rows by the field, groups in ascending order of it.</summary>
        public void GroupBy(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName)
                || Items.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == fieldName))
            {
                return;
            }
            CommitEdits();
            try
            {
                Items.GroupDescriptions.Add(new PropertyGroupDescription(fieldName));
                if (!Items.SortDescriptions.Any(s => s.PropertyName == fieldName))
                {
                    int position = Math.Min(Items.GroupDescriptions.Count - 1, Items.SortDescriptions.Count);
                    Items.SortDescriptions.Insert(position, new SortDescription(fieldName, ListSortDirection.Ascending));
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }
            catch (NotSupportedException)
            {
                return;
            }
            if (GroupStyle.Count == 0)
            {
                FrameworkElementFactory header = new FrameworkElementFactory(typeof(TextBlock));
                header.SetBinding(TextBlock.TextProperty, new Binding("Name"));
                header.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                header.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 2, 4, 2));
                DataTemplate headerTemplate = new DataTemplate();
                headerTemplate.VisualTree = header;
                GroupStyle style = new GroupStyle();
                style.HeaderTemplate = headerTemplate;
                GroupStyle.Add(style);
            }
        }

        /// <summary>Groups are always shown expanded.</summary>
        public void ExpandAllGroups()
        {
        }

        /// <summary>Sorts the rows by the column's field, ascending.</summary>
        public void SortBy(GridColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            string fieldName = column.FieldName;
            if (string.IsNullOrEmpty(fieldName))
            {
                return;
            }
            CommitEdits();
            try
            {
                SortDescriptionCollection sorts = Items.SortDescriptions;
                bool grouped = Items.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == fieldName);
                for (int i = sorts.Count - 1; i >= 0; i--)
                {
                    if (sorts[i].PropertyName == fieldName && !grouped)
                    {
                        sorts.RemoveAt(i);
                    }
                }
                if (!sorts.Any(s => s.PropertyName == fieldName))
                {
                    sorts.Add(new SortDescription(fieldName, ListSortDirection.Ascending));
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }
            catch (NotSupportedException)
            {
                return;
            }
            if (column.DataGridColumn != null)
            {
                column.DataGridColumn.SortDirection = ListSortDirection.Ascending;
            }
        }
    }
}
