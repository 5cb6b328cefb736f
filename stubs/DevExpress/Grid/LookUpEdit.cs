// Plain stand-in for the DevExpress WPF grid library (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use it. It holds data and raises events;
// it draws nothing new: the lookup editor is WPF's own ComboBox.
using System.Windows;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    /// <summary>
    /// The grid lookup editor: a ComboBoxEdit (its popup is the plain combo box list, not a
    /// grid). AutoPopulateColumns is kept.
    /// </summary>
    public class LookUpEdit : ComboBoxEdit
    {
        public static readonly DependencyProperty AutoPopulateColumnsProperty = DependencyProperty.Register(
            "AutoPopulateColumns", typeof(bool), typeof(LookUpEdit), new PropertyMetadata(true));

        public bool AutoPopulateColumns
        {
            get { return (bool)GetValue(AutoPopulateColumnsProperty); }
            set { SetValue(AutoPopulateColumnsProperty, value); }
        }
    }
}
