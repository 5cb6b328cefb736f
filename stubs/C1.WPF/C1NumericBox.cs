// Stand-in for ComponentOne WPF (C1.WPF.C1NumericBox), a box for a number. A plain stand-in
// written for this project from its callers: a Control whose template (Themes/Generic.xaml) holds
// one C1TextBoxBase; the text is parsed in the current culture into Value as it is typed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    [TemplatePart(Name = TextBoxPartName, Type = typeof(C1TextBoxBase))]
    public class C1NumericBox : Control
    {
        private const string TextBoxPartName = "PART_TextBox";

        private C1TextBoxBase _textBox;
        private bool _updatingFromText;

        static C1NumericBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1NumericBox), new FrameworkPropertyMetadata(typeof(C1NumericBox)));
            // Keyboard focus goes to the text box inside; IsTabStop is passed on to it.
            FocusableProperty.OverrideMetadata(typeof(C1NumericBox), new FrameworkPropertyMetadata(false));
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(C1NumericBox),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, CoerceValue));

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register(nameof(Increment), typeof(double), typeof(C1NumericBox),
                new FrameworkPropertyMetadata(1d));

        /// <summary>
        /// Upper bound of Value. The program sets it through DataGridNumericColumn.Maximum, which
        /// the grid passes on to the box it edits with.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(C1NumericBox),
                new FrameworkPropertyMetadata(double.MaxValue, OnMaximumChanged));

        public static readonly DependencyProperty SelectOnFocusProperty =
            DependencyProperty.Register(nameof(SelectOnFocus), typeof(SelectOnFocusCondition), typeof(C1NumericBox),
                new FrameworkPropertyMetadata(SelectOnFocusCondition.Default));

        /// <summary>Raised when Value changes.</summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Step of the Up and Down keys; 0 turns them off.</summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public SelectOnFocusCondition SelectOnFocus
        {
            get { return (SelectOnFocusCondition)GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
        }

        /// <summary>Moves keyboard focus to the text box inside.</summary>
        public new bool Focus()
        {
            ApplyTemplate();
            return _textBox != null ? _textBox.Focus() : base.Focus();
        }

        /// <summary>The text box of the template (after ApplyTemplate), for the grid's editing.</summary>
        internal C1TextBoxBase TextBoxPart
        {
            get
            {
                ApplyTemplate();
                return _textBox;
            }
        }

        public override void OnApplyTemplate()
        {
            if (_textBox != null)
            {
                _textBox.TextChanged -= TextBox_TextChanged;
                _textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
                _textBox.GotKeyboardFocus -= TextBox_GotKeyboardFocus;
                _textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
            }
            base.OnApplyTemplate();
            _textBox = GetTemplateChild(TextBoxPartName) as C1TextBoxBase;
            if (_textBox != null)
            {
                _textBox.Text = FormatValue(Value);
                _textBox.TextChanged += TextBox_TextChanged;
                _textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
                _textBox.GotKeyboardFocus += TextBox_GotKeyboardFocus;
                _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (C1NumericBox)d;
            var value = (double)baseValue;
            if (double.IsNaN(value))
                return 0d;
            return value > box.Maximum ? box.Maximum : value;
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            if (box._textBox != null && !box._updatingFromText)
                box._textBox.Text = box.FormatValue((double)e.NewValue);
            box.OnValueChanged(new PropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue));
        }

        protected virtual void OnValueChanged(PropertyChangedEventArgs<double> e)
        {
            ValueChanged?.Invoke(this, e);
        }

        private string FormatValue(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_updatingFromText)
                return;
            string text = _textBox.Text;
            double parsed;
            if (string.IsNullOrWhiteSpace(text))
                parsed = 0d;
            else if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
                return; // not a number (yet): Value stays, the text is put right when focus leaves
            _updatingFromText = true;
            try
            {
                Value = parsed;
            }
            finally
            {
                _updatingFromText = false;
            }
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _textBox.Text = FormatValue(Value);
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (SelectOnFocus == SelectOnFocusCondition.Always)
                _textBox.SelectAll();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Increment == 0d || IsReadOnlyText())
                return;
            if (e.Key == Key.Up)
            {
                Value += Increment;
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Value -= Increment;
                e.Handled = true;
            }
        }

        private bool IsReadOnlyText()
        {
            return _textBox == null || _textBox.IsReadOnly || !IsEnabled;
        }
    }
}
