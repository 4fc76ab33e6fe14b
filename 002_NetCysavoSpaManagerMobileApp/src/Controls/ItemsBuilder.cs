using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// Fills a layout with one child per item of an items source, made from an item template,
    /// and keeps the children in step with an observable items source.
    /// Shared by ControlStack and ItemGallery.
    /// </summary>
    internal sealed class ItemsBuilder
    {
        private readonly Layout<View> _layout;
        private IEnumerable _items;
        private DataTemplate _template;

        public ItemsBuilder(Layout<View> layout)
        {
            _layout = layout;
        }

        public void SetItems(IEnumerable items)
        {
            if (_items is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= ItemsChanged;

            _items = items;

            if (_items is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += ItemsChanged;

            Rebuild();
        }

        public void SetTemplate(DataTemplate template)
        {
            _template = template;
            Rebuild();
        }

        private void Rebuild()
        {
            _layout.Children.Clear();
            if (_items == null)
                return;

            foreach (var item in _items)
            {
                _layout.Children.Add(CreateView(item));
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    _layout.Children.Insert(e.NewStartingIndex + i, CreateView(e.NewItems[i]));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    _layout.Children.RemoveAt(e.OldStartingIndex);
                }
            }
            else
            {
                Rebuild();
            }
        }

        private View CreateView(object item)
        {
            var content = _template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }
    }
}
