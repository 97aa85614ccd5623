using System;
using System.Globalization;
using Xamarin.Forms;

namespace BribeRa.Mobile.Helpers.Converters
{
    /// <summary>
    /// true when the value is not null, e.g. to show a view only while something is selected.
    /// </summary>
    public class NonNullValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
