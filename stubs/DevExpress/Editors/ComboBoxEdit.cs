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

        private readonly SyncGuard sync = new SyncGuard();
        private bool itemsChanging;

        public ComboBoxEdit()
        {
            IsEditable = true;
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

        /// <summary>The member of the items shown (the DisplayMemberPath).</summary>
        public string DisplayMember
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        /// <summary>The member of the items that is the EditValue (the SelectedValuePath).</summary>
        public string ValueMember
        {
            get { return SelectedValuePath; }
            set
            {
                SelectedValuePath = value;
                if (EditValue != null)
                {
                    sync.Run(SelectFromEditValue);
                }
            }
        }

        /// <summary>Whether text can be typed into the box (the IsEditable).</summary>
        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }

        public bool AutoComplete { get; set; }

        public bool ImmediatePopup { get; set; }

        public bool IncrementalFiltering { get; set; }

        public bool IncrementalSearch { get; set; }

        public bool IsPopupAutoWidth { get; set; }

        public bool ShowSizeGrip { get; set; }

        public bool AllowLiveDataShaping { get; set; }

        public bool AcceptsReturn { get; set; }

        public double PopupMinWidth { get; set; }

        public double PopupMaxWidth { get; set; }

        public double PopupHeight { get; set; }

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

        private void OnEditValueChanged(object oldValue, object newValue)
        {
            sync.Run(SelectFromEditValue);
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
                sync.Run(() =>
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
            WhileItemsChange(() => base.OnItemsChanged(e), false);
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            WhileItemsChange(() => base.OnItemsSourceChanged(oldValue, newValue), true);
        }

        /// <summary>Runs a change of the items, then selects EditValue's item again (when none is selected, or always).</summary>
        private void WhileItemsChange(System.Action change, bool always)
        {
            bool wasChanging = itemsChanging;
            itemsChanging = true;
            try
            {
                change();
            }
            finally
            {
                itemsChanging = wasChanging;
            }
            if (!itemsChanging && EditValue != null && (always || SelectedItem == null))
            {
                sync.Run(SelectFromEditValue);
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
                sync.Run(() => SetCurrentValue(EditValueProperty, value));
            }
        }
    }

    /// <summary>An item of a ComboBoxEdit: a WPF ComboBoxItem.</summary>
    public class ComboBoxEditItem : ComboBoxItem
    {
    }
}
