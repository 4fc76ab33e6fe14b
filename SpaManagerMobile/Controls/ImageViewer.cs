/*
 * A content view that holds one Image and passes the bindable ImageSource straight on to it.
 */
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// Shows a single image filling the available space
    /// </summary>
    public class ImageViewer : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create
        (
            nameof(ImageSource),
            typeof(ImageSource),
            typeof(ImageViewer),
            null,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageViewer)bindable)._image.Source = (ImageSource)newValue
        );

        private readonly Image _image;

        public ImageViewer()
        {
            // AspectFit scales the image to fit entirely inside its bounds and keeps its aspect
            // ratio, which can leave empty bands.
            _image = new Image { Aspect = Aspect.AspectFit };
            Content = _image;
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
