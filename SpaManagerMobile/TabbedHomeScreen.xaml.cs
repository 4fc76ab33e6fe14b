/*
 * Home screen with tabs for appointments and tasks, backed by a HomeViewModel built from an
 * optional date. XAML event handlers pass date changes, appearance, item taps and width changes to
 * the model. The add toolbar item is removed for users who cannot edit appointments.
 */
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public partial class TabbedHomeScreen : SpaPage
    {
        private readonly HomeViewModel _model;

        public TabbedHomeScreen(DateTime? date)
        {
            // The model is set as BindingContext before InitializeComponent, so the XAML bindings
            // start against it.
            _model = new HomeViewModel(date);
            BindingContext = _model;

            InitializeComponent();

            if (!ApplicationService.CanEditAppointments)
            {
                // This can run only after InitializeComponent, because that call creates
                // AddItemToolbarItem.
                ToolbarItems.Remove(AddItemToolbarItem);
            }
        }

        private async void DateSelected(object sender, DateChangedEventArgs e)
        {
            await _model.LoadData(false);
        }

        private async void OnScreenAppearing(object sender, EventArgs e)
        {
            if (_model.Mode == HomeViewTabMode.ShowBoth)
            {
                // The combined view is reduced to appointments before the model's refresh runs.
                _model.Mode = HomeViewTabMode.ShowAppointments;
            }
            await _model.RefreshDataIfChanged();
        }

        private void AppointmentListItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not appointments are ignored.
            if (!(e.Item is Appointment appointment)) return;

            _model.OpenSingleAppointmentScreen(appointment.Id);
        }

        private void TaskListItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Task here is the schedule model type, not System.Threading.Tasks.Task, which this
            // file does not import.
            if (!(e.Item is Task task)) return;

            _model.OpenSingleTaskScreen(task.Id);
        }

        private void CheckSize(object sender, EventArgs e)
        {
            // A width of 600 shows the extra columns, and a width of exactly 500 does not.
            _model.ShowExtraColumns = Width > 500;
        }
    }
}
