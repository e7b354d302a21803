/*
 * Binding converter that passes values to the view unchanged and, on the way back, parses the text
 * with Double.TryParse in the current culture, giving 0 for text that is not a number, so "abc"
 * becomes 0.
 */
namespace CarTracking.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class StringToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            Double.TryParse(value.ToString(), out result);
            return result;
        }
    }
}
