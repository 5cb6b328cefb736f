// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the lookup editor is WPF's own ComboBox.
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    /// <summary>
    /// The grid lookup editor: a ComboBoxEdit (its popup is the plain combo box list, not a
    /// grid). AutoPopulateColumns is kept.
    /// </summary>
    public class LookUpEdit : ComboBoxEdit
    {
        public bool AutoPopulateColumns { get; set; }
    }
}
