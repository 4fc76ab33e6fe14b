/*
 * Holds one date's appointments and tasks for a carousel page owned by a HomeViewModel. The full
 * lists are kept privately, and Appointments and Tasks expose filtered copies. Those copies are
 * rebuilt whenever the parent's SelectedEmployee or SelectedCabin changes, and on UpdateFrom.
 * Dispose detaches from the parent's PropertyChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System.Collections.ObjectModel;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util
{
    public class CarouselViewModel :  BaseViewModel, IDisposable
    {
        #region Members

        /// <summary>
        /// Unfiltered sources behind the observable collections; either may be null when the
        /// matching constructor argument was null.
        /// </summary>
        private IList<Appointment> _appointments;
        private IList<Task> _tasks;

        #endregion

        #region Properties

        public ObservableCollection<Appointment> Appointments { get; private set; }
        public ObservableCollection<Task> Tasks { get; private set; }
        public DateTime? Date { get; private set; }
        public HomeViewModel Parent { get; set; }

        #endregion

        #region Constructor

        public CarouselViewModel(HomeViewModel parent)
        {
            Parent = parent;
            parent.PropertyChanged += BasePropertyChanged;

            _appointments = new List<Appointment>();
            _tasks = new List<Task>();

            Appointments = new ObservableCollection<Appointment>();
            Tasks = new ObservableCollection<Task>();
        }

        /// <summary>
        /// Appointments in the bin or tray are dropped and the rest are sorted by Date, then
        /// StartTime. Tasks are sorted by DateDue. A null input leaves its collection empty.
        /// </summary>
        public CarouselViewModel(DateTime date, 
            IEnumerable<Appointment> appointments,
            IEnumerable<Task> tasks,
            HomeViewModel parent)
        {
            _appointments = appointments?
                .Where(x => !x.IsInBin && !x.IsInTray)
                .OrderBy(x => x.Date)
                .ThenBy(x => x.StartTime)
                .ToList();
            _tasks = tasks?.OrderBy(x => x.DateDue).ToList();
            
            Appointments = new ObservableCollection<Appointment>();
            Tasks = new ObservableCollection<Task>();

            Date = date;
            Parent = parent;
            parent.PropertyChanged += BasePropertyChanged;
            ExecuteFilter();
        }

        /// <summary>
        /// Keeps this instance's observable collections, so existing bindings stay attached, but
        /// shares the other model's list references and refills from them.
        /// </summary>
        public void UpdateFrom(CarouselViewModel model)
        {
            Date = model.Date;
            _appointments = model._appointments;
            _tasks = model._tasks;
            InvokePropertyChanged(nameof(Date));
            ExecuteFilter();
        }

        private void BasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedEmployee" 
                || e.PropertyName == "SelectedCabin")
            {
                ExecuteFilter();
            }
        }

        private void ExecuteFilter()
        {
            FilterList(_appointments, Appointments);
            FilterList(_tasks, Tasks);
        }

        /// <summary>
        /// The destination is cleared first, so a null or empty source leaves it empty.
        /// </summary>
        private void FilterList<T>(IEnumerable<T> source, ICollection<T> destination)
            where T : CalendarItem
        {
            destination.Clear();
            if (source == null) return;
            foreach (var item in source)
            {
                if (CompliesToFilter(item))
                {
                    destination.Add(item);
                }
            }
        }

        /// <summary>
        /// Without a parent, every item passes. Items with no employee always pass, and a selected
        /// employee with Id 0 lets all items through. With employee 4 selected, an item for
        /// employee 7 is rejected and one for employee 4 is kept.
        /// </summary>
        private bool CompliesToFilter<T>(T item) where T : CalendarItem
        {
            if (Parent == null) return true;

            if (item.Employee != null
                && Parent.SelectedEmployee.Id != 0
                && Parent.SelectedEmployee.Id != item.Employee?.Id)
            {
                return false;
            }
            
            return true;
        }

        #endregion
        /// <summary>
        /// The lists are dropped, but the observable collections keep their current items. A second
        /// call only clears the lists again.
        /// </summary>
        public void Dispose()
        {
            _appointments = null;
            _tasks = null;
            if (Parent == null) return;
            Parent.PropertyChanged -= BasePropertyChanged;
            Parent = null;
        }
    }
}
