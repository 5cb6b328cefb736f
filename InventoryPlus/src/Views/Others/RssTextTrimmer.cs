/*
 * A binding converter that turns feed text into a short plain summary. It strips markup tags and
 * line breaks, cuts text of 200 characters or more back to a word boundary, and appends an
 * ellipsis. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace InventoryPlus.Views.Others
{
    public class RssTextTrimmer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            int TrimmedLengh = 200;
            int OriginalLength = 0;
            string TrimmedText = "";
            TrimmedText = Regex.Replace(value.ToString(), "<[^>]+>", string.Empty);
            TrimmedText = TrimmedText.Replace("\r", "").Replace("\n", "");
            OriginalLength = TrimmedText.ToString().Length;

            // Text that is empty after stripping yields null, so no lone ellipsis is shown.
            if (OriginalLength == 0)
            {
                return null;
            }
            // Example: 250 characters are cut to the first 200 and then back to the last space
            // within them, so no word is split. If that space is at index 0 or there is none, the
            // 200-character cut stands.
            if (OriginalLength >= TrimmedLengh)
            {
                TrimmedText = TrimmedText.Substring(0, TrimmedLengh);
                int LastSpace = TrimmedText.LastIndexOf(" ");
                if (LastSpace > 0)
                {
                    TrimmedText = TrimmedText.Substring(0, LastSpace);
                }
            }
            TrimmedText += "...";

            return TrimmedText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
