// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new. A grid column's EditSettings say which editor its cells use:
// the stand-in grid edits a LookUpEditSettings column with a WPF combo box and every other
// column as text.
// Settings are logical children of their column (and so of the grid), so a binding on them
// sees the grid's DataContext.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>Base of the editor settings a grid column holds.</summary>
    public abstract class BaseEditSettings : FrameworkContentElement
    {
        public static readonly DependencyProperty DisplayFormatProperty = DependencyProperty.Register(
            "DisplayFormat", typeof(string), typeof(BaseEditSettings), new PropertyMetadata(null));

        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(TextEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(TextEditSettings), new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(TextEditSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            "TextWrapping", typeof(TextWrapping), typeof(TextEditSettings), new PropertyMetadata(TextWrapping.NoWrap));

        public static readonly DependencyProperty ValidateOnTextInputProperty = DependencyProperty.Register(
            "ValidateOnTextInput", typeof(bool), typeof(TextEditSettings), new PropertyMetadata(false));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        public bool MaskUseAsDisplayFormat
        {
            get { return (bool)GetValue(MaskUseAsDisplayFormatProperty); }
            set { SetValue(MaskUseAsDisplayFormatProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public bool ValidateOnTextInput
        {
            get { return (bool)GetValue(ValidateOnTextInputProperty); }
            set { SetValue(ValidateOnTextInputProperty, value); }
        }
    }

    public class ButtonEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(
            "AllowDefaultButton", typeof(bool), typeof(ButtonEditSettings), new PropertyMetadata(true));

        public bool AllowDefaultButton
        {
            get { return (bool)GetValue(AllowDefaultButtonProperty); }
            set { SetValue(AllowDefaultButtonProperty, value); }
        }
    }

    public class SpinEditSettings : ButtonEditSettings
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(decimal?), typeof(SpinEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(decimal?), typeof(SpinEditSettings), new PropertyMetadata(null));

        public decimal? MinValue
        {
            get { return (decimal?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public decimal? MaxValue
        {
            get { return (decimal?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
    }

    public class PopupBaseEditSettings : ButtonEditSettings
    {
        public static readonly DependencyProperty PopupWidthProperty = DependencyProperty.Register(
            "PopupWidth", typeof(double), typeof(PopupBaseEditSettings), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty PopupHeightProperty = DependencyProperty.Register(
            "PopupHeight", typeof(double), typeof(PopupBaseEditSettings), new PropertyMetadata(double.NaN));

        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }
    }

    public class DateEditSettings : PopupBaseEditSettings
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(System.DateTime?), typeof(DateEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(System.DateTime?), typeof(DateEditSettings), new PropertyMetadata(null));

        public System.DateTime? MinValue
        {
            get { return (System.DateTime?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public System.DateTime? MaxValue
        {
            get { return (System.DateTime?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
    }

    /// <summary>Settings of an editor that picks a value from ItemsSource.</summary>
    public class LookUpEditSettingsBase : PopupBaseEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LookUpEditSettingsBase), new PropertyMetadata(null, OnLookupChanged));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(LookUpEditSettingsBase), new PropertyMetadata(null, OnLookupChanged));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(LookUpEditSettingsBase), new PropertyMetadata(null, OnLookupChanged));

        public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register(
            "AutoComplete", typeof(bool), typeof(LookUpEditSettingsBase), new PropertyMetadata(false));

        public static readonly DependencyProperty ImmediatePopupProperty = DependencyProperty.Register(
            "ImmediatePopup", typeof(bool), typeof(LookUpEditSettingsBase), new PropertyMetadata(false));

        public static readonly DependencyProperty IncrementalFilteringProperty = DependencyProperty.Register(
            "IncrementalFiltering", typeof(bool?), typeof(LookUpEditSettingsBase), new PropertyMetadata(null));

        /// <summary>Raised when ItemsSource, DisplayMember or ValueMember change, so the grid remakes the column.</summary>
        internal event EventHandler LookupChanged;

        private static void OnLookupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventHandler handler = ((LookUpEditSettingsBase)d).LookupChanged;
            if (handler != null)
            {
                handler(d, EventArgs.Empty);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        public bool ImmediatePopup
        {
            get { return (bool)GetValue(ImmediatePopupProperty); }
            set { SetValue(ImmediatePopupProperty, value); }
        }

        public bool? IncrementalFiltering
        {
            get { return (bool?)GetValue(IncrementalFilteringProperty); }
            set { SetValue(IncrementalFilteringProperty, value); }
        }
    }

    /// <summary>
    /// A lookup column's settings. PopupContentTemplate (the grid shown in the popup) is kept;
    /// the stand-in grid edits the cell with a plain combo box over ItemsSource.
    /// </summary>
    public class LookUpEditSettings : LookUpEditSettingsBase
    {
        public static readonly DependencyProperty PopupContentTemplateProperty = DependencyProperty.Register(
            "PopupContentTemplate", typeof(ControlTemplate), typeof(LookUpEditSettings), new PropertyMetadata(null));

        public ControlTemplate PopupContentTemplate
        {
            get { return (ControlTemplate)GetValue(PopupContentTemplateProperty); }
            set { SetValue(PopupContentTemplateProperty, value); }
        }
    }
}
