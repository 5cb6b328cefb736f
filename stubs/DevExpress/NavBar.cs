// Plain stand-in for the DevExpress WPF navigation bar library (not served by any package
// registry here), written for InventoryPlus from how its code and XAML use it. It holds data
// and raises events; it draws nothing new: the bar is a WPF ItemsControl of Expanders.
using System.Windows.Controls;

namespace DevExpress.Xpf.NavBar
{
    /// <summary>What a group shows: its Content.</summary>
    public enum DisplaySource
    {
        Content
    }

    /// <summary>Groups stacked one under the other, each expandable (the stand-in's only layout).</summary>
    public class ExplorerBarView
    {
    }

    /// <summary>A WPF ItemsControl showing its Groups (its XAML content) one under another.</summary>
    public class NavBarControl : ItemsControl
    {
        /// <summary>The groups: the control's Items.</summary>
        public ItemCollection Groups
        {
            get { return Items; }
        }

        /// <summary>Kept; the groups are always stacked.</summary>
        public ExplorerBarView View { get; set; }
    }

    /// <summary>A group of a NavBarControl: a WPF Expander (Header, Content), expanded at first.</summary>
    public class NavBarGroup : Expander
    {
        public NavBarGroup()
        {
            IsExpanded = true;
        }

        public DisplaySource DisplaySource { get; set; }
    }
}
