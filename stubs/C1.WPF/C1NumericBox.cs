// Stand-in for ComponentOne WPF (C1.WPF.C1NumericBox), a box for a number. A plain stand-in
// written for this project from its callers: a Control whose template (Themes/Generic.xaml) holds
// one C1TextBoxBase; the text is parsed in the current culture into Value as it is typed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    [TemplatePart(Name = TextBoxPartName, Type = typeof(C1TextBoxBase))]
    public class C1NumericBox : Control
    {
        private const string TextBoxPartName = "PART_TextBox";

        private C1TextBoxBase _textBox;
        private bool _updatingFromText;
        private double _maximum = double.MaxValue;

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

        /// <summary>Raised when Value changes.</summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Step of the Up and Down keys; kept (the stand-in does not step).</summary>
        public double Increment { get; set; } = 1d;

        /// <summary>Upper bound of Value, given by the grid's DataGridNumericColumn to the box it edits with.</summary>
        internal double Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                CoerceValue(ValueProperty);
            }
        }

        public SelectOnFocusCondition SelectOnFocus { get; set; }

        /// <summary>Moves keyboard focus to the text box inside.</summary>
        public new bool Focus()
        {
            return TextBoxPart != null ? TextBoxPart.Focus() : base.Focus();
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
            base.OnApplyTemplate();
            _textBox = GetTemplateChild(TextBoxPartName) as C1TextBoxBase;
            if (_textBox != null)
            {
                _textBox.Text = FormatValue(Value);
                _textBox.TextChanged += TextBox_TextChanged;
                _textBox.LostKeyboardFocus += (s, e) => _textBox.Text = FormatValue(Value);
                _textBox.GotKeyboardFocus += (s, e) =>
                {
                    if (SelectOnFocus == SelectOnFocusCondition.Always)
                        _textBox.SelectAll();
                };
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var value = (double)baseValue;
            return double.IsNaN(value) ? 0d : Math.Min(value, ((C1NumericBox)d)._maximum);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            if (box._textBox != null && !box._updatingFromText)
                box._textBox.Text = FormatValue((double)e.NewValue);
            box.ValueChanged?.Invoke(box, new PropertyChangedEventArgs<double>());
        }

        private static string FormatValue(double value)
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
            Value = parsed;
            _updatingFromText = false;
        }
    }
}
