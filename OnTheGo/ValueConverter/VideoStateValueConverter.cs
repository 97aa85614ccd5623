/*
 * Turns a bound VideoState into a bool for one-way Xamarin.Forms bindings: the result is true when
 * the value is one of the states given to the constructor.
 */
using System;
using System.Globalization;
using OnTheGo.Models;
using Xamarin.Forms;

namespace OnTheGo.ValueConverter
{
    public class VideoStateValueConverter : IValueConverter
    {
        private VideoState[] States;

        public VideoStateValueConverter(params VideoState[] states)
        {
            States = states;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no states configured, every value converts to false.
            if (States == null || States.Length == 0)
            {
                return false;
            }
            else
            {
                return Array.Exists(States, element => element == (VideoState)value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is provided.
            throw new NotSupportedException();
        }
    }
}
