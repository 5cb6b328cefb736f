// Plain stand-in for the DevExpress WPF editors library (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use it. It holds data and raises
// events; it draws nothing new.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    /// <summary>Data of the editors' EditValueChanged event.</summary>
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    /// <summary>How an editor's Mask is read. The stand-in keeps it and does not mask input.</summary>
    public enum MaskType
    {
        Regular,
        Numeric
    }

    /// <summary>Runs an editor's update of its own values without the update echoing back.</summary>
    internal sealed class SyncGuard
    {
        private bool running;

        public void Run(Action update)
        {
            if (running)
            {
                return;
            }
            running = true;
            try
            {
                update();
            }
            finally
            {
                running = false;
            }
        }
    }

    /// <summary>Helpers shared by the editors.</summary>
    internal static class EditorHelper
    {
        /// <summary>
        /// The culture an element formats and parses with: its Language, as WPF bindings use it
        /// (the program sets Language from the Windows culture on some windows).
        /// </summary>
        public static CultureInfo CultureOf(FrameworkElement element)
        {
            try
            {
                return element.Language.GetSpecificCulture();
            }
            catch (InvalidOperationException)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>Reads a number typed by a user ("1,234.50", "12 %", "$ 3").</summary>
        public static bool TryParseDecimal(string text, CultureInfo culture, out decimal value)
        {
            string trimmed = (text ?? string.Empty).Replace("%", string.Empty).Trim();
            return decimal.TryParse(trimmed, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, culture, out value)
                || decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Turns an edit value (a number, or a number as text) into a decimal, or null when it holds no number.</summary>
        public static decimal? ToDecimal(object value, CultureInfo culture)
        {
            decimal parsed;
            if (value is string text)
            {
                return TryParseDecimal(text, culture, out parsed) ? parsed : (decimal?)null;
            }
            try
            {
                return IsNumber(value) ? Convert.ToDecimal(value, CultureInfo.InvariantCulture) : (decimal?)null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        /// <summary>Reads a property (or a dotted path of properties) of an item.</summary>
        public static object GetMemberValue(object item, string member)
        {
            object current = item;
            foreach (string part in member.Split('.'))
            {
                PropertyDescriptor property = current == null ? null : TypeDescriptor.GetProperties(current).Find(part, false);
                current = property?.GetValue(current);
            }
            return current;
        }

        /// <summary>
        /// Equality of two values, where numbers of different types (an int id against a long
        /// one) are equal when they hold the same number.
        /// </summary>
        public static bool ValuesEqual(object a, object b)
        {
            return Equals(a, b) || IsNumber(a) && IsNumber(b) && ToDecimal(a, null) == ToDecimal(b, null);
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
