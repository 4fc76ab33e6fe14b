using System;
using System.Globalization;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// Gives a grid row or column its length while the value is true and collapses it otherwise
    /// </summary>
    public class GridLengthConverter : IValueConverter
    {
        public GridLength TrueLength { get; set; } = GridLength.Star;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? TrueLength : new GridLength(0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
