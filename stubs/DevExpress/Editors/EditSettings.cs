// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new. A grid column's EditSettings say which editor its cells use:
// the stand-in grid edits a LookUpEditSettings column with a WPF combo box and every other
// column as text.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>Base of the editor settings a grid column holds.</summary>
    public abstract class BaseEditSettings : FrameworkContentElement
    {
        /// <summary>The column the settings belong to.</summary>
        internal GridColumn Column { get; set; }
    }

    /// <summary>A number column's editor; its settings are kept, not used.</summary>
    public class SpinEditSettings : BaseEditSettings
    {
        public string Mask { get; set; }

        public MaskType MaskType { get; set; }

        public bool AllowDefaultButton { get; set; }

        public bool ValidateOnTextInput { get; set; }
    }

    public class DateEditSettings : BaseEditSettings
    {
    }

    /// <summary>
    /// A lookup column's settings: the cells pick a value (ValueMember) from ItemsSource, showing
    /// DisplayMember. The popup and auto-complete settings, PopupContentTemplate (the grid shown in
    /// the popup) among them, are kept; the stand-in grid edits the cell with a plain combo box.
    /// </summary>
    public class LookUpEditSettings : BaseEditSettings
    {
        /// <summary>Bound in XAML; once the list arrives, the column is made anew as a combo box column.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LookUpEditSettings),
            new PropertyMetadata(null, (d, e) => ((LookUpEditSettings)d).Column?.Changed(true)));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public bool AutoComplete { get; set; }

        public bool ImmediatePopup { get; set; }

        public bool IncrementalFiltering { get; set; }

        public double PopupWidth { get; set; }

        public double PopupHeight { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public ControlTemplate PopupContentTemplate { get; set; }
    }
}
