// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the combo box is WPF's own ComboBox.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF ComboBox with the DevExpress lookup properties: DisplayMember is the
    /// DisplayMemberPath, ValueMember the SelectedValuePath, IsTextEditable the IsEditable.
    /// EditValue is the ValueMember of the selected item (the item itself when ValueMember is
    /// empty); setting it selects the matching item. Text typed into an editable box that
    /// matches no item becomes the EditValue when the box loses focus, if ValueMember is empty.
    /// Changing ItemsSource keeps EditValue and selects its item again. The popup and
    /// auto-complete settings are kept, not used.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        public static readonly RoutedEvent EditValueChangedEvent = TextEdit.EditValueChangedEvent.AddOwner(typeof(ComboBoxEdit));

        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedIndexChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ComboBoxEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ComboBoxEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(ComboBoxEdit),
            new PropertyMetadata(null, (d, e) => ((ComboBoxEdit)d).DisplayMemberPath = (string)e.NewValue));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(ComboBoxEdit),
            new PropertyMetadata(null, (d, e) => ((ComboBoxEdit)d).OnValueMemberChanged()));

        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            "IsTextEditable", typeof(bool), typeof(ComboBoxEdit),
            new PropertyMetadata(true, (d, e) => ((ComboBoxEdit)d).IsEditable = (bool)e.NewValue));

        public static readonly DependencyProperty AutoCompleteProperty = Hold("AutoComplete", typeof(bool), false);
        public static readonly DependencyProperty ImmediatePopupProperty = Hold("ImmediatePopup", typeof(bool), false);
        public static readonly DependencyProperty IncrementalFilteringProperty = Hold("IncrementalFiltering", typeof(bool?), null);
        public static readonly DependencyProperty IncrementalSearchProperty = Hold("IncrementalSearch", typeof(bool), false);
        public static readonly DependencyProperty IsPopupAutoWidthProperty = Hold("IsPopupAutoWidth", typeof(bool), true);
        public static readonly DependencyProperty ShowSizeGripProperty = Hold("ShowSizeGrip", typeof(bool), false);
        public static readonly DependencyProperty AllowLiveDataShapingProperty = Hold("AllowLiveDataShaping", typeof(bool), false);
        public static readonly DependencyProperty AcceptsReturnProperty = Hold("AcceptsReturn", typeof(bool), false);
        public static readonly DependencyProperty PopupMinWidthProperty = Hold("PopupMinWidth", typeof(double), 0d);
        public static readonly DependencyProperty PopupMaxWidthProperty = Hold("PopupMaxWidth", typeof(double), double.PositiveInfinity);

        public static readonly DependencyProperty PopupHeightProperty = DependencyProperty.Register(
            "PopupHeight", typeof(double), typeof(ComboBoxEdit),
            new PropertyMetadata(double.NaN, (d, e) =>
            {
                double height = (double)e.NewValue;
                if (!double.IsNaN(height) && height > 0)
                {
                    ((ComboBoxEdit)d).MaxDropDownHeight = height;
                }
            }));

        private bool syncing;
        private bool itemsChanging;

        public ComboBoxEdit()
        {
            IsEditable = true;
        }

        private static DependencyProperty Hold(string name, System.Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(ComboBoxEdit), new PropertyMetadata(defaultValue));
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public event RoutedEventHandler SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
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

        public bool IsTextEditable
        {
            get { return (bool)GetValue(IsTextEditableProperty); }
            set { SetValue(IsTextEditableProperty, value); }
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

        public bool IncrementalSearch
        {
            get { return (bool)GetValue(IncrementalSearchProperty); }
            set { SetValue(IncrementalSearchProperty, value); }
        }

        public bool IsPopupAutoWidth
        {
            get { return (bool)GetValue(IsPopupAutoWidthProperty); }
            set { SetValue(IsPopupAutoWidthProperty, value); }
        }

        public bool ShowSizeGrip
        {
            get { return (bool)GetValue(ShowSizeGripProperty); }
            set { SetValue(ShowSizeGripProperty, value); }
        }

        public bool AllowLiveDataShaping
        {
            get { return (bool)GetValue(AllowLiveDataShapingProperty); }
            set { SetValue(AllowLiveDataShapingProperty, value); }
        }

        public bool AcceptsReturn
        {
            get { return (bool)GetValue(AcceptsReturnProperty); }
            set { SetValue(AcceptsReturnProperty, value); }
        }

        public double PopupMinWidth
        {
            get { return (double)GetValue(PopupMinWidthProperty); }
            set { SetValue(PopupMinWidthProperty, value); }
        }

        public double PopupMaxWidth
        {
            get { return (double)GetValue(PopupMaxWidthProperty); }
            set { SetValue(PopupMaxWidthProperty, value); }
        }

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        /// <summary>The ValueMember of the selected item, or the item itself when ValueMember is empty.</summary>
        public object SelectedItemValue
        {
            get { return ValueOf(SelectedItem); }
        }

        private object ValueOf(object item)
        {
            if (item == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(ValueMember))
            {
                ComboBoxItem container = item as ComboBoxItem;
                return container != null ? container.Content : item;
            }
            return EditorHelper.GetMemberValue(item, ValueMember);
        }

        private void Sync(System.Action update)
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

        private void OnValueMemberChanged()
        {
            SelectedValuePath = ValueMember ?? string.Empty;
            if (EditValue != null)
            {
                Sync(SelectFromEditValue);
            }
        }

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            Sync(SelectFromEditValue);
            RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, oldValue, newValue));
        }

        /// <summary>Selects the item EditValue names (or shows it as text when no item matches).</summary>
        private void SelectFromEditValue()
        {
            object value = EditValue;
            object match = null;
            if (value != null)
            {
                foreach (object item in Items)
                {
                    if (EditorHelper.ValuesEqual(ValueOf(item), value) || ReferenceEquals(item, value))
                    {
                        match = item;
                        break;
                    }
                }
            }
            if (!ReferenceEquals(SelectedItem, match))
            {
                SetCurrentValue(SelectedItemProperty, match);
            }
            if (match == null && IsEditable)
            {
                string text = value == null || !string.IsNullOrEmpty(ValueMember)
                    ? string.Empty
                    : System.Convert.ToString(value, EditorHelper.CultureOf(this));
                if (Text != text)
                {
                    SetCurrentValue(TextProperty, text);
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // EditValue first, so SelectedIndexChanged handlers read the new one. While the
            // items are replaced, EditValue stays and picks its item again afterwards; typing
            // that matches no item is settled when the box loses focus.
            bool typing = SelectedItem == null && IsEditable && IsKeyboardFocusWithin;
            if (!itemsChanging && !typing)
            {
                Sync(() =>
                {
                    object value = ValueOf(SelectedItem);
                    if (!EditorHelper.ValuesEqual(EditValue, value))
                    {
                        SetCurrentValue(EditValueProperty, value);
                    }
                });
            }
            RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, this));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            bool wasChanging = itemsChanging;
            itemsChanging = true;
            try
            {
                base.OnItemsChanged(e);
            }
            finally
            {
                itemsChanging = wasChanging;
            }
            if (!itemsChanging && EditValue != null && SelectedItem == null)
            {
                Sync(SelectFromEditValue);
            }
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            bool wasChanging = itemsChanging;
            itemsChanging = true;
            try
            {
                base.OnItemsSourceChanged(oldValue, newValue);
            }
            finally
            {
                itemsChanging = wasChanging;
            }
            if (!itemsChanging && EditValue != null)
            {
                Sync(SelectFromEditValue);
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue || !IsEditable || SelectedItem != null)
            {
                return;
            }
            // A cleared box has no value; free text is the value of a box without ValueMember.
            string text = Text;
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(ValueMember))
            {
                return;
            }
            object value = string.IsNullOrEmpty(text) ? null : text;
            if (!Equals(EditValue, value))
            {
                Sync(() => SetCurrentValue(EditValueProperty, value));
            }
        }
    }

    /// <summary>An item of a ComboBoxEdit: a WPF ComboBoxItem.</summary>
    public class ComboBoxEditItem : ComboBoxItem
    {
    }
}
