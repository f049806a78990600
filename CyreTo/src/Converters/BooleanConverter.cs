using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyreTo.Converters
{
    /// <summary>
    /// Maps a bool to TrueValue or FalseValue (a colour, an image name, or the inverse bool).
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
