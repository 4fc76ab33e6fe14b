/*
 * Multi-binding converter that combines several bound flags with a logical AND.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// True only while every bound value is true
    /// </summary>
    public class MultipleAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.All(x => x is bool flag && flag);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
