using System;
using System.Globalization;

namespace Com.BribeRa.Mobile.Core.Date
{
    public static class DateUtil
    {
        /// <summary>
        /// The date and short time in the given culture (the current culture when null), e.g.
        /// "3/5/2024 2:30 PM" in en-US or "05.03.2024 14:30" in de-DE.
        /// </summary>
        public static string FormatDateTime(DateTime date, CultureInfo culture)
        {
            return date.ToString("g", culture ?? CultureInfo.CurrentCulture);
        }
    }
}
