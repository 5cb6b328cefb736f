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
        public GridControl()
        {
            View = new TableView();
        }

        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();

        public GridSummaryItemCollection GroupSummary { get; } = new GridSummaryItemCollection();

        /// <summary>Groups the rows by the column's field (nothing happens if they already are).</summary>
        public void GroupBy(GridColumn column)
        {
            GroupBy(column.FieldName);
        }

        /// <summary>Groups the rows by the field, groups in ascending order of it.</summary>
        public void GroupBy(string fieldName)
        {
            if (Items.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == fieldName))
            {
                return;
            }
            CommitEdits();
            Items.GroupDescriptions.Add(new PropertyGroupDescription(fieldName));
            if (!Items.SortDescriptions.Any(s => s.PropertyName == fieldName))
            {
                int position = Math.Min(Items.GroupDescriptions.Count - 1, Items.SortDescriptions.Count);
                Items.SortDescriptions.Insert(position, new SortDescription(fieldName, ListSortDirection.Ascending));
            }
            if (GroupStyle.Count == 0)
            {
                // A group shows its value in bold above its rows.
                FrameworkElementFactory header = new FrameworkElementFactory(typeof(TextBlock));
                header.SetBinding(TextBlock.TextProperty, new Binding("Name"));
                header.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                GroupStyle.Add(new GroupStyle { HeaderTemplate = new DataTemplate { VisualTree = header } });
            }
        }

        /// <summary>Groups are always shown expanded.</summary>
        public void ExpandAllGroups()
        {
        }

        /// <summary>Sorts the rows by the column's field, ascending (after the sorts already there).</summary>
        public void SortBy(GridColumn column)
        {
            CommitEdits();
            if (!Items.SortDescriptions.Any(s => s.PropertyName == column.FieldName))
            {
                Items.SortDescriptions.Add(new SortDescription(column.FieldName, ListSortDirection.Ascending));
            }
        }
    }
}
