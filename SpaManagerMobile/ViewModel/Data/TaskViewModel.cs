/*
 * Wraps a calendar task with its due date and completion state; whether it can be edited is
 * decided once, at construction, from ApplicationService.CanEditTasks.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class TaskViewModel : CalendarItemViewModel<Task>
    {
        /// <summary>
        /// The completion date the task had when it was loaded; ticking IsDone again restores it
        /// instead of stamping the current time.
        /// </summary>
        private readonly DateTime? _doneDate;

        public TaskViewModel(Task item) : base(item)
        {
            // Reads item directly, so item must not be null here.
            _doneDate = item.DateDone;

            IsReadonly = !ApplicationService.CanEditTasks;
        }

        public DateTime? DateDue
        {
            get => DataItem.DateDue;
            set
            {
                DataItem.DateDue = value;
                InvokePropertyChanged(nameof(DateDue));
                InvokePropertyChanged(nameof(IsDone));
            }
        }

        public bool IsDone
        {
            get => DataItem.IsDone;
            set
            {
                // Unticking clears DateDone; ticking uses the loaded date, or DateTime.Now for a
                // task that was not done before.
                DateDone = !value ? (DateTime?)null : (_doneDate ?? DateTime.Now);
                InvokePropertyChanged(nameof(IsDone));
            }
        }

        public DateTime? DateDone
        {
            get => DataItem.DateDone;
            set
            {
                DataItem.DateDone = value;
                InvokePropertyChanged(nameof(DateDone));
            }
        }

        public string DoneBy
        {
            get => DataItem.DoneBy;
            set
            {
                DataItem.DoneBy = value;
                InvokePropertyChanged(nameof(DoneBy));
            }
        }

        public bool IsReadonly { get; set; }
    }
}
