/*
 * Backs the calendar tab of the home screen, loading appointments for whatever date range the
 * calendar currently shows. VisibleDatesChanged records the first and last visible dates and
 * triggers ReloadSchedule, which keeps the inherited Date aligned with the first date. It then
 * loads, filters and colours appointments before handing them to the inherited ApplyFilter. The
 * day or week layout is read from a stored setting at construction and written back on every
 * change. Tapping a cell opens either the tapped appointment or, if editing is allowed, a new
 * appointment at that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Xamarin.Forms;
using Syncfusion.SfSchedule.XForms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class ScheduleViewModel : HomeViewModel
    {
        private ScheduleView _scheduleView;

        public ICommand CellTappedCommand { get; set; }

        public ICommand VisibleDatesChangedCommand { get; }

        public ICommand DisplayWeekCommand { get; }

        public ICommand DisplayDayCommand { get; }

        public ScheduleViewModel(DateTime? date)
            : base(date)
        {
            // Both tab commands pass Date back to the home screen, which ReloadSchedule keeps
            // equal to the first visible calendar date.
            ShowAppointmentsCommand =
                new Command(() => ApplicationService.ReturnToHomeScreen(HomeViewTabMode.ShowAppointments, Date));
            ShowTasksCommand = new Command(() => ApplicationService.ReturnToHomeScreen(HomeViewTabMode.ShowTasks, Date));
            CellTappedCommand = new Command<CellTappedEventArgs>(CellTapped);
            VisibleDatesChangedCommand = new Command<VisibleDatesChangedEventArgs>(VisibleDatesChanged);
            
            // The stored value is parsed as an enum name; a missing or empty setting falls back to
            // week view, and assigning the property saves it again.
            var viewMode = ApplicationService.GetSetting("ScheduleView");
            ScheduleView = string.IsNullOrEmpty(viewMode) ? ScheduleView.WeekView : (ScheduleView)Enum.Parse(typeof(ScheduleView), viewMode);

            DisplayWeekCommand = new Command(() => ScheduleView = ScheduleView.WeekView);
            DisplayDayCommand = new Command(() => ScheduleView = ScheduleView.DayView);

            Mode = HomeViewTabMode.ShowAppointments;

        }

        /// <summary>
        /// A reload happens only when forced or when ApplicationService reports changed data;
        /// otherwise existing appointments stay.
        /// </summary>
        public override async Task LoadData(bool refresh = false)
        {
            await PrepareLoad();

            if (refresh || ApplicationService.DataHasChanged)
            {
                await ReloadSchedule();
            }
        }

        /// <summary>
        /// Anything tapped that is not an AppointmentViewModel, including an empty cell, is treated
        /// as a request to create an appointment at the tapped time.
        /// </summary>
        private void CellTapped(CellTappedEventArgs args)
        {
            AppointmentViewModel selectedAppointment = args.Appointment as AppointmentViewModel;
            if (selectedAppointment == null)
            {
                if(!CanEditAppointments)
                    return;

                ApplicationService.AddPage(new EditAppointmentScreen(args.Datetime));
            }
            else
                ApplicationService.AddPage(new SingleAppointmentScreen(selectedAppointment.Id));
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Bound to the calendar's event, so the range comes from the first and last entries of the
        /// visible dates.
        /// </summary>
        public async void VisibleDatesChanged(VisibleDatesChangedEventArgs args)
        {
            StartDate = args.visibleDates.First();
            EndDate = args.visibleDates.Last();
            await ReloadSchedule();
        }

        private async Task ReloadSchedule()
        {
            // StartDate is the default DateTime, year 1, until the first visible-dates event
            // arrives, so this guard skips loading before any range is known.
            var firstDate = StartDate;
            if (firstDate.Year < 2010)
                return;

            if (this.Date != firstDate)
                this.Date = firstDate;

            var lastDate = this.EndDate;
            IList<Appointment> appointments = await ApplicationService.Repository.GetAppointments(firstDate, lastDate);
            if (appointments == null)
            {
                AllAppointments = new List<AppointmentViewModel>();
                return;
            }
            // Appointments flagged as in the bin or in the tray are dropped before display.
            AllAppointments = appointments
                .Where(x => !(x.IsInBin || x.IsInTray))
                .Select(x => new AppointmentViewModel(x)).ToList();

            foreach (var appointment in AllAppointments)
            {
                // Colours are chosen by employee id, so each employee's appointments share one
                // colour; appointments without an employee use index 0.
                appointment.Color = appointment.Employee != null
                    ? ColorService.GetColorByIndex(appointment.Employee.Id)
                    : ColorService.GetColorByIndex(0);
            }

            ApplyFilter();
        }

        /// <summary>
        /// Setting the view also refreshes the IsDayView and IsWeekView bindings and persists the
        /// choice for the next construction.
        /// </summary>
        public ScheduleView ScheduleView
        {
            get => _scheduleView;
            set
            {
                _scheduleView = value;
                InvokePropertyChanged("ScheduleView");
                InvokePropertyChanged("IsDayView");
                InvokePropertyChanged("IsWeekView");
                ApplicationService.SaveSetting("ScheduleView", _scheduleView.ToString());
            }
        }

        public bool IsDayView => _scheduleView == ScheduleView.DayView;

        public bool IsWeekView => _scheduleView == ScheduleView.WeekView;
    }
}
