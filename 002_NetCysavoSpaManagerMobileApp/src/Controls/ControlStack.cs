using System.Collections;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// A stack layout that shows one child per item of ItemsSource, made from ItemTemplate
    /// </summary>
    public class ControlStack : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create
        (
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(ControlStack),
            null,
            propertyChanged: (bindable, oldValue, newValue) => ((ControlStack)bindable)._builder.SetItems((IEnumerable)newValue)
        );

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create
        (
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(ControlStack),
            null,
            propertyChanged: (bindable, oldValue, newValue) => ((ControlStack)bindable)._builder.SetTemplate((DataTemplate)newValue)
        );

        private readonly ItemsBuilder _builder;

        public ControlStack()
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
