/*
 * Drives a day-by-day schedule screen built as a carousel of day pages, each holding the
 * appointments and tasks the repository returns for its date. LoadData rebuilds three pages around
 * Date (previous, current and next day) and trims any extra pages, while ExtendCarousel adds a
 * page at an end when the user swipes to an edge, so the strip grows while browsing. PrepareLoad
 * runs once before the first load: it restores the employee filter from settings and then
 * subscribes to this object's own PropertyChanged. From then on, position changes, employee
 * changes and a CurrentSubsidiary change trigger extension, filtering or a forced reload, and
 * IsRunning serves as the busy flag that stops these from overlapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class HomeViewModel : ScreenViewModel
    {
        private DateTime? _date;
        private bool _isRunning;
        /// <summary>
        /// Counted into IsRunning: any positive value keeps the busy flag true even after
        /// _isRunning is cleared.
        /// </summary>
        private int _filters;
        private Appointment _selectedAppointment;
        private ScheduleTask _selectedTask;
        private Employee _selectedEmployee;
        /// <summary>
        /// Sentinel employee with Id 0 meaning "no filter"; SelectedEmployee falls back to it on
        /// null, and ApplyFilter treats Id 0 as showing every appointment.
        /// </summary>
        private readonly Employee _allEmployees;
        private bool _showExtraColumns;

        /// <summary>
        /// Set by PrepareLoad so the settings restore and the PropertyChanged subscription happen
        /// once per instance.
        /// </summary>
        protected bool IsInitialized { get; set; }

        private int _carouselPosition;

        public HomeViewModel(DateTime? date)
        {
            LoadDataCommand = new Command(async () => await LoadData());
            ExtendCarouselCommand = new Command(async () => await ExtendCarousel());
            // Always passes the schedule screen type and the current Date, whatever string the
            // command receives.
            ToggleHomeScreenCommand = new Command<string>(type =>
            {
                IsRunning = true;
                ApplicationService.ToggleHomeScreen(ApplicationService.HomeScreenTypeSchedule, Date);
                IsRunning = false;
            });
            OpenViewOptionsCommand = new Command(async () => await OpenViewOptions());
            RefreshDataCommand = new Command(async () => await LoadData(true));
            AddItemCommand = new Command(AddItem);
            Appointments =
                new System.Collections.ObjectModel.ObservableCollection<AppointmentViewModel>();
            AllAppointments = new List<AppointmentViewModel>();
            ShowAppointmentsCommand = new Command(() => { Mode = HomeViewTabMode.ShowAppointments; });
            ShowTasksCommand = new Command(() => { Mode = HomeViewTabMode.ShowTasks; });
            _allEmployees = new Employee() {Id = 0, Name = Labels.AllEmployees};
            _selectedEmployee = _allEmployees;
            // LoadData writes into indexes 0 to 2 with UpdateFrom instead of replacing items, so
            // these three placeholders must exist before the first load.
            CarouselItems = new System.Collections.ObjectModel.ObservableCollection<CarouselViewModel>(new[]
                {new CarouselViewModel(this), new CarouselViewModel(this), new CarouselViewModel(this)});

            // Enum.Parse expects the stored text to be a HomeViewTabMode member name. Assigning
            // Mode also writes the value straight back to settings.
            var mode = ApplicationService.GetSetting("HomeViewTabMode");
            Mode = string.IsNullOrEmpty(mode) ? HomeViewTabMode.ShowAppointments :
                (HomeViewTabMode) Enum.Parse(typeof(HomeViewTabMode), mode);

            // No load starts here: the PropertyChanged handler is only attached later in
            // PrepareLoad, so these early notifications reach no internal reaction.
            Date = date ?? DateTime.Today;
        }

        /// <summary>
        /// The constructor always assigns Mode, so ShowBoth is in effect only when it was the
        /// stored setting.
        /// </summary>
        private HomeViewTabMode _mode = HomeViewTabMode.ShowBoth;

        public int CarouselPosition
        {
            get => _carouselPosition;
            set
            {
                _carouselPosition = value;
                InvokePropertyChanged(nameof(CarouselPosition));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<CarouselViewModel> CarouselItems { get; }

        public DateTime? Date
        {
            get => _date;
            set
            {
                _date = value;
                InvokePropertyChanged(nameof(Date));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<AppointmentViewModel> Appointments { get; }
        protected IList<AppointmentViewModel> AllAppointments;

        public ICommand LoadDataCommand { get; }
        public ICommand ExtendCarouselCommand { get; }
        public ICommand ToggleHomeScreenCommand { get; }
        public ICommand RefreshDataCommand { get; }
        public ICommand AddItemCommand { get; }
        public ICommand OpenViewOptionsCommand { get; }

        public ICommand ShowAppointmentsCommand { get; protected set; }
        public ICommand ShowTasksCommand { get; protected set; }

        public Employee SelectedEmployee
        {
            get => _selectedEmployee;
            set
            {
                // Null becomes the all-employees sentinel. The choice is saved as "*all*" for Id
                // 0, as "*current*" when it matches the signed-in user's employee, or otherwise by
                // name. PrepareLoad reads these same keys back.
                _selectedEmployee = value ?? _allEmployees;
                if (_selectedEmployee.Id == 0) { ApplicationService.SaveSetting("SelectedEmployee", "*all*"); }
                else if (_selectedEmployee.Id == ApplicationService.User?.Employee?.Id)
                {
                    ApplicationService.SaveSetting("SelectedEmployee", "*current*");
                }
                else { ApplicationService.SaveSetting("SelectedEmployee", _selectedEmployee.Name); }

                InvokePropertyChanged(nameof(SelectedEmployee));
            }
        }

        public bool IsRunning
        {
            // Reads true while a load or extension runs or while _filters is positive, so the
            // handlers that check it stay idle in either case.
            get => _isRunning || _filters > 0;
            set
            {
                _isRunning = value;
                InvokePropertyChanged(nameof(IsRunning));
            }
        }

        public Appointment SelectedAppointment
        {
            get => _selectedAppointment;
            set
            {
                _selectedAppointment = value;
                InvokePropertyChanged(nameof(SelectedAppointment));
            }
        }

        public ScheduleTask SelectedTask
        {
            get => _selectedTask;
            set
            {
                _selectedTask = value;
                InvokePropertyChanged(nameof(SelectedTask));
            }
        }

        public HomeViewTabMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                InvokePropertyChanged(nameof(Mode));
                InvokePropertyChanged(nameof(IsAppointmentMode));
                InvokePropertyChanged(nameof(IsTaskMode));
                ApplicationService.SaveSetting("HomeViewTabMode", Mode.ToString());
            }
        }

        /// <summary>
        /// ShowBoth counts as both appointment mode and task mode.
        /// </summary>
        public bool IsAppointmentMode =>
            Mode == HomeViewTabMode.ShowAppointments || Mode == HomeViewTabMode.ShowBoth;

        public bool IsTaskMode =>
            Mode == HomeViewTabMode.ShowTasks || Mode == HomeViewTabMode.ShowBoth;
        
        /// <summary>
        /// Only ShowAppointments opens the appointment editor, preset to 09:00 on the selected day.
        /// Every other mode, including ShowBoth, opens the task editor for Date.
        /// </summary>
        private void AddItem()
        {
            if (Date == null) return;
            if (Mode == HomeViewTabMode.ShowAppointments)
            {
                ApplicationService.AddPage(new EditAppointmentScreen(Date.Value.Date.AddHours(9)));
            } else { ApplicationService.AddPage(new EditTaskScreen(Date.Value)); }
        }
        /// <summary>
        /// The all-employees sentinel is inserted into a copy of Employees, and the names are then
        /// sorted, so its place in the sheet follows its label. A dismissed sheet (null) or Cancel
        /// changes nothing. With duplicate names, the first matching entry in the copied list wins.
        /// </summary>
        public async Task OpenViewOptions()
        {
            var employees = Employees.ToList();
            employees.Insert(0, _allEmployees);
            var actionSheetResult = await Application.Current.MainPage.DisplayActionSheet(Labels.View, Labels.Cancel,
                null, employees.OrderBy(x => x.Name).Select(x => x.Name).ToArray());
            if (actionSheetResult == null || actionSheetResult == Labels.Cancel) return;
            SelectedEmployee = employees.First(x => x.Name == actionSheetResult);
        }


        public bool ShowExtraColumns
        {
            get => _showExtraColumns;
            set
            {
                _showExtraColumns = value;
                InvokePropertyChanged(nameof(ShowExtraColumns));
            }
        }

        /// <summary>
        /// Event handlers must return void, so this async void method only forwards to the
        /// awaitable OnPropertyChanged.
        /// </summary>
        private async void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await OnPropertyChanged(sender, e);
        }

        private async Task OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // LoadData and ExtendCarousel set CarouselPosition themselves while IsRunning is
                // true, so the check keeps their own position changes from re-entering
                // ExtendCarousel.
                case nameof(CarouselPosition):
                    if (IsRunning) return;
                    await ExtendCarousel();
                    return;
                case "CurrentSubsidiary":
                    // Runs a forced reload on the main thread, because it changes collections the
                    // UI is bound to.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => { await LoadData(true); });
                    return;
                case nameof(SelectedEmployee):
                    ApplyFilter();
                    return;
            }
        }

        /// <summary>
        /// Rebuilds the visible list from AllAppointments. An appointment is kept when the filter
        /// is the sentinel, when its Employees is null, or when any of its employees has the
        /// selected Id. For example, with filter Id 5, employees {3, 5} stay and {3} is skipped.
        /// </summary>
        protected void ApplyFilter()
        {
            if (AllAppointments == null || Appointments == null) return;
            Appointments.Clear();
            foreach (var appointment in AllAppointments)
            {
                if (SelectedEmployee != null && SelectedEmployee.Id != 0 && appointment.Employees != null &&
                    appointment.Employees.All(x => x.Id != SelectedEmployee.Id)) continue;
                Appointments.Add(appointment);
            }
        }

        /// <summary>
        /// The first call performs the initial load. After that, a pending change flag in
        /// ApplicationService forces a reload, and the flag is cleared only once that reload
        /// finishes.
        /// </summary>
        public async Task RefreshDataIfChanged()
        {
            if (!IsInitialized) { await LoadData(); }

            if (!ApplicationService.DataHasChanged) return;
            await LoadData(true);
            ApplicationService.DataHasChanged = false;
        }

        protected async Task PrepareLoad()
        {
            if (IsInitialized) return;
            // The pickers are awaited before the stored employee name is matched against
            // Employees.
            await InitializePickers(false);
            var selectedEmployee = ApplicationService.GetSetting("SelectedEmployee");
            switch (selectedEmployee)
            {
                case "*all*":
                    SelectedEmployee = _allEmployees;
                    break;
                case "*current*":
                    SelectedEmployee = ApplicationService.User?.Employee ?? _allEmployees;
                    break;
                default:
                    // DefaultIfEmpty supplies the sentinel only when Employees is empty. An
                    // unmatched name yields null, which the setter also turns into the sentinel.
                    SelectedEmployee =
                        Employees.DefaultIfEmpty(_allEmployees)
                            .FirstOrDefault(x => x.Name == selectedEmployee);
                    break;
            }

            // Subscribing after the restore keeps it from triggering ApplyFilter. Setting
            // IsInitialized afterwards keeps the handler from being attached twice.
            PropertyChanged += HandlePropertyChanged;

            IsInitialized = true;
        }

        /// <summary>
        /// Date follows the page now in view. At the last index the next day is appended. At index
        /// 0 the previous day is inserted and the position moves to 1, so the same page stays on
        /// screen. For example, at position 2 of 3 pages, a fourth page for Date plus one day is
        /// added.
        /// </summary>
        public async Task ExtendCarousel()
        {
            if (IsRunning) return;
            IsRunning = true;
            var view = CarouselItems[_carouselPosition];
            Date = view.Date;
            if (!_date.HasValue) return;
            if (_carouselPosition == CarouselItems.Count - 1)
            {
                CarouselItems.Add(await GetCarouselItem(_date.Value.AddDays(1)));
            }
            else if (_carouselPosition == 0)
            {
                CarouselItems.Insert(0, await GetCarouselItem(_date.Value.AddDays(-1)));
                CarouselPosition = 1;
            }

            IsRunning = false;
        }

        /// <summary>
        /// Skips the reload when the page in view already shows Date, unless refresh is set.
        /// Otherwise it resets to position 1 and fills pages 0, 1 and 2 with Date minus one day,
        /// Date, and Date plus one day. Finally it removes every page past index 2, including those
        /// added by ExtendCarousel.
        /// </summary>
        public virtual async Task LoadData(bool refresh = false)
        {
            if (IsRunning) return;
            await PrepareLoad();
            var view = CarouselItems[_carouselPosition];
            if (view.Date == _date && !refresh) return;
            if (!_date.HasValue) return;
            IsRunning = true;
            CarouselPosition = 1;

            for (var i = 0; i <= 2; i++)
            {
                // The freshly fetched item serves only as a data source: its content is copied
                // into the bound page and the item is then disposed.
                using (var item = await GetCarouselItem(_date.Value.AddDays(i - 1)))
                {
                    CarouselItems[i].UpdateFrom(item);
                }
            }

            while (CarouselItems.Count > 3)
                CarouselItems.RemoveAt(3);
            IsRunning = false;
        }

        /// <summary>
        /// Appointments and then tasks are fetched one after the other for the given date, and both
        /// go into a new page that references this view model.
        /// </summary>
        private async Task<CarouselViewModel> GetCarouselItem(DateTime date)
        {
            System.Diagnostics.Debug.WriteLine($"Loading Carousel: {date:dd.MM.yyyy}");
            var appointments = await ApplicationService.Repository.GetAppointments(date);
            var tasks = await ApplicationService.Repository.GetTasks(date);
            return new CarouselViewModel(date, appointments, tasks, this);
        }
    }
}
