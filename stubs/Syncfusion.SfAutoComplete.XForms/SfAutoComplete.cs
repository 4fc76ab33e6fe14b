// Stand-in for Syncfusion's SfAutoComplete (Xamarin.Forms): a type-ahead made of plain Xamarin.Forms views,
// with only the members the app uses.
using System;
using System.Collections;
using System.Linq;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    // Views: ContentView -> StackLayout { Entry, StackLayout of suggestion Labels (each with a TapGestureRecognizer command) }.
    // The suggestions are there only while the user is typing; tapping one selects it.
    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource),
            typeof(IEnumerable), typeof(SfAutoComplete), null,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).OnDataSourceChanged());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
            typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).OnSelectedItemChanged(o, n));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(SfAutoComplete), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).OnTextChanged((string)n));

        private readonly Entry _entry = new Entry();
        /// <summary>
        /// The suggestions sit inline under the entry and push the layout below them down, whereas
        /// Syncfusion's control shows them in a drop-down popup.
        /// </summary>
        private readonly StackLayout _suggestions = new StackLayout { IsVisible = false, Spacing = 0 };
        private bool _busy;

        public SfAutoComplete()
        {
            SyncfusionLicenseProvider.CheckLicense();
            _entry.TextChanged += OnEntryTextChanged;
            ShowClearButton = true;
            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor { get => _entry.TextColor; set => _entry.TextColor = value; }

        public double TextSize { get => _entry.FontSize; set => _entry.FontSize = value; }

        public string Watermark { get => _entry.Placeholder; set => _entry.Placeholder = value; }

        public bool ShowClearButton
        {
            get => _entry.ClearButtonVisibility == ClearButtonVisibility.WhileEditing;
            set => _entry.ClearButtonVisibility = value ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never;
        }

        /// <summary>
        /// ClearButtonColor, BorderColor and EnableSelectionIndicator are only stored in this stub
        /// and never reach the views, unlike Syncfusion's control, which draws with them.
        /// </summary>
        public Color ClearButtonColor { get; set; }

        public Color BorderColor { get; set; }

        public bool EnableSelectionIndicator { get; set; }

        public string DisplayMemberPath { get; set; }

        public string NoResultsFoundText { get; set; } = "Keine Ergebnisse gefunden";

        public Color NoResultsFoundTextColor { get; set; } = Color.Default;

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_busy)
                return;
            Quietly(() =>
            {
                Text = e.NewTextValue;
                if (string.IsNullOrEmpty(e.NewTextValue))
                    SelectedItem = null;
            });
            ShowSuggestions(e.NewTextValue);
        }

        private void OnTextChanged(string text)
        {
            if (!_busy)
                Quietly(() => _entry.Text = text);
        }

        // Set from outside (binding): show the item's text without opening the list.
        private void OnSelectedItemChanged(object oldItem, object newItem)
        {
            if (_busy)
                return;
            var text = newItem != null ? DisplayText(newItem) : DisplayText(oldItem) == Text ? "" : Text;
            Quietly(() => Text = _entry.Text = text);
            ShowSuggestions(null);
        }

        private void OnDataSourceChanged()
        {
            if (_suggestions.IsVisible)
                ShowSuggestions(_entry.Text);
        }

        private void Choose(object item)
        {
            Quietly(() =>
            {
                SelectedItem = item;
                Text = _entry.Text = DisplayText(item);
            });
            ShowSuggestions(null);
        }

        // Fills the list with the items whose display text contains the typed text; an empty text hides it.
        private void ShowSuggestions(string typed)
        {
            _suggestions.Children.Clear();
            _suggestions.IsVisible = !string.IsNullOrEmpty(typed);
            if (!_suggestions.IsVisible)
                return;

            // Matching is by containment anywhere in the display text, ignoring case; Syncfusion's
            // control matches from the start of the text by default and has a SuggestionMode
            // setting to change that, which this stub lacks.
            var matches = (DataSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(x => x != null && DisplayText(x).IndexOf(typed, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
            foreach (var item in matches)
            {
                var label = new Label { Text = DisplayText(item), TextColor = TextColor };
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Choose(item)) });
                _suggestions.Children.Add(label);
            }
            if (matches.Count == 0)
                _suggestions.Children.Add(new Label { Text = NoResultsFoundText, TextColor = NoResultsFoundTextColor });
        }

        private string DisplayText(object item)
        {
            if (item == null)
                return "";
            if (string.IsNullOrEmpty(DisplayMemberPath))
                return item.ToString();
            object value = item;
            foreach (var part in DisplayMemberPath.Split('.'))
                value = value?.GetType().GetProperty(part)?.GetValue(value);
            return value?.ToString() ?? "";
        }

        private void Quietly(Action action)
        {
            _busy = true;
            try { action(); }
            finally { _busy = false; }
        }
    }
}
