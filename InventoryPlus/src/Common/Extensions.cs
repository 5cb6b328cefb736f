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

        public static string ConvertToDbStringDateOnly(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>Empty for null, which date() turns into NULL.</summary>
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

        /// <summary>The items in groups of at most size, in order: 250 items by 100 give 100, 100 and 50.</summary>
        public static IEnumerable<T[]> Batch<T>(this IEnumerable<T> source, int size)
        {
            return source.Chunk(size);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source.ToList())
                action(item);
        }

        /// <summary>
        /// A new object of the same type with the same public property values, so that editing
        /// the copy leaves the original as it was.
        /// </summary>
        public static T DeepClone<T>(this T source) where T : new()
        {
            var copy = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                property.SetValue(copy, property.GetValue(source));
            return copy;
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
