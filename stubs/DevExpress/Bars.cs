// Plain stand-in for the DevExpress WPF bars library (not served by any package registry here),
// written for InventoryPlus from how its XAML uses it. It holds data and raises events; it draws
// nothing new: a bar button is a WPF MenuItem.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Data of a bar item's ItemClick.</summary>
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command of a bar or menu: a WPF MenuItem whose click raises ItemClick.</summary>
    public class BarButtonItem : MenuItem
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Direct, typeof(ItemClickEventHandler), typeof(BarButtonItem));

        public event ItemClickEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        /// <summary>The caption (shown as the menu item's Header).</summary>
        public object Content
        {
            get { return Header; }
            set { Header = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new ItemClickEventArgs(ItemClickEvent, this));
        }
    }
}
