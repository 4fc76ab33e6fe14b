/*
 * Shows a single appointment by binding the page to a view model built from the given id, then
 * loading that model's data when the page appears.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using System;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleAppointmentScreen : SpaPage
    {
        private readonly SingleAppointmentViewModel _model;
        public SingleAppointmentScreen(int appointmentId)
        {
            _model = new SingleAppointmentViewModel(appointmentId);
            BindingContext = _model;
            InitializeComponent();
        }

        private async void ScreenAppears(object sender, EventArgs e)
        {
            // Loading is skipped once Appointment is set, so the page appearing again does not
            // reload it.
            if (_model.Appointment != null)
                return;
            await _model.LoadData();
        }
    }
}
