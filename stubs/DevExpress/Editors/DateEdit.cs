// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the date editor is WPF's own DatePicker.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF DatePicker with the DevExpress date properties. EditValue (a DateTime, or null),
    /// DateTime and the picker's SelectedDate follow each other; EditValueChanged fires whenever
    /// EditValue changes. IsReadOnly keeps the date from being changed. MinValue and MaxValue are
    /// kept (not enforced), and so are the display settings (the picker shows the culture's
    /// short date).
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

        private readonly SyncGuard sync = new SyncGuard();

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

        public DateTime? MinValue { get; set; }

        public DateTime? MaxValue { get; set; }

        public string Mask { get; set; }

        public bool MaskUseAsDisplayFormat { get; set; }

        public bool ShowToolTipForTrimmedText { get; set; }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>Read when the template is applied: the text box is made read-only and the drop-down button disabled.</summary>
        public bool IsReadOnly { get; set; }

        public Collection<SpinButtonInfo> Buttons { get; } = new Collection<SpinButtonInfo>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (IsReadOnly && GetTemplateChild("PART_TextBox") is TextBox text && GetTemplateChild("PART_Button") is Button button)
            {
                text.IsReadOnly = true;
                button.IsEnabled = false;
            }
        }

        private void OnEditValueChanged(object oldValue, object newValue)
        {
            sync.Run(() =>
            {
                DateTime? date = newValue as DateTime?;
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
            sync.Run(() =>
            {
                SetCurrentValue(EditValueProperty, DateTime);
                SetCurrentValue(SelectedDateProperty, DateTime);
            });
        }

        private void OnPickerSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            sync.Run(() =>
            {
                DateTime? picked = SelectedDate;
                DateTime? current = EditValue as DateTime?;
                if (picked?.Date == current?.Date)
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
