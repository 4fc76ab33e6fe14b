/*
 * Shows one appointment for editing, using a view model built by the constructor the caller picks:
 * id 0, id 0 with a date, or a given id. When the page appears, data loads once, then binds, then
 * PreserveState runs.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Essentials = Xamarin.Essentials;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAppointmentScreen : SpaPage
    {
        private readonly SingleAppointmentViewModel _model;

        public EditAppointmentScreen()
        {
            InitializeComponent();
            _model = new SingleAppointmentViewModel(0);
        }

        public EditAppointmentScreen(DateTime date)
        {
            InitializeComponent();
            _model = new SingleAppointmentViewModel(0, date);
        }

        public EditAppointmentScreen(int appointmentId)
        {
            InitializeComponent();
            _model = new SingleAppointmentViewModel(appointmentId);
        }

        private async void ScreenAppears(object sender, EventArgs e)
        {
            // A non-null Appointment means loading already ran, so later appearances neither
            // reload nor call PreserveState again.
            if (_model.Appointment != null) return;
            await _model.LoadData();
            // Binding only after LoadData finishes shows the view loaded values.
            BindingContext = _model;
            _model.PreserveState();
        }
    }
}
