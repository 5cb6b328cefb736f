// Stand-in for the ComponentOne WPF grid summaries (C1.WPF.DataGrid.Summaries, assembly
// C1.WPF.DataGrid.Summaries.4). A plain stand-in written for this project from its callers: a
// summary row that XAML puts into C1DataGrid.BottomRows, and the aggregate functions the program
// attaches to columns. They hold what they are given; nothing is computed or drawn.
using System.Collections.ObjectModel;
using System.Windows;

namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>A row under the items that would show the columns' aggregates.</summary>
    public class DataGridSummaryRow : DataGridRow
    {
    }

    /// <summary>An aggregate function of a column; also owns the attached property AggregateFunctions.</summary>
    public abstract class DataGridAggregate
    {
        public static readonly DependencyProperty AggregateFunctionsProperty =
            DependencyProperty.RegisterAttached("AggregateFunctions", typeof(DataGridAggregatesCollection), typeof(DataGridAggregate));

        /// <summary>Gives a column its aggregate functions.</summary>
        public static void SetAggregateFunctions(DependencyObject column, DataGridAggregatesCollection value)
        {
            column.SetValue(AggregateFunctionsProperty, value);
        }

        /// <summary>Composite format of the result, {0} being the value (e.g. "Total {0}").</summary>
        public string ResultFormat { get; set; }
    }

    public class DataGridAggregatesCollection : Collection<DataGridAggregate>
    {
    }

    /// <summary>The sum of the column's values.</summary>
    public class DataGridAggregateSum : DataGridAggregate
    {
    }

    /// <summary>The number of rows.</summary>
    public class DataGridAggregateCount : DataGridAggregate
    {
    }
}
