/*
 * Builds the calendar page in code: a toolbar, a date picker, a week/day switch, the SfSchedule, a
 * tab bar and a subsidiary picker in a five-row grid that dims while IsRunning, with an activity
 * indicator overlaid.
 */
#pragma warning disable CA1416 // Validieren der Plattformkompatibilität
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;
using Net.Cysavo.SpaManager.Mobile.App.Controls;
using Net.Cysavo.SpaManager.Mobile.App.Converters;
using Net.Cysavo.SpaManager.Mobile.App.Services;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	public partial class ScheduleScreen : SpaPage
	{
		private Page Page;
		private DatePicker DatePicker;
		private SfSchedule Schedule;

		private object LookupResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			var opacityConverter = new OpacityConverter { OpacityValue = .4m };
			var underlineConverter = new UnderlineConverter();

			Resources = new ResourceDictionary()
			{
				{ "OpacityConverter", opacityConverter },
				{ "UnderlineConverter", underlineConverter }
			};

			Page = this;
			DatePicker = new DatePicker();
			Schedule = new SfSchedule();

			this.Style = (Style)LookupResource("PageStyle");

			this.SetValue(TitleProperty, "Kalender");

            this.Appearing += OnScreenAppearing;

			var addItem = new ToolbarItem
			{
				Order = ToolbarItemOrder.Primary,
				Text = "Neu"
			};
			addItem.SetBinding(MenuItem.CommandProperty, new Binding("AddItemCommand"));
			ToolbarItems.Add(addItem);

			var showAppointments = new BindableToolbarItem
			{
				Order = ToolbarItemOrder.Primary,
			};
			showAppointments.SetBinding(MenuItem.CommandProperty, new Binding("ShowAppointmentsCommand"));
			showAppointments.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("IsToolbarHidden", source: this));
			showAppointments.IconImageSource = new FontImageSource
			{
				Size = (double)new FontSizeConverter().ConvertFromInvariantString("Small"),
				FontFamily = (string)LookupResource("SpaFont"),
				Glyph = "T"
			};
			ToolbarItems.Add(showAppointments);

            var showTasks = new BindableToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
            };
            showTasks.SetBinding(MenuItem.CommandProperty, new Binding("ShowTasksCommand"));
            showTasks.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("IsToolbarHidden", source: this));
            showTasks.IconImageSource = new FontImageSource
            {
                Size = (double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                FontFamily = (string)LookupResource("FontAwesome"),
                Glyph = "\uf0ae"
            };
            ToolbarItems.Add(showTasks);

            var openViewOptions = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Filter",
                Priority = 0,
            };
            openViewOptions.SetBinding(MenuItem.CommandProperty, new Binding("OpenViewOptionsCommand"));
            ToolbarItems.Add(openViewOptions);

            var openEmployeeScreen = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Mitarbeiter/-in abmelden",
                Priority = 1,
            };
            openEmployeeScreen.SetBinding(MenuItem.CommandProperty, new Binding("OpenPasswordScreenCommand"));
            ToolbarItems.Add(openEmployeeScreen);

            var logMeOut = new ToolbarItem
            {
				Order = ToolbarItemOrder.Secondary,
                Text = "Salon abmelden",
                Priority = 2,
            };
            logMeOut.SetBinding(MenuItem.CommandProperty, new Binding("OpenLoginScreenCommand"));
            ToolbarItems.Add(logMeOut);

            var openInfoScreen = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Über",
                Priority = 3,
            };
            openInfoScreen.SetBinding(MenuItem.CommandProperty, new Binding("OpenInfoScreenCommand"));
            ToolbarItems.Add(openInfoScreen);

			var loadingGrid = new Grid();
			loadingGrid.SetBinding(Grid.OpacityProperty, "IsRunning", converter: opacityConverter);
			loadingGrid.RowSpacing = 0;
            loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			Grid.SetRow(DatePicker, 0);
			DatePicker.SetBinding(DatePicker.DateProperty, new Binding("Date", mode: BindingMode.TwoWay));
			DatePicker.DateSelected += DateSelected;
            DatePicker.BackgroundColor = (Color)LookupResource("SpaPink");
            DatePicker.TextColor = (Color)LookupResource("SpaWhite");
			loadingGrid.Children.Add(DatePicker);

			var viewSelector = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Padding = 2
			};
			Grid.SetRow(viewSelector, 1);

			var weekLabel = new Label()
			{
				Text = "WOCHE"
			};
			weekLabel.SetBinding(Label.TextDecorationsProperty, new Binding("IsWeekView", converter: underlineConverter));
			weekLabel.Margin = new Thickness(5);
			var displayWeek = new TapGestureRecognizer();
			displayWeek.SetBinding(TapGestureRecognizer.CommandProperty, "DisplayWeekCommand");
			weekLabel.GestureRecognizers.Add(displayWeek);
			viewSelector.Children.Add(weekLabel);

			var dayLabel = new Label()
			{
				Text = "TAG"
			};
			dayLabel.SetBinding(Label.TextDecorationsProperty, new Binding("IsDayView", converter: underlineConverter));
			dayLabel.Margin = new Thickness(5);
			var displayDay = new TapGestureRecognizer();
			displayDay.SetBinding(TapGestureRecognizer.CommandProperty, "DisplayDayCommand");
			dayLabel.GestureRecognizers.Add(displayDay);
			viewSelector.Children.Add(dayLabel);

			loadingGrid.Children.Add(viewSelector);

			Grid.SetRow(Schedule, 2);
			Schedule.Margin = new Thickness(0);
			Schedule.SetBinding(SfSchedule.ScheduleViewProperty, new Binding("ScheduleView"));
			Schedule.FirstDayOfWeek = 2;
			Schedule.TimeInterval = 15;
			Schedule.TimeIntervalHeight = 50;
			Schedule.Locale = "de";
			Schedule.AllowAppointmentDrag = false;
			Schedule.SetBinding(SfSchedule.MoveToDateProperty, new Binding("Date", mode: BindingMode.TwoWay));
			Schedule.SetBinding(SfSchedule.DataSourceProperty, "Appointments");
			Schedule.SetBinding(SfSchedule.VisibleDatesChangedCommandProperty, "VisibleDatesChangedCommand");
			Schedule.SetBinding(SfSchedule.CellTappedCommandProperty, "CellTappedCommand");
			Schedule.OnAppointmentLoadedEvent += OnAppointmentLoaded;
			Schedule.HeaderHeight = 10;
            Schedule.ViewHeaderHeight = new OnIdiom<double> { Phone = 55, Tablet = 75 };
			Schedule.HeaderStyle = new HeaderStyle
			{
				TextColor = (Color)LookupResource("SpaPurple"),
				FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("15")
			};
			Schedule.ViewHeaderStyle = new ViewHeaderStyle
			{
                DayTextColor = (Color)LookupResource("SpaPurple"),
                CurrentDayTextColor = (Color)LookupResource("SpaBlue"),
                DateTextColor = (Color)LookupResource("SpaLightPurple"),
                CurrentDateTextColor = (Color)LookupResource("SpaBlue"),
				DayFontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 },
				DateFontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 },
            };
            Schedule.AppointmentMapping = new ScheduleAppointmentMapping
            {
                SubjectMapping = "Name",
                ColorMapping = "Color",
                StartTimeMapping = "ScheduledStart",
                EndTimeMapping = "ScheduledEnd"
            };
			Schedule.SelectionStyle = new SelectionStyle
			{
                BackgroundColor = (Color)LookupResource("SpaPink"),
                BorderColor = (Color)LookupResource("SpaPink"),
				BorderThickness = 5,
				BorderCornerRadius = 2,
			};
			Schedule.WeekViewSettings = new WeekViewSettings
			{
				StartHour = 8,
				EndHour = 20,
				NonWorkingHoursTimeSlotColor = Color.FromRgba(238, 238, 238, 255),
				NonWorkingHoursTimeSlotBorderColor = Color.FromRgba(221, 221, 221, 255),
				TimeSlotBorderStrokeWidth = 5,
				VerticalLineStrokeWidth = 2,
				VerticalLineColor = Color.LightGray,
				WeekLabelSettings = new WeekLabelSettings
				{
					TimeFormat = "HH:mm"
				}
			};
			Schedule.DayViewSettings = new DayViewSettings
			{
				StartHour = 8,
				EndHour = 20,
				NonWorkingHoursTimeSlotColor = Color.FromRgba(238, 238, 238, 255),
				NonWorkingHoursTimeSlotBorderColor = Color.FromRgba(221, 221, 221, 255),
				TimeSlotBorderStrokeWidth = 5,
				VerticalLineStrokeWidth = 2,
				VerticalLineColor = Color.LightGray,
				DayLabelSettings = new DayLabelSettings
				{
					TimeFormat = "HH:mm"
				}
			};
			loadingGrid.Children.Add(Schedule);

			var tabbarContainer = new Grid();
			Grid.SetRow(tabbarContainer, 3);
			tabbarContainer.SetBinding(Grid.IsVisibleProperty, new Binding("IsToolbarVisible", source: this));

			var tabbar = new Grid();
			tabbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var appointmentsTabbar = new StackLayout 
			{ 
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(5),
			};
			Grid.SetColumn(appointmentsTabbar, 0);

			var appointmentsIcon = new Label()
			{
                FontFamily = (string)LookupResource("SpaFont"),
				Text = "T",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Large"),
                HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0),
			};
            appointmentsIcon.SetDynamicResource(StyleProperty, "AppointmentsTabStyle");
            var appointmentsShowAppointments = new TapGestureRecognizer();
            appointmentsShowAppointments.SetBinding(TapGestureRecognizer.CommandProperty, "ShowAppointmentsCommand");
            appointmentsShowAppointments.NumberOfTapsRequired = 1;
            appointmentsIcon.GestureRecognizers.Add(appointmentsShowAppointments);
			appointmentsTabbar.Children.Add(appointmentsIcon);

			var appointmentsLabel = new Label()
			{
                Text = "Termine",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
            };
            appointmentsLabel.SetDynamicResource(StyleProperty, "AppointmentsTabStyle");
            var appointmentsShowAppointments2 = new TapGestureRecognizer();
            appointmentsShowAppointments2.SetBinding(TapGestureRecognizer.CommandProperty, "ShowAppointmentsCommand");
            appointmentsShowAppointments2.NumberOfTapsRequired = 1;
            appointmentsLabel.GestureRecognizers.Add(appointmentsShowAppointments2);
            appointmentsTabbar.Children.Add(appointmentsLabel);

			tabbar.Children.Add(appointmentsTabbar);

			var tasksTabbar = new StackLayout 
			{ 
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(5),
			};
			Grid.SetColumn(tasksTabbar, 1);

			var tasksIcon = new Label()
			{
                FontFamily = (string)LookupResource("FontAwesome"),
                Text = "\uf0ae",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Large"),
                HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0),
			};
            tasksIcon.SetDynamicResource(StyleProperty, "TasksTabStyle");
			var tasksShowTasks = new TapGestureRecognizer();
            tasksShowTasks.SetBinding(TapGestureRecognizer.CommandProperty, "ShowTasksCommand");
            tasksShowTasks.NumberOfTapsRequired = 1;
            tasksIcon.GestureRecognizers.Add(tasksShowTasks);
			tasksTabbar.Children.Add(tasksIcon);

			var tasksLabel = new Label()
			{
                Text = "Aufgaben",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
            };
            tasksLabel.SetDynamicResource(StyleProperty, "TasksTabStyle");
			var tasksShowTasks2 = new TapGestureRecognizer();
            tasksShowTasks2.SetBinding(TapGestureRecognizer.CommandProperty, "ShowTasksCommand");
            tasksShowTasks2.NumberOfTapsRequired = 1;
            tasksLabel.GestureRecognizers.Add(tasksShowTasks2);
            tasksTabbar.Children.Add(tasksLabel);

			tabbar.Children.Add(tasksTabbar);

			var toggle = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(5),
				BackgroundColor = (Color)LookupResource("SpaPink"),
			};
			Grid.SetColumn(toggle, 2);

			var toggleIcon = new Label
			{
				FontFamily = (string)LookupResource("FontAwesome"),
				Text = "\uf073",
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Large"),
                HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0),
				TextColor = Color.White
			};
			toggleIcon.SetDynamicResource(StyleProperty, "TasksTabStyle");
			var toggleHomeScreen = new TapGestureRecognizer();
            toggleHomeScreen.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleHomeScreenCommand");
            toggleHomeScreen.CommandParameter = ApplicationService.HomeScreenTypeSchedule;
            toggleHomeScreen.NumberOfTapsRequired = 1;
			toggleIcon.GestureRecognizers.Add(toggleHomeScreen);
			toggle.Children.Add(toggleIcon);

			var toggleLabel = new Label 
			{ 
				Text = "Terminplaner",
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0),
				TextColor = Color.White
			};
			var toggleHomeScreen2 = new TapGestureRecognizer();
            toggleHomeScreen2.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleHomeScreenCommand");
            toggleHomeScreen2.CommandParameter = ApplicationService.HomeScreenTypeSchedule;
            toggleHomeScreen2.NumberOfTapsRequired = 1;
			toggleLabel.GestureRecognizers.Add(toggleHomeScreen2);
			toggle.Children.Add(toggleLabel);

			tabbar.Children.Add(toggle);

			tabbarContainer.Children.Add(tabbar);

			loadingGrid.Children.Add(tabbarContainer);

			var companyPicker = new Picker
			{
				BackgroundColor = (Color)LookupResource("SpaPurple"),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = (Color)LookupResource("SpaWhite"),
			};
			Grid.SetRow(companyPicker, 4);
			companyPicker.SetBinding(IsVisibleProperty, "HasSubsidiaries");
			companyPicker.SetBinding(Picker.ItemsSourceProperty, "Subsidiaries");
			companyPicker.SetBinding(Picker.SelectedItemProperty, "CurrentSubsidiary");
			companyPicker.ItemDisplayBinding = new Binding("DisplayName");
			loadingGrid.Children.Add(companyPicker);

			var activityIndicator = new ActivityIndicator 
			{ 
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsRunning");

			Content = new Grid
			{
				Children = {
					loadingGrid,
					activityIndicator
				}
			};
		}
	}
}
