/*
 * Builds the row template for the additional-treatments list on the appointment editor. Each item
 * becomes a horizontal row holding an autocomplete treatment picker and two icon labels whose taps
 * run commands. Per-item bindings (Treatment, and the item itself as command parameter) resolve
 * against the row's item. The treatment list and both commands are bound through
 * AdditionalTreatmentsStack's BindingContext, so that element needs its binding context set before
 * rows are shown. FindResource supplies colours and fonts from the page's resources, falling back
 * to the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Net.Cysavo.SpaManager.Mobile.App.ViewModel;

using Syncfusion.SfAutoComplete.XForms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public partial class EditAppointmentScreen : SpaPage
    {

        private DataTemplate CreateAdditionalTreatmentTemplate()
        {
            // The factory runs once for every row the template creates, so each row gets its own
            // controls and gesture recognizers, and the resources are looked up again for each
            // row.
            return new DataTemplate(() =>
            {
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var treatmentBox = new SfAutoComplete
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, -10, 0, 0),
                    TextColor = (Color)FindResource("SpaPurple"),
                    ShowClearButton = false,
                    ClearButtonColor = (Color)FindResource("SpaPurple"),
                    BorderColor = (Color)FindResource("SpaPurple"),
                    TextSize = 20,
                    NoResultsFoundText = "Keine Behandlung gefunden",
                    NoResultsFoundTextColor = (Color)FindResource("SpaPink"),
                    DisplayMemberPath = "Name",
                    Watermark = "Behandlungsauswahl",
                    EnableSelectionIndicator = true
                };
                // The binding source is set to AdditionalTreatmentsStack because a row's own
                // BindingContext is its item; the path then reads Treatments from the stack's
                // BindingContext, so all rows offer the same list.
                treatmentBox.SetBinding(SfAutoComplete.DataSourceProperty,
                    new Binding("BindingContext.Treatments", source: AdditionalTreatmentsStack));
                treatmentBox.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("Treatment"));
                row.Children.Add(treatmentBox);

                var removeLabel = new Label
                {
                    Margin = new Thickness(5),
                    FontFamily = (string)FindResource("FontAwesome"),
                    Text = "\uF00D",
                    FontAttributes = FontAttributes.Bold
                };
                var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                removeTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.RemoveAdditionalTreatmentCommand", source: AdditionalTreatmentsStack));
                // Binding to "." passes the row's item itself as the parameter, so the command
                // receives the entry of the tapped row rather than anything page-wide.
                removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                removeLabel.GestureRecognizers.Add(removeTap);
                row.Children.Add(removeLabel);

                var searchLabel = new Label
                {
                    Margin = new Thickness(5),
                    FontFamily = (string)FindResource("FontAwesome"),
                    Text = "\uF054",
                    FontAttributes = FontAttributes.Bold
                };
                var searchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                searchTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SearchAdditionalTreatmentCommand", source: AdditionalTreatmentsStack));
                searchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                searchLabel.GestureRecognizers.Add(searchTap);
                row.Children.Add(searchLabel);

                return row;
            });
        }

        private object FindResource(string key)
        {
            // Page-level keys win over application keys of the same name; a key found in neither
            // makes the application dictionary's indexer throw KeyNotFoundException, and a value
            // of the wrong type fails at the caller's cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
