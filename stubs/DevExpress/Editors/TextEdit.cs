// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the editors are WPF's own TextBox.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF TextBox with an EditValue. EditValue follows the text the user types (as a string)
    /// and a value set in code or bound shows as the text; EditValueChanged fires whenever
    /// EditValue changes.
    /// </summary>
    public class TextEdit : TextBox
    {
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(TextEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TextEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        /// <summary>Keeps the editor's own updates of EditValue and Text from echoing back.</summary>
        private protected readonly SyncGuard sync = new SyncGuard();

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

        private void OnEditValueChanged(object oldValue, object newValue)
        {
            sync.Run(SyncFromEditValue);
            RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, oldValue, newValue));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            sync.Run(SyncFromText);
        }

        /// <summary>EditValue changed from outside: show it as the text.</summary>
        protected virtual void SyncFromEditValue()
        {
            SetCurrentValue(TextProperty, Convert.ToString(EditValue, EditorHelper.CultureOf(this)));
        }

        /// <summary>The text changed (typed or bound): it becomes the EditValue.</summary>
        protected virtual void SyncFromText()
        {
            if (Text != Convert.ToString(EditValue, EditorHelper.CultureOf(this)))
            {
                SetCurrentValue(EditValueProperty, Text);
            }
        }
    }

    /// <summary>The spin (up and down) button of an editor; kept, not drawn.</summary>
    public class SpinButtonInfo
    {
    }

    /// <summary>
    /// A number editor. EditValue (a decimal, or null when the text is empty), Value and Text
    /// follow each other; MinValue and MaxValue clip the value. A "p" mask reads the typed number
    /// as a percentage (EditValue is it over 100) and shows the value as one; other mask and
    /// button settings are kept, not used.
    /// </summary>
    public class SpinEdit : TextEdit
    {
        private decimal? minValue;
        private decimal? maxValue;
        private string displayFormatString;

        static SpinEdit()
        {
            EditValueProperty.OverrideMetadata(typeof(SpinEdit), new FrameworkPropertyMetadata(
                null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceEditValue));
        }

        public Collection<SpinButtonInfo> Buttons { get; } = new Collection<SpinButtonInfo>();

        public bool AllowDefaultButton { get; set; }

        public string Mask { get; set; }

        public MaskType MaskType { get; set; }

        public bool MaskUseAsDisplayFormat { get; set; }

        /// <summary>The number, 0 when the box is empty.</summary>
        public decimal Value
        {
            get { return EditorHelper.ToDecimal(EditValue, EditorHelper.CultureOf(this)) ?? 0m; }
            set { SetCurrentValue(EditValueProperty, value); }
        }

        public decimal? MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                CoerceValue(EditValueProperty);
            }
        }

        public decimal? MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                CoerceValue(EditValueProperty);
            }
        }

        /// <summary>How the number is shown (e.g. "N2", "p"), unless Text is bound.</summary>
        public string DisplayFormatString
        {
            get { return displayFormatString; }
            set
            {
                displayFormatString = value;
                if (EditValue != null)
                {
                    sync.Run(ShowValue);
                }
            }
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
            decimal clipped = number.Value;
            if (edit.maxValue.HasValue && clipped > edit.maxValue.Value)
            {
                clipped = edit.maxValue.Value;
            }
            if (edit.minValue.HasValue && clipped < edit.minValue.Value)
            {
                clipped = edit.minValue.Value;
            }
            return clipped;
        }

        protected override void SyncFromEditValue()
        {
            ShowValue();
        }

        protected override void SyncFromText()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                SetCurrentValue(EditValueProperty, null);
                return;
            }
            decimal typed;
            if (TryReadText(out typed)
                && EditorHelper.ToDecimal(EditValue, EditorHelper.CultureOf(this)) != typed)
            {
                SetCurrentValue(EditValueProperty, typed);
            }
        }

        /// <summary>
        /// Shows EditValue as the text, unless the text already reads as that number (so typing
        /// "1." is not turned into "1"). DisplayFormatString is used only when Text is not bound,
        /// because a bound Text is converted back by the binding, which does not read group
        /// separators.
        /// </summary>
        private void ShowValue()
        {
            var culture = EditorHelper.CultureOf(this);
            decimal? number = EditorHelper.ToDecimal(EditValue, culture);
            decimal shown;
            if (!number.HasValue)
            {
                if (EditValue == null)
                {
                    SetCurrentValue(TextProperty, string.Empty);
                }
            }
            else if (!TryReadText(out shown) || shown != number.Value)
            {
                string format = BindingOperations.IsDataBound(this, TextProperty) ? null : Mask == "p" ? "p" : DisplayFormatString;
                SetCurrentValue(TextProperty, number.Value.ToString(format, culture));
            }
        }

        /// <summary>The number the text reads as; under a "p" mask the typed percentage over 100.</summary>
        private bool TryReadText(out decimal number)
        {
            bool read = EditorHelper.TryParseDecimal(Text, EditorHelper.CultureOf(this), out number);
            if (Mask == "p")
            {
                number /= 100;
            }
            return read;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // A typed number above MaxValue was clipped in EditValue; show the clipped value.
            sync.Run(ShowValue);
        }
    }
}
