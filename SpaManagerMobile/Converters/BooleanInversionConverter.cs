using System;
using System.Globalization;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// Turns true into false and anything else into true
    /// </summary>
    public class BooleanInversionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
