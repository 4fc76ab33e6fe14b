using System.Collections;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// A stack layout that shows one child per item of ItemsSource, made from ItemTemplate, and
    /// follows the changes of an observable items source (through Xamarin.Forms' BindableLayout)
    /// </summary>
    public class ControlStack : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create
        (
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(Layout<View>),
            null,
            propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue)
        );

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create
        (
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(Layout<View>),
            null,
            propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue)
        );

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
