/*
 * Spells a decimal amount in English words by recursion over the Ones, Tens and Scales tables.
 */
using System;

namespace InventoryPlus.Library
{
    /// <summary>
    /// Writes an amount in words for bills and vouchers, e.g. 1250.50 as
    /// "One Thousand Two Hundred Fifty and 50/100 Only".
    /// </summary>
    public static class Number2WordUtility
    {
        private static readonly string[] Ones = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        private static readonly (long Size, string Name)[] Scales = { (1000000000000, "Trillion"), (1000000000, "Billion"), (1000000, "Million"), (1000, "Thousand"), (100, "Hundred") };

        public static string AmountToWords(decimal amount)
        {
            // Math.Round uses banker's rounding here, so 1250.505 becomes 1250.50, and Abs drops
            // any sign.
            amount = Math.Abs(Math.Round(amount, 2));
            // The cast to long throws OverflowException for amounts beyond long's range.
            long whole = (long)Math.Truncate(amount);
            // After rounding, amount - whole has at most two decimals, so fraction is an exact
            // 0-99. For example, 1250.50 gives 50, printed "50/100", and a fraction of 0 adds
            // nothing.
            int fraction = (int)((amount - whole) * 100);
            return Words(whole) + (fraction > 0 ? " and " + fraction.ToString("00") + "/100" : "") + " Only";
        }

        private static string Words(long number)
        {
            if (number < 20) return Ones[number];
            if (number < 100) return Tens[number / 10] + (number % 10 > 0 ? " " + Ones[number % 10] : "");
            // Scales run largest first, so 1250 takes Thousand as Words(1) + " Thousand " +
            // Words(250), and 250 takes Hundred to give "Two Hundred Fifty".
            foreach (var scale in Scales)
            {
                if (number >= scale.Size)
                    return Words(number / scale.Size) + " " + scale.Name + (number % scale.Size > 0 ? " " + Words(number % scale.Size) : "");
            }
            return string.Empty;
        }
    }
}
