using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyreTo.Converters
{
    /// <summary>
    /// True for a non-empty string; Reverse gives true for a null or empty one.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public bool Reverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) == Reverse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
