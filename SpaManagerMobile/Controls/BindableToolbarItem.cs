using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.Controls
{
    /// <summary>
    /// A toolbar item that can be hidden: a hidden item leaves its page's ToolbarItems and
    /// rejoins them at its former place when it becomes visible again
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create
        (
            nameof(IsVisible),
            typeof(bool),
            typeof(BindableToolbarItem),
            true,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableToolbarItem)bindable).UpdateToolbar()
        );

        private Page _page;

        // The items that followed this one when it left the toolbar
        private IList<ToolbarItem> _followers = new List<ToolbarItem>();

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (!(Parent is Page page))
                return;

            _page = page;

            // The page is still adding this item to its ToolbarItems
            if (!IsVisible)
                Device.BeginInvokeOnMainThread(UpdateToolbar);
        }

        private void UpdateToolbar()
        {
            if (_page == null)
                return;

            var items = _page.ToolbarItems;
            var index = items.IndexOf(this);

            if (!IsVisible && index >= 0)
            {
                _followers = items.Skip(index + 1).ToList();
                items.RemoveAt(index);
            }
            else if (IsVisible && index < 0)
            {
                var next = items.FirstOrDefault(x => _followers.Contains(x));
                items.Insert(next == null ? items.Count : items.IndexOf(next), this);
            }
        }
    }
}
