// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the date editor is WPF's own DatePicker.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF DatePicker with the DevExpress date properties. EditValue (a DateTime, or null),
    /// DateTime and the picker's SelectedDate follow each other; EditValueChanged fires whenever
    /// EditValue changes. MinValue and MaxValue are kept (not enforced); Mask is kept (the
    /// picker shows the culture's short date).
    /// </summary>
    public class DateEdit : DatePicker
    {
        public static readonly RoutedEvent EditValueChangedEvent = TextEdit.EditValueChangedEvent.AddOwner(typeof(DateEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(DateEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(
            "DateTime", typeof(DateTime), typeof(DateEdit),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateEdit)d).OnDateTimeChanged()));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(DateTime?), typeof(DateEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(DateTime?), typeof(DateEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(DateEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(DateEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowToolTipForTrimmedTextProperty = DependencyProperty.Register(
            "ShowToolTipForTrimmedText", typeof(bool), typeof(DateEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment", typeof(TextAlignment), typeof(DateEdit),
            new PropertyMetadata(TextAlignment.Left, (d, e) => ((DateEdit)d).ApplyToParts()));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(DateEdit),
            new PropertyMetadata(false, (d, e) => ((DateEdit)d).ApplyToParts()));

        private readonly ButtonInfoCollection buttons = new ButtonInfoCollection();
        private bool syncing;
        private TextBox textPart;
        private Button buttonPart;

        public DateEdit()
        {
            SelectedDateChanged += OnPickerSelectedDateChanged;
        }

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

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        public DateTime? MinValue
        {
            get { return (DateTime?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public DateTime? MaxValue
        {
            get { return (DateTime?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public bool MaskUseAsDisplayFormat
        {
            get { return (bool)GetValue(MaskUseAsDisplayFormatProperty); }
            set { SetValue(MaskUseAsDisplayFormatProperty, value); }
        }

        public bool ShowToolTipForTrimmedText
        {
            get { return (bool)GetValue(ShowToolTipForTrimmedTextProperty); }
            set { SetValue(ShowToolTipForTrimmedTextProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public ButtonInfoCollection Buttons
        {
            get { return buttons; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textPart = GetTemplateChild("PART_TextBox") as TextBox;
            buttonPart = GetTemplateChild("PART_Button") as Button;
            ApplyToParts();
        }

        private void ApplyToParts()
        {
            if (textPart != null)
            {
                textPart.IsReadOnly = IsReadOnly;
                textPart.TextAlignment = TextAlignment;
            }
            if (buttonPart != null)
            {
                buttonPart.IsEnabled = !IsReadOnly;
            }
        }

        private void Sync(Action update)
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
            Sync(() =>
            {
                DateTime? date = EditorHelper.ToDateTime(newValue, EditorHelper.CultureOf(this));
                SetCurrentValue(SelectedDateProperty, date);
                // A cleared editor leaves DateTime as it was rather than writing a default date
                // back through a DateTime binding.
                if (date.HasValue)
                {
                    SetCurrentValue(DateTimeProperty, date.Value);
                }
            });
            RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, oldValue, newValue));
        }

        private void OnDateTimeChanged()
        {
            Sync(() =>
            {
                DateTime value = DateTime;
                SetCurrentValue(EditValueProperty, value);
                SetCurrentValue(SelectedDateProperty, value);
            });
        }

        private void OnPickerSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            Sync(() =>
            {
                DateTime? picked = SelectedDate;
                DateTime? current = EditorHelper.ToDateTime(EditValue, EditorHelper.CultureOf(this));
                if (picked.HasValue == current.HasValue && (!picked.HasValue || picked.Value.Date == current.Value.Date))
                {
                    return;
                }
                if (!picked.HasValue)
                {
                    SetCurrentValue(EditValueProperty, null);
                    return;
                }
                // The picker works in whole days; a time of day EditValue held is kept.
                DateTime value = current.HasValue ? picked.Value.Date + current.Value.TimeOfDay : picked.Value;
                SetCurrentValue(EditValueProperty, value);
                SetCurrentValue(DateTimeProperty, value);
            });
        }
    }
}
