// Plain stand-in for the DevExpress WPF core library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the tab control is WPF's own TabControl.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    /// <summary>Data of <see cref="DXTabControl.SelectionChanged"/>.</summary>
    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    /// <summary>
    /// A WPF TabControl whose SelectionChanged carries the DevExpress event data and, unlike the
    /// WPF event, fires only for the tab control's own selection (not for combo boxes or lists
    /// inside its tabs, whose SelectionChanged bubbles through it).
    /// </summary>
    public class DXTabControl : TabControl
    {
        public static readonly new RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Direct, typeof(TabControlSelectionChangedEventHandler), typeof(DXTabControl));

        public new event TabControlSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new TabControlSelectionChangedEventArgs(SelectionChangedEvent));
        }
    }

    /// <summary>A WPF TabItem.</summary>
    public class DXTabItem : TabItem
    {
    }
}
