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
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public EditValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    /// <summary>How an editor's Mask is read. The stand-in keeps it and does not mask input.</summary>
    public enum MaskType
    {
        None,
        Simple,
        Regular,
        RegEx,
        Numeric,
        DateTime,
        DateTimeAdvancingCaret,
        TimeSpan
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
                if (element != null && element.Language != null)
                {
                    return element.Language.GetSpecificCulture();
                }
            }
            catch (InvalidOperationException)
            {
            }
            return CultureInfo.CurrentCulture;
        }

        /// <summary>Formats a value with a DevExpress display format ("n2" or "{0:n2}").</summary>
        public static string Format(object value, string format, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(format))
            {
                try
                {
                    if (format.IndexOf('{') >= 0)
                    {
                        return string.Format(culture, format, value);
                    }
                    IFormattable formattable = value as IFormattable;
                    if (formattable != null)
                    {
                        return formattable.ToString(format, culture);
                    }
                }
                catch (FormatException)
                {
                }
            }
            return Convert.ToString(value, culture);
        }

        /// <summary>Reads a number typed by a user ("1,234.50", "12 %", "$ 3").</summary>
        public static bool TryParseDecimal(string text, CultureInfo culture, out decimal value)
        {
            value = 0m;
            if (text == null)
            {
                return false;
            }
            string trimmed = text.Replace("%", string.Empty).Trim();
            if (trimmed.Length == 0)
            {
                return false;
            }
            return decimal.TryParse(trimmed, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, culture, out value)
                || decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Turns an edit value into a decimal, or null when it holds no number.</summary>
        public static decimal? ToDecimal(object value, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value is decimal)
            {
                return (decimal)value;
            }
            string text = value as string;
            if (text != null)
            {
                decimal parsed;
                return TryParseDecimal(text, culture, out parsed) ? parsed : (decimal?)null;
            }
            if (value is IConvertible)
            {
                try
                {
                    return Convert.ToDecimal(value, culture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }
            }
            return null;
        }

        /// <summary>Turns an edit value into a date, or null when it holds none.</summary>
        public static DateTime? ToDateTime(object value, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).DateTime;
            }
            string text = value as string;
            if (text != null)
            {
                DateTime parsed;
                return DateTime.TryParse(text, culture, DateTimeStyles.None, out parsed) ? parsed : (DateTime?)null;
            }
            if (value is IConvertible)
            {
                try
                {
                    return Convert.ToDateTime(value, culture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            return null;
        }

        /// <summary>Reads a property (or a dotted path of properties) of an item.</summary>
        public static object GetMemberValue(object item, string member)
        {
            if (item == null || string.IsNullOrEmpty(member))
            {
                return item;
            }
            object current = item;
            foreach (string part in member.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                {
                    return null;
                }
                current = property.GetValue(current);
            }
            return current;
        }

        /// <summary>
        /// Equality of two values, where numbers of different types (an int id against a long
        /// one) are equal when they hold the same number.
        /// </summary>
        public static bool ValuesEqual(object a, object b)
        {
            if (Equals(a, b))
            {
                return true;
            }
            if (a == null || b == null || a is string || b is string || !(a is IConvertible) || !(b is IConvertible))
            {
                return false;
            }
            if (!IsNumber(a) || !IsNumber(b))
            {
                return false;
            }
            try
            {
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture) == Convert.ToDecimal(b, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
