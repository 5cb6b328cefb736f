// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new: the search box is WPF's own TextBox.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// The search box a grid view shows above its rows (DataViewBase.ShowSearchPanel). Its
    /// SearchText is the text typed; Escape clears it.
    /// </summary>
    public class SearchControl : TextBox
    {
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText", typeof(string), typeof(SearchControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSearchTextChanged));

        /// <summary>Raised after SearchText changed.</summary>
        public event RoutedEventHandler SearchTextChanged;

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchControl control = (SearchControl)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (control.Text != text)
            {
                control.Text = text;
            }
            RoutedEventHandler handler = control.SearchTextChanged;
            if (handler != null)
            {
                handler(control, new RoutedEventArgs());
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (SearchText != Text)
            {
                SetCurrentValue(SearchTextProperty, Text);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!e.Handled && e.Key == Key.Escape && !string.IsNullOrEmpty(Text))
            {
                Clear();
                e.Handled = true;
            }
        }
    }
}
