// Stand-in for the WPF text-box autocomplete library (AutoComplete.core.AutoCompleteManager).
// A plain stand-in written for this project from its callers: while text is typed into the
// TextBox, the DataProvider is asked for suggestions (on a worker thread when Asynchronous),
// which are listed in a popup under the box. Up and Down pick one, Enter or Tab puts the picked
// one into the box (the key still reaches the box's own handlers), a click does the same,
// Escape closes the list.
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
            _textBox = textBox ?? throw new ArgumentNullException(nameof(textBox));

            var itemStyle = new Style(typeof(ListBoxItem));
            itemStyle.Setters.Add(new Setter(UIElement.FocusableProperty, false));
            _list = new ListBox
            {
                Focusable = false,
                MaxHeight = 240,
                ItemContainerStyle = itemStyle,
            };
            _list.PreviewMouseLeftButtonUp += List_PreviewMouseLeftButtonUp;

            _popup = new Popup
            {
                Child = _list,
                PlacementTarget = _textBox,
                Placement = PlacementMode.Bottom,
                StaysOpen = true,
                Focusable = false,
            };

            _textBox.TextChanged += TextBox_TextChanged;
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            _textBox.LostKeyboardFocus += (s, e) => Close();
            _textBox.Unloaded += (s, e) => Close();
        }

        /// <summary>Where the suggestions come from; without one nothing is suggested.</summary>
        public IAutoCompleteDataProvider DataProvider { get; set; }

        /// <summary>Whether the DataProvider is asked on a worker thread.</summary>
        public bool Asynchronous { get; set; }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_settingText)
                return;
            string text = _textBox.Text;
            IAutoCompleteDataProvider provider = DataProvider;
            int queryNumber = ++_queryNumber;
            if (provider == null || string.IsNullOrEmpty(text) || !_textBox.IsKeyboardFocusWithin)
            {
                Close();
                return;
            }

            if (!Asynchronous)
            {
                Show(GetItems(provider, text));
                return;
            }

            Task.Run(() => GetItems(provider, text)).ContinueWith(task =>
            {
                List<string> items = task.Result;
                _textBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only the answer to the latest text counts.
                    if (queryNumber == _queryNumber)
                        Show(items);
                }));
            }, TaskScheduler.Default);
        }

        private static List<string> GetItems(IAutoCompleteDataProvider provider, string text)
        {
            try
            {
                IEnumerable<string> items = provider.GetItems(text);
                return items == null ? new List<string>() : items.ToList();
            }
            catch (Exception)
            {
                // A provider that fails offers nothing; typing goes on.
                return new List<string>();
            }
        }

        private void Show(List<string> items)
        {
            if (items.Count == 0 || !_textBox.IsKeyboardFocusWithin)
            {
                Close();
                return;
            }
            _list.ItemsSource = items;
            _list.SelectedIndex = -1;
            _list.MinWidth = _textBox.ActualWidth;
            _popup.IsOpen = true;
        }

        private void Close()
        {
            _popup.IsOpen = false;
            _list.ItemsSource = null;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!_popup.IsOpen)
                return;
            switch (e.Key)
            {
                case Key.Down:
                    Move(1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    Move(-1);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Tab:
                    if (_list.SelectedItem != null)
                        Accept((string)_list.SelectedItem);
                    else
                        Close();
                    break;
            }
        }

        private void Move(int step)
        {
            int count = _list.Items.Count;
            if (count == 0)
                return;
            int index = _list.SelectedIndex + step;
            if (index < 0)
                index = count - 1;
            else if (index >= count)
                index = 0;
            _list.SelectedIndex = index;
            _list.ScrollIntoView(_list.SelectedItem);
        }

        private void List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            var container = element == null ? null : ItemsControl.ContainerFromElement(_list, element) as ListBoxItem;
            if (container == null)
                return;
            Accept((string)container.Content);
            _textBox.Focus();
            e.Handled = true;
        }

        private void Accept(string suggestion)
        {
            Close();
            _settingText = true;
            try
            {
                _textBox.Text = suggestion;
                _textBox.CaretIndex = _textBox.Text.Length;
            }
            finally
            {
                _settingText = false;
            }
        }
    }
}
