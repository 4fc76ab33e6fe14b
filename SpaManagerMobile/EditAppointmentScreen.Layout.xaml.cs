/*
 * Builds the appointment editing page in code. InitializeComponent first replaces the page's
 * resources with three converters. It then binds the title, back button and five secondary toolbar
 * items to view model paths. Finally it stacks sections for customer, treatments, date and times,
 * collapsible set-up and wrap-up minutes, employees, cabin, notes and save inside a scroll view.
 * Small factory methods build the repeated pieces. Colors, fonts and styles come through
 * StaticResource, which checks the page's resources before the application's.
 */
using Net.Cysavo.SpaManager.Mobile.App.Controls;
using Net.Cysavo.SpaManager.Mobile.App.Converters;
using Syncfusion.SfAutoComplete.XForms;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App { 
    public partial class EditAppointmentScreen : SpaPage {
        public SfAutoComplete TreatmentAutoComplete;
        public ControlStack AdditionalTreatmentsStack;
        /// <summary>
        /// Assigned by InitializeComponent. CreateEmployeeItemView uses EmployeeStack as its
        /// binding source to reach the page's view model.
        /// </summary>
        public ControlStack EmployeeStack;

        /// <summary>
        /// Resources are replaced first, so converter keys such as ExpandThumbConverter exist
        /// before anything refers to them. EmployeeStack is assigned before its item template is
        /// set.
        /// </summary>
        private void InitializeComponent() {
            var expandThumbConverter = new BooleanToStringConverter {
                TrueString = "\uF146",
                FalseString = "\uF0FE"
            };
            Resources = new ResourceDictionary {
                { "GridLengthConverter", new GridLengthConverter() },
                { "BooleanInversionConverter", new BooleanInversionConverter() },
                { "ExpandThumbConverter", expandThumbConverter }
            };

            Style = StaticResource<Style>("PageStyle");
            SetBinding(Page.TitleProperty, new Binding("EditTitle"));
            SetBinding(SpaPage.OnBackButtonProperty, new Binding("BackButtonCommand"));
            Appearing += ScreenAppears;

            ToolbarItems.Add(CreateToolbarItem("Kundeninfo", 0, "OpenCustomerDetailsScreenCommand", "Customer.Id"));
            ToolbarItems.Add(CreateToolbarItem("Terminübersicht", 1, "OpenAppointmentHistoryScreenCommand", "Customer.Id"));
            ToolbarItems.Add(CreateToolbarItem("Mitarbeiter/-in abmelden", 2, "OpenPasswordScreenCommand", null));
            ToolbarItems.Add(CreateToolbarItem("Salon abmelden", 3, "OpenLoginScreenCommand", null));
            ToolbarItems.Add(CreateToolbarItem("Über", 4, "OpenInfoScreenCommand", null));

            double smallFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double mediumFont = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
            Thickness pickerMargin = PlatformThickness(new Thickness(0, -10, 0, 0), new Thickness(0));

            var mainStack = new StackLayout();

            // Customer
            var customerHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            customerHeader.Children.Add(new Label {
                Margin = new Thickness(0),
                Text = "Kunde/Kundin",
                FontSize = smallFont
            });
            var newCustomerLabel = new Label {
                Margin = new Thickness(0),
                Text = "NEU",
                FontSize = smallFont,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            AddTapCommand(newCustomerLabel, "CreateCustomerCommand");
            customerHeader.Children.Add(newCustomerLabel);
            mainStack.Children.Add(customerHeader);

            var customerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var customerAutoComplete = CreateAutoComplete("Kunde/Kundin nicht gefunden", "Customers", "Kundenauswahl", "Appointment.Customer", pickerMargin);
            customerRow.Children.Add(customerAutoComplete);
            customerRow.Children.Add(CreateSearchLabel("SearchCustomerCommand"));
            mainStack.Children.Add(customerRow);

            // Treatment
            mainStack.Children.Add(new Label {
                Text = "Behandlung",
                FontSize = smallFont,
                Margin = new Thickness(0)
            });

            var treatmentRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            TreatmentAutoComplete = CreateAutoComplete("Keine Behandlung gefunden", "Treatments", "Behandlungsauswahl", "Appointment.MainTreatment", pickerMargin);
            TreatmentAutoComplete.SetBinding(SfAutoComplete.TextProperty, new Binding("Appointment.Name"));
            treatmentRow.Children.Add(TreatmentAutoComplete);
            treatmentRow.Children.Add(CreateSearchLabel("SearchMainTreatmentCommand"));
            mainStack.Children.Add(treatmentRow);

            AdditionalTreatmentsStack = new ControlStack();
            AdditionalTreatmentsStack.SetBinding(ControlStack.ItemsSourceProperty, new Binding("Appointment.AdditionalTreatments"));
            AdditionalTreatmentsStack.SetValue(ControlStack.ItemTemplateProperty, CreateAdditionalTreatmentTemplate());
            mainStack.Children.Add(AdditionalTreatmentsStack);

            var addTreatmentLabel = new Label {
                FontFamily = StaticResource<string>("FontAwesome"),
                Text = "BEHANDLUNG HINZUFÜGEN",
                Margin = new Thickness(0),
                TextColor = StaticResource<Color>("SpaPink")
            };
            AddTapCommand(addTreatmentLabel, "AddAdditionalTreatmentCommand");
            mainStack.Children.Add(addTreatmentLabel);

            // Date and times
            mainStack.Children.Add(new Label {
                Text = "Datum",
                FontSize = smallFont,
                Margin = new Thickness(0)
            });

            var datePicker = new DatePicker {
                TextColor = StaticResource<Color>("SpaPurple"),
                Margin = pickerMargin
            };
            datePicker.SetBinding(DatePicker.DateProperty, new Binding("Appointment.Date", BindingMode.TwoWay));
            mainStack.Children.Add(datePicker);

            var timeGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var startLabel = new Label { Text = "Beginn", FontSize = smallFont, Margin = new Thickness(0) };
            Grid.SetRow(startLabel, 0);
            Grid.SetColumn(startLabel, 0);
            timeGrid.Children.Add(startLabel);
            var endLabel = new Label { Text = "Ende", FontSize = smallFont, Margin = new Thickness(0) };
            Grid.SetRow(endLabel, 0);
            Grid.SetColumn(endLabel, 1);
            timeGrid.Children.Add(endLabel);
            var startTimePicker = new TimePicker { Margin = pickerMargin };
            Grid.SetRow(startTimePicker, 1);
            Grid.SetColumn(startTimePicker, 0);
            startTimePicker.SetBinding(TimePicker.TimeProperty, new Binding("Appointment.StartTime"));
            timeGrid.Children.Add(startTimePicker);
            var endTimePicker = new TimePicker { Margin = pickerMargin };
            Grid.SetRow(endTimePicker, 1);
            Grid.SetColumn(endTimePicker, 1);
            endTimePicker.SetBinding(TimePicker.TimeProperty, new Binding("Appointment.EndTime"));
            timeGrid.Children.Add(endTimePicker);
            mainStack.Children.Add(timeGrid);

            // Set-up and wrap-up times
            var addedTimeToggle = new StackLayout { Orientation = StackOrientation.Horizontal };
            AddTapCommand(addedTimeToggle, "ToggleAddedTimeCommand");
            var expandLabel = new Label {
                Margin = new Thickness(0),
                FontFamily = StaticResource<string>("FontAwesome"),
                FontSize = smallFont,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = StaticResource<Color>("SpaPurple")
            };
            expandLabel.SetBinding(Label.TextProperty, new Binding("Appointment.ShowAddedTime", converter: expandThumbConverter));
            addedTimeToggle.Children.Add(expandLabel);
            addedTimeToggle.Children.Add(new Label {
                Margin = new Thickness(0),
                Text = "Rüstzeiten",
                FontSize = smallFont,
                TextColor = StaticResource<Color>("SpaPurple")
            });
            mainStack.Children.Add(addedTimeToggle);

            var addedTimeGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            addedTimeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Appointment.ShowAddedTime"));

            var setUpStack = CreateMinutesStack("davor", "Appointment.SetUpTime", mediumFont, false);
            Grid.SetRow(setUpStack, 0);
            Grid.SetColumn(setUpStack, 0);
            addedTimeGrid.Children.Add(setUpStack);

            var wrapUpStack = CreateMinutesStack("danach", "Appointment.WrapUpTime", mediumFont, true);
            Grid.SetRow(wrapUpStack, 0);
            Grid.SetColumn(wrapUpStack, 1);
            addedTimeGrid.Children.Add(wrapUpStack);
            mainStack.Children.Add(addedTimeGrid);

            // Employees
            mainStack.Children.Add(new Label {
                Text = "Mitarbeiter/-in",
                FontSize = smallFont,
                Margin = new Thickness(0)
            });

            EmployeeStack = new ControlStack();
            EmployeeStack.SetBinding(ControlStack.ItemsSourceProperty, new Binding("SelectedEmployees"));
            EmployeeStack.SetValue(ControlStack.ItemTemplateProperty, new DataTemplate(CreateEmployeeItemView));
            mainStack.Children.Add(EmployeeStack);

            var addEmployeeLabel = new Label {
                FontFamily = StaticResource<string>("FontAwesome"),
                Text = "MITARBEITER/-IN HINZUFÜGEN",
                Margin = new Thickness(0),
                TextColor = StaticResource<Color>("SpaPink")
            };
            AddTapCommand(addEmployeeLabel, "AddEmployeeCommand");
            mainStack.Children.Add(addEmployeeLabel);

            // Cabin
            mainStack.Children.Add(new Label {
                Text = "Kabine",
                FontSize = smallFont,
                Margin = new Thickness(0)
            });

            var cabinPicker = new Picker {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Kabinenauswahl",
                ItemDisplayBinding = new Binding("Name"),
                BackgroundColor = StaticResource<Color>("SpaWhite"),
                Margin = pickerMargin
            };
            cabinPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Cabins"));
            cabinPicker.SetBinding(Picker.SelectedItemProperty, new Binding("Appointment.Cabin", BindingMode.TwoWay));
            mainStack.Children.Add(cabinPicker);

            // Notes
            mainStack.Children.Add(new Label {
                Text = "Notizen",
                FontSize = smallFont,
                Margin = new Thickness(0)
            });

            var memoEditor = new Editor {
                HeightRequest = 100,
                Margin = new Thickness(5)
            };
            memoEditor.SetBinding(Editor.TextProperty, new Binding("Appointment.Memo", BindingMode.TwoWay));
            mainStack.Children.Add(memoEditor);

            var saveButton = new Button { Text = "Speichern" };
            saveButton.SetBinding(Button.CommandProperty, new Binding("SaveCommand"));
            mainStack.Children.Add(saveButton);

            Content = new ScrollView {
                Margin = new Thickness(5),
                Content = mainStack
            };
        }

        /// <summary>
        /// Secondary order places the item in the overflow menu, where Priority sets its position.
        /// A null parameterPath leaves CommandParameter unbound.
        /// </summary>
        private static ToolbarItem CreateToolbarItem(string text, int priority, string commandPath, string parameterPath) {
            var item = new ToolbarItem {
                Order = ToolbarItemOrder.Secondary,
                Text = text,
                Priority = priority
            };
            item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            if (parameterPath != null) {
                item.SetBinding(MenuItem.CommandParameterProperty, new Binding(parameterPath));
            }
            return item;
        }

        /// <summary>
        /// Each entry shows its Name. The data source and the selection bind to paths on the page's
        /// BindingContext, for example "Customers" and "Appointment.Customer".
        /// </summary>
        private SfAutoComplete CreateAutoComplete(string noResultsText, string dataSourcePath, string watermark, string selectedItemPath, Thickness margin) {
            var autoComplete = new SfAutoComplete {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = StaticResource<Color>("SpaPurple"),
                ClearButtonColor = StaticResource<Color>("SpaPurple"),
                BorderColor = StaticResource<Color>("SpaPurple"),
                TextSize = 20,
                NoResultsFoundText = noResultsText,
                NoResultsFoundTextColor = StaticResource<Color>("SpaPink"),
                DisplayMemberPath = "Name",
                Watermark = watermark,
                EnableSelectionIndicator = true,
                Margin = margin
            };
            autoComplete.SetBinding(SfAutoComplete.DataSourceProperty, new Binding(dataSourcePath));
            autoComplete.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding(selectedItemPath));
            return autoComplete;
        }

        private Label CreateSearchLabel(string commandPath) {
            // Builds a bold FontAwesome glyph; a single tap runs the command at commandPath.
            var label = new Label {
                Margin = new Thickness(5),
                FontFamily = StaticResource<string>("FontAwesome"),
                Text = "\uF054",
                FontAttributes = FontAttributes.Bold
            };
            AddTapCommand(label, commandPath);
            return label;
        }

        /// <summary>
        /// Builds one row: a caption, a numeric entry bound to minutesPath, and a trailing "min"
        /// label. For example, ("davor", "Appointment.SetUpTime") binds the set-up minutes.
        /// </summary>
        private static StackLayout CreateMinutesStack(string caption, string minutesPath, double fontSize, bool spanCaption) {
            var stack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0)
            };
            var captionLabel = new Label {
                Margin = new Thickness(0, 5, 0, 0),
                Text = caption
            };
            if (spanCaption) {
                Grid.SetColumnSpan(captionLabel, 2);
            }
            stack.Children.Add(captionLabel);

            var minutesEntry = new Entry {
                WidthRequest = 35,
                Keyboard = Keyboard.Numeric,
                FontSize = fontSize,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = PlatformThickness(new Thickness(0, -10, 0, 0), new Thickness(0))
            };
            minutesEntry.SetBinding(Entry.TextProperty, new Binding(minutesPath));
            stack.Children.Add(minutesEntry);

            stack.Children.Add(new Label {
                Text = "min",
                Margin = PlatformThickness(new Thickness(0), new Thickness(0, 5, 0, 0))
            });
            return stack;
        }

        /// <summary>
        /// The command binds against the view's inherited BindingContext. No parameter is bound, so
        /// the command receives null.
        /// </summary>
        private static void AddTapCommand(View view, string commandPath) {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Any platform other than Android or iOS gets a zero thickness.
        /// </summary>
        private static Thickness PlatformThickness(Thickness android, Thickness ios) {
            switch (Device.RuntimePlatform) {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                default:
                    return default(Thickness);
            }
        }

        /// <summary>
        /// Checks the page's own Resources first and falls back to the application's dictionary.
        /// Keys such as SpaPurple and PageStyle are found there.
        /// </summary>
        private T StaticResource<T>(string key) {
            object value;
            if (Resources == null || !Resources.TryGetValue(key, out value)) {
                value = Application.Current.Resources[key];
            }
            // An OnPlatform<T> entry is unwrapped by its implicit conversion to the value for the
            // running platform. Any other value is cast directly and must already be a T.
            if (value is OnPlatform<T> platformValue) {
                return platformValue;
            }
            return (T)value;
        }
    }
}
