using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Common.Utilities
{
    /// <summary>
    /// Conversions the program uses to put values into SQL text and lists into bindings.
    /// </summary>
    public static class Extensions
    {
        /// <summary>Date and time as SQLite's date()/datetime() read them.</summary>
        public static string ConvertToDbString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Empty for null, which date()/datetime() turn into NULL.</summary>
        public static string ConvertToDbString(this DateTime? value)
        {
            return value.HasValue ? value.Value.ConvertToDbString() : string.Empty;
        }

        public static string ConvertToDbStringDateOnly(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string ConvertToDbStringDateOnly(this DateTime? value)
        {
            return value.HasValue ? value.Value.ConvertToDbStringDateOnly() : string.Empty;
        }

        /// <summary>Text made safe inside a quoted SQL literal; null gives an empty string.</summary>
        public static string ToSqlString(this string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>A number with a dot for decimals, as SQL reads it; null gives "null".</summary>
        public static string ToStringUSCulture(this decimal value)
        {
            return value.ToString(CultureInfo.GetCultureInfo("en-US"));
        }

        public static string ToStringUSCulture(this decimal? value)
        {
            return value.HasValue ? value.Value.ToStringUSCulture() : "null";
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source.ToList())
                action(item);
        }

        /// <summary>The text of the value's DescriptionAttribute (LocalizedDescription), else its name.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
