// Stand-in for the WPF text-box autocomplete library (AutoComplete.core.AutoCompleteManager).
// A plain stand-in written for this project from its callers: while text is typed into the
// TextBox, the DataProvider is asked for suggestions on a worker thread (the program sets
// Asynchronous), which are listed in a popup under the box. A click on one puts it into the
// box; the list closes when the box loses focus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AutoComplete.provider;

namespace AutoComplete.core
{
    public class AutoCompleteManager
    {
        private readonly TextBox _textBox;
        private readonly Popup _popup;
        private readonly ListBox _list;
        private bool _settingText;
        private int _queryNumber;

        public AutoCompleteManager(TextBox textBox)
        {
            _textBox = textBox;

            // Items that take no focus, so a click does not take it from the box (and close the list).
            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(UIElement.FocusableProperty, false));
            _list = new ListBox { Focusable = false, MaxHeight = 240, ItemContainerStyle = itemStyle };
            _list.PreviewMouseLeftButtonUp += List_PreviewMouseLeftButtonUp;
            _popup = new Popup { Child = _list, PlacementTarget = _textBox, Placement = PlacementMode.Bottom, Focusable = false };

            _textBox.TextChanged += TextBox_TextChanged;
            _textBox.LostKeyboardFocus += (s, e) => Show(null);
        }

        /// <summary>Where the suggestions come from.</summary>
        public IAutoCompleteDataProvider DataProvider { get; set; }

        /// <summary>Set by the program: the DataProvider is asked on a worker thread.</summary>
        public bool Asynchronous { get; set; }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_settingText)
                return;
            string text = _textBox.Text;
            IAutoCompleteDataProvider provider = DataProvider;
            int queryNumber = ++_queryNumber;
            if (string.IsNullOrEmpty(text) || !_textBox.IsKeyboardFocusWithin)
                Show(null);
            else
                Task.Run(() => provider.GetItems(text).ToList()).ContinueWith(task => _textBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only the answer to the latest text counts.
                    if (queryNumber == _queryNumber)
                        Show(task.Result);
                })));
        }

        /// <summary>Lists the suggestions under the box; none (or null) closes the list.</summary>
        private void Show(List<string> items)
        {
            bool open = items != null && items.Count > 0 && _textBox.IsKeyboardFocusWithin;
            _list.ItemsSource = open ? items : null;
            _list.MinWidth = _textBox.ActualWidth;
            _popup.IsOpen = open;
        }

        private void List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            var container = ItemsControl.ContainerFromElement(_list, element) as ListBoxItem;
            if (container == null)
                return;
            string suggestion = (string)container.Content;
            Show(null);
            _settingText = true;
            _textBox.Text = suggestion;
            _textBox.CaretIndex = suggestion.Length;
            _settingText = false;
            e.Handled = true;
        }
    }
}
