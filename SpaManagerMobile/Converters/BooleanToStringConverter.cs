/*
 * Text for a bound boolean is chosen from two texts that are set as properties, for example in
 * resources.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// Shows one of two texts depending on a boolean value
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        public string TrueString { get; set; }

        public string FalseString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? TrueString : FalseString;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
