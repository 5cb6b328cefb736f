// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the editors are WPF's own TextBox.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF TextBox with an EditValue. EditValue follows the text the user types (as a string)
    /// and a value set in code or bound shows as the text (through DisplayFormatString when
    /// set); EditValueChanged fires whenever EditValue changes. Mask and MaskType are kept but
    /// do not restrict input.
    /// </summary>
    public class TextEdit : TextBox
    {
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(TextEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TextEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(TextEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(TextEdit), new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(TextEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayFormatStringProperty = DependencyProperty.Register(
            "DisplayFormatString", typeof(string), typeof(TextEdit),
            new PropertyMetadata(null, (d, e) => ((TextEdit)d).RefreshText()));

        /// <summary>True while the editor itself is bringing EditValue, Value and Text in line.</summary>
        private bool syncing;

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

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

        public string DisplayFormatString
        {
            get { return (string)GetValue(DisplayFormatStringProperty); }
            set { SetValue(DisplayFormatStringProperty, value); }
        }

        protected bool IsSyncing
        {
            get { return syncing; }
        }

        /// <summary>Runs an update of EditValue, Value or Text without it echoing back.</summary>
        protected void Sync(System.Action update)
        {
            if (syncing)
            {
                return;
            }
            syncing = true;
            try
            {
                update();
            }
            finally
            {
                syncing = false;
            }
        }

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            Sync(SyncFromEditValue);
            RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, oldValue, newValue));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Sync(SyncFromText);
        }

        /// <summary>EditValue changed from outside: show it as the text.</summary>
        protected virtual void SyncFromEditValue()
        {
            string text = EditorHelper.Format(EditValue, DisplayFormatString, EditorHelper.CultureOf(this));
            if (Text != text)
            {
                SetCurrentValue(TextProperty, text);
            }
        }

        /// <summary>The text changed (typed or bound): it becomes the EditValue.</summary>
        protected virtual void SyncFromText()
        {
            string shown = EditorHelper.Format(EditValue, DisplayFormatString, EditorHelper.CultureOf(this));
            if (Text != shown && Text != System.Convert.ToString(EditValue, EditorHelper.CultureOf(this)))
            {
                SetCurrentValue(EditValueProperty, Text);
            }
        }

        private void RefreshText()
        {
            if (EditValue != null)
            {
                Sync(SyncFromEditValue);
            }
        }
    }

    /// <summary>Base of the buttons an editor's Buttons collection holds; kept, not drawn.</summary>
    public abstract class ButtonInfoBase : DependencyObject
    {
    }

    /// <summary>The spin (up and down) button of an editor.</summary>
    public class SpinButtonInfo : ButtonInfoBase
    {
    }

    public class ButtonInfoCollection : ObservableCollection<ButtonInfoBase>
    {
    }

    /// <summary>A TextEdit with a Buttons collection (kept, not drawn).</summary>
    public class ButtonEdit : TextEdit
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(
            "AllowDefaultButton", typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

        private readonly ButtonInfoCollection buttons = new ButtonInfoCollection();

        public ButtonInfoCollection Buttons
        {
            get { return buttons; }
        }

        public bool AllowDefaultButton
        {
            get { return (bool)GetValue(AllowDefaultButtonProperty); }
            set { SetValue(AllowDefaultButtonProperty, value); }
        }
    }

    /// <summary>
    /// A number editor. Value (decimal), EditValue (a decimal, or null when the text is empty)
    /// and Text follow each other; MinValue and MaxValue clip the value; the Up and Down keys
    /// add or take Increment.
    /// </summary>
    public class SpinEdit : ButtonEdit
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal), typeof(SpinEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((SpinEdit)d).OnValueChanged(), (d, v) => ((SpinEdit)d).ClipToRange((decimal)v)));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(decimal?), typeof(SpinEdit), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(decimal?), typeof(SpinEdit), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(decimal), typeof(SpinEdit), new PropertyMetadata(1m));

        static SpinEdit()
        {
            EditValueProperty.OverrideMetadata(typeof(SpinEdit), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceEditValue));
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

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

        public decimal Increment
        {
            get { return (decimal)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(EditValueProperty);
            d.CoerceValue(ValueProperty);
        }

        /// <summary>A number (or a number typed as text) becomes a clipped decimal.</summary>
        private static object CoerceEditValue(DependencyObject d, object value)
        {
            SpinEdit edit = (SpinEdit)d;
            decimal? number = EditorHelper.ToDecimal(value, EditorHelper.CultureOf(edit));
            if (!number.HasValue)
            {
                return value;
            }
            return edit.ClipToRange(number.Value);
        }

        private decimal ClipToRange(decimal value)
        {
            decimal? min = MinValue;
            decimal? max = MaxValue;
            if (max.HasValue && value > max.Value)
            {
                value = max.Value;
            }
            if (min.HasValue && value < min.Value)
            {
                value = min.Value;
            }
            return value;
        }

        private void OnValueChanged()
        {
            Sync(() =>
            {
                SetCurrentValue(EditValueProperty, Value);
                ShowValue(false);
            });
        }

        protected override void SyncFromEditValue()
        {
            decimal? number = EditorHelper.ToDecimal(EditValue, EditorHelper.CultureOf(this));
            SetCurrentValue(ValueProperty, number ?? 0m);
            ShowValue(false);
        }

        protected override void SyncFromText()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                if (EditValue != null)
                {
                    SetCurrentValue(EditValueProperty, null);
                    SetCurrentValue(ValueProperty, 0m);
                }
                return;
            }
            decimal typed;
            if (!EditorHelper.TryParseDecimal(Text, EditorHelper.CultureOf(this), out typed))
            {
                return;
            }
            decimal? current = EditorHelper.ToDecimal(EditValue, EditorHelper.CultureOf(this));
            if (current != typed)
            {
                SetCurrentValue(EditValueProperty, typed);
                SetCurrentValue(ValueProperty, EditorHelper.ToDecimal(EditValue, EditorHelper.CultureOf(this)) ?? 0m);
            }
        }

        /// <summary>
        /// Shows EditValue as the text, unless the text already reads as that number (so typing
        /// "1." is not turned into "1"). DisplayFormatString is used only when Text is not bound,
        /// because a bound Text is converted back by the binding, which does not read group
        /// separators.
        /// </summary>
        private void ShowValue(bool force)
        {
            var culture = EditorHelper.CultureOf(this);
            decimal? number = EditorHelper.ToDecimal(EditValue, culture);
            if (!number.HasValue)
            {
                if (EditValue == null && !string.IsNullOrEmpty(Text))
                {
                    SetCurrentValue(TextProperty, string.Empty);
                }
                return;
            }
            decimal shown;
            if (!force && EditorHelper.TryParseDecimal(Text, culture, out shown) && shown == number.Value)
            {
                return;
            }
            string format = BindingOperations.IsDataBound(this, TextProperty) ? null : DisplayFormatString;
            string text = EditorHelper.Format(number.Value, format, culture);
            if (Text != text)
            {
                SetCurrentValue(TextProperty, text);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || IsReadOnly || !IsEnabled)
            {
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                SetCurrentValue(ValueProperty, Value + (e.Key == Key.Up ? Increment : -Increment));
                e.Handled = true;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // A typed number above MaxValue was clipped in EditValue; show the clipped value.
            Sync(() => ShowValue(false));
        }
    }
}
