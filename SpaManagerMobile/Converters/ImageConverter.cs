/*
 * Converts stored image bytes into an image source for binding.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Converters
{
    /// <summary>
    /// Makes an image source of stored image data (byte[])
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any value that is not a byte array give no image source.
            if (!(value is byte[] data))
                return null;

            // The factory creates a new MemoryStream over the same array each time the source is
            // opened.
            return ImageSource.FromStream(() => new MemoryStream(data));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
