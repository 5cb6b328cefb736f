// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the search box is WPF's own TextBox.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>The search box a grid view shows above its rows (DataViewBase.ShowSearchPanel).</summary>
    public class SearchControl : TextBox
    {
    }
}
