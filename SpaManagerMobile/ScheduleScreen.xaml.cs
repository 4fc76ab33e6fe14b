/*
 * Wires the calendar page to a ScheduleViewModel built from the optional start date and handles
 * the events that InitializeComponent subscribes. Picking a date reloads the data, and reappearing
 * refreshes only if the model finds changes. Each loaded appointment is drawn as a coloured block
 * showing the customer and the appointment name.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleScreen : SpaPage
    {
        private readonly ScheduleViewModel _model;

        public ScheduleScreen(DateTime? date)
        {
            _model = new ScheduleViewModel(date);
            // The binding context is set before InitializeComponent, so the bindings created there
            // resolve against the model at once.
            BindingContext = _model;
            InitializeComponent();

            if (!ApplicationService.CanEditAppointments)
            {
                // Index 0 is the "Neu" item, the first one InitializeComponent adds, so this must
                // run after that call and before any other item is inserted ahead of it.
                ToolbarItems.RemoveAt(0);
            }
        }

        private async void DateSelected(object sender, DateChangedEventArgs e)
        {
            await _model.LoadData(false);
        }

        private async void OnScreenAppearing(object sender, EventArgs e)
        {
            await _model.RefreshDataIfChanged();
        }

        private void OnAppointmentLoaded(object sender, AppointmentLoadedEventArgs args)
        {
            // Anything that is not an AppointmentViewModel keeps the schedule's default look,
            // because args.view is left unset.
            var appointment = args.appointment as AppointmentViewModel;
            if (appointment == null)
            {
                return;
            }

            var stackLayout = new StackLayout
            {
                BackgroundColor = appointment.Color,
                Padding = new Thickness(4, 2),
                Spacing = 0
            };

            var customerLabel = new Label
            {
                Text = appointment.Customer == null ? "(Ohne Kunden)" : appointment.Customer.Name,
                TextColor = (Color)Application.Current.Resources["SpaPurple"],
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.NoWrap
            };

            stackLayout.Children.Add(customerLabel);

            var nameLabel = new Label
            {
                Text = appointment.Name,
                TextColor = Color.White,
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.NoWrap
            };

            stackLayout.Children.Add(nameLabel);

            args.view = stackLayout;
        }
    }
}
