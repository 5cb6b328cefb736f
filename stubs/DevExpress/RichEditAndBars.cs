// Plain stand-in for the DevExpress WPF rich text and bars libraries (not served by any
// package registry here), written for InventoryPlus from how its code uses them. It holds data
// and raises events; it draws nothing new: the rich text editor is WPF's RichTextBox and a bar
// button is a WPF MenuItem.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.RichEdit
{
    /// <summary>A rich text editor: a WPF RichTextBox.</summary>
    public class RichEditControl : RichTextBox
    {
    }
}

namespace DevExpress.Xpf.Bars
{
    /// <summary>Data of a bar item's ItemClick.</summary>
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(RoutedEvent routedEvent, BarItem item)
            : base(routedEvent, item)
        {
            Item = item;
        }

        public BarItem Item { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command of a bar or menu: a WPF MenuItem whose click raises ItemClick.</summary>
    public abstract class BarItem : MenuItem
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Direct, typeof(ItemClickEventHandler), typeof(BarItem));

        /// <summary>The caption (shown as the menu item's Header).</summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(BarItem),
            new PropertyMetadata(null, (d, e) => ((BarItem)d).Header = e.NewValue));

        public event ItemClickEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new ItemClickEventArgs(ItemClickEvent, this));
        }
    }

    public class BarButtonItem : BarItem
    {
    }
}
