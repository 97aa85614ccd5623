using System;
using System.Globalization;
using Xamarin.Forms;

namespace BribeRa.Mobile.Helpers.Converters
{
    /// <summary>
    /// Gives the replacement text when the value is null, empty or white space, else the value.
    /// </summary>
    public class ReplaceEmptyStringValueConverter : IValueConverter
    {
        private readonly string replacement;

        public ReplaceEmptyStringValueConverter(string replacement)
        {
            this.replacement = replacement;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value?.ToString()) ? replacement : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
