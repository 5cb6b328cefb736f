// Plain stand-in for the DevExpress WPF navigation bar library (not served by any package
// registry here), written for InventoryPlus from how its code and XAML use it. It holds data
// and raises events; it draws nothing new: the bar is a WPF ItemsControl of Expanders.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.NavBar
{
    /// <summary>What a group shows: its items or its Content.</summary>
    public enum DisplaySource
    {
        Items,
        Content
    }

    /// <summary>Base of the ways a NavBarControl lays out its groups; kept, not used.</summary>
    public abstract class NavBarViewBase : DependencyObject
    {
    }

    /// <summary>Groups stacked one under the other, each expandable (the stand-in's only layout).</summary>
    public class ExplorerBarView : NavBarViewBase
    {
    }

    public class NavBarGroupCollection : ObservableCollection<NavBarGroup>
    {
    }

    /// <summary>
    /// A WPF ItemsControl showing its Groups (its XAML content) one under another.
    /// </summary>
    [ContentProperty("Groups")]
    public class NavBarControl : ItemsControl
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(NavBarViewBase), typeof(NavBarControl), new PropertyMetadata(null));

        private readonly NavBarGroupCollection groups = new NavBarGroupCollection();

        public NavBarControl()
        {
            groups.CollectionChanged += OnGroupsChanged;
            View = new ExplorerBarView();
        }

        public NavBarGroupCollection Groups
        {
            get { return groups; }
        }

        public NavBarViewBase View
        {
            get { return (NavBarViewBase)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Clear();
            foreach (NavBarGroup group in groups)
            {
                Items.Add(group);
            }
        }
    }

    /// <summary>A group of a NavBarControl: a WPF Expander (Header, Content), expanded at first.</summary>
    public class NavBarGroup : Expander
    {
        public static readonly DependencyProperty DisplaySourceProperty = DependencyProperty.Register(
            "DisplaySource", typeof(DisplaySource), typeof(NavBarGroup), new PropertyMetadata(DisplaySource.Items));

        public NavBarGroup()
        {
            IsExpanded = true;
        }

        public DisplaySource DisplaySource
        {
            get { return (DisplaySource)GetValue(DisplaySourceProperty); }
            set { SetValue(DisplaySourceProperty, value); }
        }
    }
}
