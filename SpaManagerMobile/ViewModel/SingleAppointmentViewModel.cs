/*
 * Backs the screen for viewing, creating and editing a single appointment. The constructor only
 * stores the id and optional date and wires the commands. LoadData must run before the other
 * members: it builds the AppointmentViewModel, the Customer view model and the SelectedEmployees
 * rows, then calls ResolveReferences so the picker lists contain what the appointment points to.
 * The user edits employees as SelectedEmployeeViewModel rows, and Save copies the filled, distinct
 * ones back into Appointment.Employees, validates them, and sends the data item to the repository.
 * Search commands push selection screens whose callbacks write the picked item into the
 * appointment or into a row, while delete, cancel and any save that writes changes set
 * ApplicationService.DataHasChanged before closing the page.
 */
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using System.Diagnostics;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Net.Cysavo.SpaManager.Mobile.Shared.Repository;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class SingleAppointmentViewModel : ScreenViewModel
    {
        #region Fields

        /// <summary>
        /// Zero means LoadData creates a new appointment instead of reading one from the
        /// repository.
        /// </summary>
        private readonly int _appointmentId;
        /// <summary>
        /// Optional start moment for a new appointment; it is ignored when an appointment id is
        /// given.
        /// </summary>
        private readonly DateTime? _date;
        private AppointmentViewModel _appointment;
        private CustomerViewModel _customer;
        /// <summary>
        /// Set by the CollectionChanged handler attached at the end of LoadData; together with
        /// Appointment.HasChanges it decides whether the back button asks to save.
        /// </summary>
        private bool _employeesChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        public SingleAppointmentViewModel(int appointmentId = 0, DateTime? date = null)
        {
            _appointmentId = appointmentId;
            _date = date;


            //Initialize commands            
            SaveCommand = new Command(async () => await Save());
            // Permissions default to true until LoadData reads them from a loaded appointment; a
            // new appointment keeps these values, and CanEditMemo stays false.
            CanCancel = true;
            CanEdit = true;
            CanDelete = true;
            DeleteAppointmentCommand = new Command(DeleteAppointment);
            CancelAppointmentCommand = new Command(CancelAppointment);
            EditAppointmentCommand = new Command(EditAppointment);
            CreateCustomerCommand = new Command(CreateCustomer);
            SearchCustomerCommand = new Command(SearchCustomer);
            SearchMainTreatmentCommand = new Command(SearchMainTreatment);
            AddDeviceCommand = new Command(AddDevice);
            ToggleAddedTimeCommand = new Command(ToggleAddedTime);
            AddAdditionalTreatmentCommand = new Command(AddAdditionalTreatment);
            // Row commands take the row view model as the command parameter, so the bound row
            // identifies which treatment or employee entry is acted on.
            RemoveAdditionalTreatmentCommand = new Command<AdditionalTreatmentViewModel>(RemoveAdditionalTreatment);
            SearchAdditionalTreatmentCommand = new Command<AdditionalTreatmentViewModel>(SearchAdditionalTreatment);
            AddEmployeeCommand = new Command(AddEmployee);
            RemoveEmployeeCommand = new Command<SelectedEmployeeViewModel>(RemoveEmployee);
            SearchEmployeeCommand = new Command<SelectedEmployeeViewModel>(SearchEmployee);
            // Rebuilds Appointment and SelectedEmployees, re-reading the appointment from the
            // repository when an id was given.
            RefreshCommand = new Command(async () =>
            {
                await LoadData();
            });
            BackButtonCommand = new Command(OnBackButtonClicked);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens SearchCustomersPage
        /// </summary>
        public ICommand SearchCustomerCommand { get; }

        /// <summary>
        /// Opens SearchTreatmentsScreen for main treatment
        /// </summary>
        public ICommand SearchMainTreatmentCommand { get; }

        /// <summary>
        /// Saves Appointment
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Command to add new employee
        /// </summary>
        public ICommand AddEmployeeCommand { get; }

        /// <summary>
        /// Command to remove selected employee
        /// </summary>
        public ICommand RemoveEmployeeCommand { get; }

        /// <summary>
        /// Command to search for employee
        /// </summary>
        public ICommand SearchEmployeeCommand { get; }

        /// <summary>
        /// Adds device to device list
        /// </summary>
        public ICommand AddDeviceCommand { get; }

        /// <summary>
        /// Deletes the appointment
        /// </summary>
        public ICommand DeleteAppointmentCommand { get; protected set; }

        /// <summary>
        /// Cancels the appointment with a selected cancellation reason
        /// </summary>
        public ICommand CancelAppointmentCommand { get; protected set; }

        /// <summary>
        /// Navigates to new customer page
        /// </summary>
        public ICommand CreateCustomerCommand { get; }

        /// <summary>
        /// Flips ShowAddedTime on the appointment; it does nothing before LoadData has set the
        /// appointment.
        /// </summary>
        public ICommand ToggleAddedTimeCommand { get; }

        /// <summary>
        /// Adds an additional treatment
        /// </summary>
        public ICommand AddAdditionalTreatmentCommand { get; }

        /// <summary>
        /// Opens a search treatment screen for an additional treatment
        /// </summary>
        public ICommand SearchAdditionalTreatmentCommand { get; }

        /// <summary>
        /// Removes an additional treatment
        /// </summary>
        public ICommand RemoveAdditionalTreatmentCommand { get; }

        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Runs OnBackButtonClicked, which asks whether to save when there are unsaved changes.
        /// </summary>
        public ICommand BackButtonCommand { get; }

        #endregion

        #region ViewModel interface

        /// <summary>
        /// Gets or sets AppointmentViewModel
        /// </summary>
        public AppointmentViewModel Appointment
        {
            get => _appointment;
            private set
            {
                _appointment = value;
                // The value must not be null, since the handler is attached to it directly; the
                // handler rebuilds Customer whenever the appointment's customer changes.
                _appointment.PropertyChanged += OnAppointmentPropertyChanged;

                // Title and EditTitle depend on Appointment.Id, so they are refreshed together
                // with the appointment.
                InvokePropertyChanged("Appointment");
                InvokePropertyChanged(nameof(Title));
                InvokePropertyChanged(nameof(EditTitle));
            }
        }

        /// <summary>
        /// Editable employee rows shown on screen; a row may hold a null Employee until one is
        /// picked. LoadData creates the collection and Save copies the rows into
        /// Appointment.Employees.
        /// </summary>
        public ObservableCollection<SelectedEmployeeViewModel> SelectedEmployees { get; set; }

        /// <summary>
        /// Gets View Model for the Customer referenced by appointment
        /// 
        /// </summary>
        public CustomerViewModel Customer
        {
            get => _customer;
            private set
            {
                _customer = value;
                InvokePropertyChanged(nameof(Customer));
            }
        }

        /// <summary>
        /// Gets the title for the edit process
        /// </summary>
        public string Title
        {
            get
            {
                // An Id of 0 marks an appointment that has not been saved yet.
                if (Appointment == null) return "Termin";
                return Appointment.Id == 0 ? "Neuer Termin" : "Termin";
            }
        }

        /// <summary>
        /// Gets the title for the edit process
        /// </summary>
        public string EditTitle
        {
            get
            {
                if (Appointment == null) return "Termin";
                if (Appointment.Id == 0)
                    return "Neuer Termin";
                return string.Format("Termin bearbeiten");
            }
        }


        private bool _canEdit;
        private bool _canDelete;


        /// <summary>
        /// Indicates whether current user can edit the appointment
        /// </summary>
        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                _canEdit = value;
                InvokePropertyChanged("CanEdit");
            }
        }

        /// <summary>
        /// Only set from a loaded appointment's UserCanEditMemo, so a new appointment leaves it
        /// false.
        /// </summary>
        private bool _canEditMemo;

        /// <summary>
        /// Indicates whether current user can edit the memo of the appointment
        /// </summary>
        public bool CanEditMemo
        {
            get => _canEditMemo;
            set
            {
                _canEditMemo = value;
                InvokePropertyChanged("CanEditMemo");
            }
        }

        private bool _canCancel;

        /// <summary>
        /// Indicates whether current user can cancel the appointment
        /// </summary>
        public bool CanCancel
        {
            get => _canCancel;
            set
            {
                _canCancel = value;
                InvokePropertyChanged("CanCancel");
            }
        }

        /// <summary>
        /// Indicates whether current user can delete the appointment
        /// </summary>
        public bool CanDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                InvokePropertyChanged("CanDelete");
            }
        }

        /// <summary>
        /// Declared async void so it can serve as a command handler; exceptions are not passed back
        /// to the caller.
        /// </summary>
        public async void OnBackButtonClicked()
        {
            //There are no changes.
            if (Appointment?.HasChanges != true && !_employeesChanged)
            {
                // No changed appointment fields and no employee row added or removed, so the page
                // closes without asking. A null Appointment counts as unchanged, because null !=
                // true holds.
                ApplicationService.CloseCurrentPage();
                return;
            }

            // Offers Cancel, Yes and No; Cancel or any other answer leaves the page open.
            string answer = await Application.Current.MainPage.DisplayActionSheet(Messages.SaveChanges, Labels.Cancel, null, Labels.Yes, Labels.No);
            if (answer == Labels.Yes)
            {
                // Save closes the page itself on success; after a validation or save failure the
                // page stays open.
                await Save();
            }
            else if (answer == Labels.No)
            {
                ApplicationService.CloseCurrentPage();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Asks for confirmation, deletes by id, and closes only when the repository reports
        /// success; a failed delete leaves the page open with no alert here.
        /// </summary>
        private async void DeleteAppointment()
        {

            // Read-only appointments cannot be deleted. This reads _appointment directly, so
            // LoadData must have run.
            if (this._appointment.IsReadonly)
            {
                await ApplicationService.Alert(Labels.Delete,
                 Messages.AppointmentIsReadonly);
                return;
            }

            bool answer = await ApplicationService.Confirm(Labels.Delete,
                 Messages.ConfirmAppointmentDelete);

            if (answer == false) return;

            IMobileRepository repository = ApplicationService.Repository;
            bool success = await repository.DeleteAppointment(this.Appointment.Id);

            if (success == false)
            {
                return;
            }

            // Same flag Save sets after a successful write.
            ApplicationService.DataHasChanged = true;
            ApplicationService.CloseCurrentPage();

        }

        /// <summary>
        /// Cancelling saves the same appointment with CancellationReason set; it does not delete
        /// it.
        /// </summary>
        private async void CancelAppointment()
        {

            if (this._appointment.IsReadonly)
            {
                await ApplicationService.Alert(Labels.Delete,
                 Messages.AppointmentIsReadonly);
                return;
            }

            // Reason names become the choice options, and the chosen name is mapped back with
            // First, so when two reasons share a name the first one wins.
            IList<CancellationReason> reasons = await ApplicationService.Repository.GetCancellationReasons();
            string[] options = reasons.Select(x => x.Name).ToArray();

            string selectedReason = await ApplicationService.Choose(Messages.SelectCancellationReason, options);
            // A null choice or the Cancel label means the user backed out.
            if (selectedReason == null || selectedReason == Labels.Cancel) return;

            Appointment.CancellationReason = reasons.First(x => x.Name == selectedReason);
            IMobileRepository repository = ApplicationService.Repository;
            ServiceResult<Appointment> result = await repository.SaveAppointment(Appointment.ReturnDataItem());
            // A null result ends silently and a failed one shows the service message; only success
            // closes the page.
            if (result == null)
            {
                return;
            }

            if (result.Success == false)
            {
                await ApplicationService.Alert(Messages.ErrorTitle, result.Message);
                return;
            }

            ApplicationService.DataHasChanged = true;
            ApplicationService.CloseCurrentPage();
        }

        /// <summary>
        /// Opens a separate edit screen for the same id instead of editing in place.
        /// </summary>
        private async void EditAppointment()
        {
            if (this._appointment.IsReadonly)
            {
                await ApplicationService.Alert(Labels.Edit,
                 Messages.AppointmentIsReadonly);
                return;
            }

            ApplicationService.AddPage(new EditAppointmentScreen(_appointment.Id));
        }

        private void ToggleAddedTime()
        {
            if (_appointment == null) return;
            _appointment.ShowAddedTime = !_appointment.ShowAddedTime;
        }

        private void AddDevice()
        {
            // Adds an empty device slot to be filled later; nothing happens if the appointment or
            // its device list is null.
            _appointment?.Devices?.Add(null);
        }

        //Opens the screen to create a new customer
        private void CreateCustomer()
        {
            // ReturnCustomer receives the created customer and assigns it to the appointment.
            ApplicationService.AddPage(new EditCustomerDetailsScreen(ReturnCustomer));
        }

        /// <summary>
        /// Validates and saves the appointment if it has changes, then closes the page.
        /// </summary>
        private async Task Save(bool forceSave = false)
        {
            // Rebuilds Appointment.Employees from the rows, skipping rows without an employee and
            // adding duplicates once: rows [A, null, A, B] give [A, B].
            Appointment.Employees.Clear();

            foreach (var selectedEmployee in SelectedEmployees)
            {
                if (selectedEmployee.Employee == null) continue;
                if (Appointment.Employees.Contains(selectedEmployee.Employee) == true) continue;
                Appointment.Employees.Add(selectedEmployee.Employee);
            }

            // forceSave is passed by the retry after the user chose to ignore a conflict.
            if (Appointment.HasChanges || forceSave)
            {
                // The date 1900-01-01 is treated as unset, alongside a missing start or end time.
                if (Appointment.StartTime == null ||
                    Appointment.EndTime == null ||
                    Appointment.Date == new DateTime(1900, 1, 1))
                {
                    await Application.Current.MainPage.DisplayAlert(Labels.SaveAppointment,
                        Messages.DateAndTimeRequired, Labels.Ok);
                    return;
                }

                // Duration must be at least 5, the unit LoadData uses with AddMinutes. A duration
                // of 4 is rejected and 5 passes.
                if (Appointment.Duration < 5)
                {
                    await Application.Current.MainPage.DisplayAlert(Labels.SaveAppointment,
                        Messages.MinimumDuration, Labels.Ok);
                    return;
                }

                // The single Employee field takes the first entry of the rebuilt list, or null
                // when the list is empty.
                Appointment.Employee =
                    Appointment.Employees.Count > 0 ? Appointment.Employees.First() : null;

                // At least one of employee or cabin must be set.
                if (Appointment.Employee == null && Appointment.Cabin == null)
                {
                    await Application.Current.MainPage.DisplayAlert(Labels.SaveAppointment,
                        Messages.CabinOrEmployeeRequired, Labels.Ok);
                    return;
                }

                IMobileRepository repository = ApplicationService.Repository;
                ServiceResult<Appointment> result = await repository.SaveAppointment(Appointment.ReturnDataItem());
                // A null result returns without closing the page or showing an alert.
                if (result == null)
                {
                    return;
                }

                if (result.Success == false)
                {
                    // The exception type name from the service result decides how the failure is
                    // reported.
                    switch (result.ExceptionType)
                    {
                        case "RotaConflictException":
                        case "RotaUndefinedException":
                        case "EmployeeConflictException":
                        case "CabinConflictException":
                            // These four conflicts can be overridden. {name} in the message
                            // template is replaced by result.Message, and if the user picks
                            // Ignore, the appointment marks that conflict as ignored and saves
                            // again with forceSave, which closes the page on success.
                            string message = ApplicationService.GetMessage(result.ExceptionType);
                            message = message.Replace("{name}", result.Message);
                            if (await ApplicationService.Confirm(Labels.SaveAppointment,
                                message, Labels.Ignore))
                            {
                                Appointment.Ignore(result.ExceptionType);
                                await Save(true);
                            }
                            return;
                        // A customer conflict cannot be ignored; only a fixed alert is shown.
                        case "CustomerConflictException":
                            await ApplicationService.Alert(Labels.SaveAppointment, Messages.CustomerConflict);
                            return;
                        // Any other type shows the service's own message.
                        default:
                            {
                                await ApplicationService.Alert(Labels.SaveAppointment, result.Message);
                                return;
                            }
                    }
                }

                //Appointment has been saved: tell ScheduleViewModel to update itself on showing
                ApplicationService.DataHasChanged = true;
            }

            // Reached when nothing changed or the save succeeded; both close the page.
            ApplicationService.CloseCurrentPage();
        }


        /// <summary>
        /// Loads the appointment or creates a new one
        /// </summary>
        public async Task LoadData()
        {
            // The pickers are filled before ResolveReferences adds the appointment's own entries
            // to them.
            await InitializePickers();

            Debug.Print($"Employees present: {Employees?.Count}");
            Debug.Print($"Customers present: {Customers?.Count}");

            Appointment data;

            // For a new appointment, a passed date supplies both the day and the start time, with
            // a default 15-minute slot: a 10:00 start gives an end of 10:15.
            if (_appointmentId == 0)
            {
                data = new Appointment();
                if (_date != null)
                {
                    data.Date = _date.Value.Date;
                    data.StartTime = _date;
                    data.Duration = 15;
                    data.EndTime = _date.Value.AddMinutes(15);
                }
            }
            else
            {
                // A missing appointment stops loading and leaves Appointment as it was (unset on
                // the first load). CanCancel follows the edit permission.
                data = await ApplicationService.Repository.GetAppointment(_appointmentId);
                if (data == null) return;
                CanEdit = data.UserCanEdit;
                CanEditMemo = data.UserCanEditMemo;
                CanCancel = data.UserCanEdit;
                CanDelete = data.UserCanDelete;
            }
            Appointment = new AppointmentViewModel(data);
            
            if (Appointment.Customer != null)
            {
                Customer = new CustomerViewModel(Appointment.Customer);
            }

            // A new collection is created on every load and announced before the rows are added.
            SelectedEmployees = new ObservableCollection<SelectedEmployeeViewModel>();
            InvokePropertyChanged(nameof(SelectedEmployees));
            foreach (Employee employee in Appointment.Employees)
            {

                SelectedEmployees.Add(new SelectedEmployeeViewModel(employee));
            }

            // A new appointment starts with one empty employee row to fill in.
            if (SelectedEmployees.Count == 0 && _appointmentId == 0)
            {
                AddEmployee();
            }

            // The flag is reset and the handler attached only after the initial rows are added, so
            // loading itself does not count as an employee change.
            _employeesChanged = false;
            SelectedEmployees.CollectionChanged += (object obj, NotifyCollectionChangedEventArgs e) =>
            {
                _employeesChanged = true;
            };


            ResolveReferences();
        }

        /// <summary>
        /// Rebuilds Customer when the appointment's Customer property changes, for example after
        /// ReturnCustomer assigns a picked customer.
        /// </summary>
        private void OnAppointmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Ignore events from children
            if (!(sender is AppointmentViewModel appointment)) return;

            if (e.PropertyName != "Customer") return;

            Customer = (appointment.Customer == null ? null : new CustomerViewModel(appointment.Customer));
        }

        /// <summary>
        /// Adds each entity the appointment refers to into its list when it is missing, so every
        /// list contains the values the appointment currently uses.
        /// </summary>
        private void ResolveReferences()
        {

            if (Appointment.Customer != null && Customers.Contains(Appointment.Customer) == false)
            {
                Customers.Add(Appointment.Customer);
            }

            if (Appointment.MainTreatment != null && Treatments.Contains(Appointment.MainTreatment) == false)
            {
                Treatments.Add(Appointment.MainTreatment);
            }

            if (Appointment.Employee != null && Employees.Contains(Appointment.Employee) == false)
            {
                Employees.Add(Appointment.Employee);
            }

            if (Appointment.Cabin != null && Cabins.Contains(Appointment.Cabin) == false)
            {
                Cabins.Add(Appointment.Cabin);
            }

            foreach (Employee e in Appointment.Employees)
            {
                if (Employees.Contains(e) == false)
                {
                    Employees.Add(e);
                }
            }
        }

        /// <summary>
        /// Shows a warning alert when the appointment has unsaved changes; nothing is saved or
        /// discarded here.
        /// </summary>
        public async void OnClose()
        {
            if (_appointment.HasChanges)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                    "Termin wurde geändert",
                    "Wenn Sie jetzt zurück gehen, werden Ihre Änderungen nicht gespeichert.",
                    "OK", "Abbrechen");
            }
        }

        public void SearchCustomer()
        {
            ApplicationService.AddPage(new SearchCustomersScreen(ReturnCustomer));
        }

        /// <summary>
        /// Ignores a null result and adds a new customer to Customers if it is absent. It then sets
        /// the customer on the appointment, and Customer is refreshed through
        /// OnAppointmentPropertyChanged.
        /// </summary>
        private void ReturnCustomer(Customer customer)
        {
            if (customer == null) return;
            if (!Customers.Contains(customer))
            {
                Customers.Add(customer);
            }
            _appointment.Customer = customer;
        }


        /// <summary>
        /// Opens Search treatments screen
        /// </summary>
        public void SearchMainTreatment()
        {
            // The callback writes the picked treatment straight into the appointment.
            ApplicationService.AddPage(new SearchTreatmentsScreen(x =>
            {
                Appointment.MainTreatment = x;
            }));
        }


        /// <summary>
        /// Opens Search employees screen
        /// </summary>
        public void OpenSearchEmployeesScreen()
        {
            // Sets the single Employee field, which Save later overwrites with the first filled
            // employee row.
            ApplicationService.AddPage(new SearchEmployeesScreen(x =>
            {
                Appointment.Employee = x;
            }));
        }



        /// <summary>
        /// Adds an empty row for SearchEmployee to fill.
        /// </summary>
        private void AddEmployee()
        {
            SelectedEmployees.Add(new SelectedEmployeeViewModel(null));
        }


        /// <summary>
        /// The callback writes the pick into the given row, not into Appointment.Employees; Save
        /// copies it there.
        /// </summary>
        public void SearchEmployee(SelectedEmployeeViewModel model)
        {
            ApplicationService.AddPage(new SearchEmployeesScreen(x =>
            {
                model.Employee = x;
            }));
        }

        /// <summary>
        /// Removing a row counts as an employee change for the back-button prompt.
        /// </summary>
        public void RemoveEmployee(SelectedEmployeeViewModel model)
        {
            SelectedEmployees.Remove(model);
        }


        /// <summary>
        /// Add additional treatment
        /// </summary>
        public void AddAdditionalTreatment()
        {
            // A new entry starts with quantity 1 and a link to the appointment's data item; its
            // treatment is chosen later through SearchAdditionalTreatment.
            var treatment = new AdditionalTreatment
            {
                Appointment = Appointment.GetDataItem(),
                Quantity = 1
            };
            Appointment.AdditionalTreatments.Add(new AdditionalTreatmentViewModel(treatment));
        }


        /// <summary>
        /// Opens search treatments screen for additional treatment
        /// </summary>
        public void SearchAdditionalTreatment(AdditionalTreatmentViewModel model)
        {
            ApplicationService.AddPage(new SearchTreatmentsScreen(x =>
            {
                model.Treatment = x;
            }));
        }

        /// <summary>
        /// Removes additional treatment from list
        /// </summary>
        public void RemoveAdditionalTreatment(AdditionalTreatmentViewModel model)
        {
            Appointment.AdditionalTreatments.Remove(model);
        }



        /// <summary>
        /// Preserves the state of the appointment.
        /// </summary>
        public void PreserveState()
        {
            // Does nothing before LoadData has set Appointment.
            Appointment?.PreserveState();
        }


        #endregion



    }
}
