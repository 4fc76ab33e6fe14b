/*
 * Exposes the fields shared by calendar entries (cabin, customer, date, employee and memo) as
 * bindable properties. Each setter writes straight to the copied data item and then raises
 * PropertyChanged for that property, so edits reach both the UI and the base class's HasChanges.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class CalendarItemViewModel<T> : BaseItemViewModel<T> where T:CalendarItem,new()
    {
        public CalendarItemViewModel(T item) : base(item)
        { }

        public Cabin Cabin
        {
            get => DataItem.Cabin;
            set
            {
                DataItem.Cabin = value;
                InvokePropertyChanged(nameof(Cabin));
            }
        }
        public Customer Customer
        {
            get => DataItem.Customer;
            set
            {
                DataItem.Customer = value;
                InvokePropertyChanged(nameof(Customer));
            }
        }
        /// <summary>
        /// AppointmentViewModel uses this as the day on which it places its start and end times.
        /// </summary>
        public DateTime Date
        {
            get => DataItem.Date;
            set
            {
                DataItem.Date = value;
                InvokePropertyChanged(nameof(Date));
            }
        }
        /// <summary>
        /// This is the single assigned employee; AppointmentViewModel lists it first in its
        /// Employees collection.
        /// </summary>
        public Employee Employee
        {
            get => DataItem.Employee;
            set
            {
                DataItem.Employee = value;
                InvokePropertyChanged(nameof(Employee));
            }
        }
        public string Memo
        {
            get => DataItem.Memo;
            set
            {
                DataItem.Memo = value;
                InvokePropertyChanged(nameof(Memo));
            }
        }
    }
}
