using System;
using System.Globalization;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// Dims an element to OpacityValue while the value is true, e.g. while data is loading
    /// </summary>
    public class OpacityConverter : IValueConverter
    {
        public decimal OpacityValue { get; set; } = 1m;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? (double)OpacityValue : 1d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
