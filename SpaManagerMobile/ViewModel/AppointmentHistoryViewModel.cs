/*
 * Loads one customer and that customer's appointments for a history screen and exposes them as
 * bindable properties. The constructor queues both loads on the main thread, customer first and
 * then appointments. Title is computed from Customer and falls back to a plain heading while
 * Customer is null.
 */
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class AppointmentHistoryViewModel : ScreenViewModel
    {

        private CustomerViewModel _customer = null;
        public AppointmentHistoryViewModel(int customerId) 
        {
            Appointments = new ObservableCollection<Appointment>();
            // The loads finish after the constructor returns, so views first see an empty
            // Appointments list and a null Customer.
            Xamarin.Forms.Device.BeginInvokeOnMainThread( async () =>
            {
                await LoadCustomer(customerId);
                await LoadAppointments(customerId);
            });
        }


        #region Properties

        public ObservableCollection<Shared.Model.Data.Schedule.Appointment> Appointments { private set; get; }

        public CustomerViewModel Customer 
        {
            get => _customer;
            private set 
            {
                _customer = value;
                InvokePropertyChanged("Customer");
            }
        }


        #endregion


        #region Data Loading


        private async Task LoadCustomer(int customerId) 
        {
            var data = await ApplicationService.Repository.GetCustomer(customerId);
            // A null result leaves Customer unset, so Title keeps the short heading.
            if (data == null) return;
            Customer =  new CustomerViewModel(data);
            InvokePropertyChanged("Customer");
            // Title is derived from Customer, so it needs its own change notification to refresh
            // the heading.
            InvokePropertyChanged("Title");
        }

        private async Task LoadAppointments(int customerId) 
        {
            var data = await ApplicationService.Repository.GetAppointmentsByCustomer(customerId);
            // Appointments are added one at a time, so each addition raises its own collection
            // change.
            if (data == null) return;
            foreach (var appointment in data) 
            {
                Appointments.Add(appointment);
            }
        }

        #endregion

        #region Screen Title

        public string Title 
        {
            get 
            {
                // With a customer, the salutation, first name and last name are joined by single
                // spaces after the heading.
                return Customer == null ? "Terminübersicht" : "Terminübersicht für " + Customer.Salutation + " " + Customer.FirstName + " " + Customer.LastName;
            }
        }

        #endregion





    }
}
