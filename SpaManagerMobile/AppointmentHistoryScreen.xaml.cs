/*
 * Shows a customer's appointment history: the constructor that takes a customer id builds the view
 * model and makes it the page's binding context, and tapping an Appointment item passes its Id to
 * that view model's OpenSingleAppointmentScreen.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentHistoryScreen : ContentPage
    {
        private readonly AppointmentHistoryViewModel _model;

        public AppointmentHistoryScreen()
        {
            InitializeComponent();
        }

        public AppointmentHistoryScreen(int customerId)
        {
            InitializeComponent();

            _model = new AppointmentHistoryViewModel(customerId);

            BindingContext = _model;
        }

        private void AppointmentsItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on null items or items that are not an Appointment return without doing
            // anything.
            if (!(e.Item is Appointment selectedAppointment))
            {
                return;
            }

            _model.OpenSingleAppointmentScreen(selectedAppointment.Id);
        }
    }
}
