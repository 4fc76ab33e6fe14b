using System.Collections;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// A flex layout (e.g. a wrapping gallery) that shows one child per item of ItemsSource, made from ItemTemplate
    /// </summary>
    public class ItemGallery : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = ControlStack.ItemsSourceProperty;

        public static readonly BindableProperty ItemTemplateProperty = ControlStack.ItemTemplateProperty;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
