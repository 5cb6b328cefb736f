// Plain stand-in for the DevExpress WPF ripple library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the container shows its content without the ripple effect.
using System.Windows.Controls;

namespace DevExpress.Xpf.Ripple
{
    /// <summary>A WPF ContentControl around content that would show a ripple when clicked.</summary>
    public class RippleContainer : ContentControl
    {
    }
}
