using System.Collections;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// A flex layout (e.g. a wrapping gallery) that shows one child per item of ItemsSource, made from ItemTemplate
    /// </summary>
    public class ItemGallery : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create
        (
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(ItemGallery),
            null,
            propertyChanged: (bindable, oldValue, newValue) => ((ItemGallery)bindable)._builder.SetItems((IEnumerable)newValue)
        );

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create
        (
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(ItemGallery),
            null,
            propertyChanged: (bindable, oldValue, newValue) => ((ItemGallery)bindable)._builder.SetTemplate((DataTemplate)newValue)
        );

        private readonly ItemsBuilder _builder;

        public ItemGallery()
        {
            _builder = new ItemsBuilder(this);
        }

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
