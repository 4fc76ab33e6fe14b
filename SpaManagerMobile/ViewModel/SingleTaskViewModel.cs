/*
 * Drives the screen that shows, edits, completes and deletes one schedule task, either an existing
 * one loaded by id or a new one for a date. The constructors only build commands, so LoadData must
 * run before anything that touches Task. LoadData fills the pickers, wraps the data in a
 * TaskViewModel and subscribes to its change events. OnTaskPropertyChanged mirrors the task's
 * customer into Customer and, when SaveOnDone is set, saves as soon as IsDone changes. Save and
 * DeleteTask set ApplicationService.DataHasChanged before closing the page, so earlier screens can
 * reload.
 */
#region Using

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Xamarin.Forms;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Customer = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts.Customer;
using Employee = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources.Employee;
using Task = System.Threading.Tasks.Task;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

#endregion

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class SingleTaskViewModel : ScreenViewModel
    {
        #region Members

        /// <summary>
        /// Zero means a new task is created in LoadData instead of one being fetched from the
        /// repository.
        /// </summary>
        private readonly int _taskId;
        /// <summary>
        /// Set only by the date constructor and used as the Date of a new task; otherwise it keeps
        /// default(DateTime).
        /// </summary>
        private readonly DateTime _date;
        private TaskViewModel _task;
        private CustomerViewModel _customer;
        private bool _saveOnDone;
        /// <summary>
        /// _isLoaded turns true only at the end of a successful LoadData and gates the save-on-done
        /// behaviour.
        /// </summary>
        private bool _isLoaded, _canDelete, _canEdit;

        #endregion

        #region Commands

        public ICommand SaveCommand { get; private set; }
        public ICommand ToggleIsDoneCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand SearchCustomerCommand { get; private set; }
        public ICommand AddCustomerCommand { get; private set; }
        public ICommand RemoveEmployeeCommand { get; private set; }
        public ICommand SearchEmployeeCommand { get; private set; }
        public ICommand BackButtonCommand { get; private set; }
        public ICommand DeleteTaskCommand { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// With the default id 0 this opens a new task, but CanEdit and CanDelete stay false,
        /// because LoadData sets them only for fetched tasks.
        /// </summary>
        public SingleTaskViewModel(int taskId = 0)
        {
            _taskId = taskId;
            Initialize();
        }

        /// <summary>
        /// _taskId stays 0, so LoadData creates a new task on this date, and both edit and delete
        /// are enabled up front.
        /// </summary>
        public SingleTaskViewModel(DateTime date)
        {
            _date = date;
            CanEdit = CanDelete = true;
            Initialize();
        }

        private void Initialize()
        {
            SaveCommand =
                new Command(async () => await Save());
            DeleteTaskCommand =
                new Command(DeleteTask);

            ToggleIsDoneCommand =
                new Command(ToggleIsDone);

            RefreshCommand =
                new Command(async () =>
                {
                    await LoadData();
                });

            SearchCustomerCommand =
                new Command(SearchCustomer);

            // Uses ReturnCustomer as its callback, the same one SearchCustomer uses, so a newly
            // created customer is attached to the task the same way as a found one.
            AddCustomerCommand =
                new Command(() => ApplicationService.AddPage(new EditCustomerDetailsScreen(ReturnCustomer)));

            RemoveEmployeeCommand =
                new Command(RemoveEmployee);

            SearchEmployeeCommand =
                new Command(SearchEmployee);

            BackButtonCommand =
                new Command(HandleBackButton);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each assigned TaskViewModel gets OnTaskPropertyChanged attached. Title and EditTitle are
        /// raised as well, since both depend on Task.
        /// </summary>
        public TaskViewModel Task
        {
            get => _task;
            private set
            {
                _task = value;
                _task.PropertyChanged += OnTaskPropertyChanged;
                InvokePropertyChanged();
                InvokePropertyChanged("Title");
                InvokePropertyChanged("EditTitle");
            }
        }

        public CustomerViewModel Customer
        {
            get => _customer;
            private set
            {
                _customer = value;
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// Returns a generic label before loading and a new-task label for Id 0. Otherwise it shows
        /// the due date as a two-digit day, two-digit month and four-digit year.
        /// </summary>
        public string Title
        {
            get
            {
                if (Task == null)
                {
                    return "Aufgabe";
                }
                else if (Task.Id == 0)
                {
                    return string.Format("Neue Aufgabe", Task.Date);
                }
                else
                {
                    return string.Format("Aufgabe am {0:dd.MM.yyyy}", Task.DateDue);
                }
            }
        }
        
        public string EditTitle
        {
            get
            {
                if (Task == null)
                {
                    return "Aufgabe";
                }
                else if (Task.Id == 0)
                {
                    return string.Format("Neue Aufgabe", Task.Date);
                }
                else
                {
                    return "Aufgabe bearbeiten";
                }
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                _canEdit = value;
                InvokePropertyChanged();
            }
        }

        public bool CanDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// A read-only task only gets an alert. Otherwise the user must confirm, and the page
        /// closes only if the repository reports success; a false result leaves the page open with
        /// nothing flagged as changed.
        /// </summary>
        private async void DeleteTask()
        {
            if (_task.IsReadonly)
            {
                await ApplicationService.Alert(Labels.Delete,
                        Messages.TaskIsReadonly);
                return;
            }

            if (!await ApplicationService.Confirm(Labels.Delete,
                    Messages.ConfirmTaskDelete)) return;

            var repository = ApplicationService.Repository;
            bool result = await repository.DeleteTask(Task.Id);
            if (!result) return;
            ApplicationService.DataHasChanged = true;
            ApplicationService.CloseCurrentPage();
        }

        /// <summary>
        /// The check HasChanges != true also covers a null Task, which closes the page directly.
        /// Yes saves, and Save closes the page itself. No discards the edits and closes. Cancel or
        /// dismissing the sheet matches neither answer, so the page stays open.
        /// </summary>
        public async void HandleBackButton()
        {
            if (Task?.HasChanges != true)
            {
                ApplicationService.CloseCurrentPage();
                return;
            }
            string answer = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(Messages.SaveChanges, Net.Cysavo.SpaManager.Mobile.App.Resources.Labels.Cancel, null, Labels.Yes, Labels.No);
            if (answer == Labels.Yes)
                await Save();
            else if (answer == Labels.No)
                ApplicationService.CloseCurrentPage();
        }

        /// <summary>
        /// When true, every IsDone change after loading saves the task and closes the page at once.
        /// </summary>
        public bool SaveOnDone
        {
            get => _saveOnDone;
            set
            {
                _saveOnDone = value;
                InvokePropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A resulting "IsDone" change notification from the task view model is what
        /// OnTaskPropertyChanged reacts to.
        /// </summary>
        public void ToggleIsDone()
        {
            Task.IsDone = !Task.IsDone;
        }

        /// <summary>
        /// Writes only when there are changes, but closes the page in both cases.
        /// </summary>
        private async Task Save()
        {
            if (Task.HasChanges)
            {
                var repository = ApplicationService.Repository;
                await repository.SaveTask(Task.ReturnDataItem());
                ApplicationService.DataHasChanged = true;
            }
            ApplicationService.CloseCurrentPage();
        }

        public async Task LoadData()
        {
            // Runs first so that the Customers and Employees lists exist before ResolveReferences
            // adds to them.
            await InitializePickers(false);
            ScheduleTask data;
            if (_taskId == 0)
            {
                data = new ScheduleTask
                {
                    Date = _date
                };
            }
            else
            {
                data = await ApplicationService.Repository
                    .GetTask(_taskId);
                // If the repository returns no task, nothing else changes: Task keeps its old
                // value and _isLoaded stays false.
                if (data == null) return;
                CanEdit = data.UserCanEdit;
                CanDelete = data.UserCanDelete;
            }
            Task = new TaskViewModel(data);
            // With no customer on the task, Customer keeps whatever value it had before.
            if (Task.Customer != null)
            {
                Customer = new CustomerViewModel(Task.Customer);
            }
            ResolveReferences();
            _isLoaded = true;
        }

        /// <summary>
        /// Handles "Customer" by rebuilding the wrapper, or clearing it when the customer is null.
        /// Handles "IsDone" by saving only after loading has finished and only when SaveOnDone is
        /// set. All other property names are ignored.
        /// </summary>
        private async void OnTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as TaskViewModel;
            if (model == null) return;

            switch (e.PropertyName)
            {
                case "Customer":
                    Customer = model.Customer != null ? new CustomerViewModel(model.Customer) : null;
                    break;
                case "IsDone":
                    if (_isLoaded && _saveOnDone)
                    {
                        await Save();
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes sure the task's current customer and employee appear in the picker lists even when
        /// the loaded lists lack them, so the pickers can show the selection.
        /// </summary>
        private void ResolveReferences()
        {
            if (Task.Customer != null
                && !Customers.Contains(Task.Customer))
            {
                Customers.Add(Task.Customer);
            }
            if (Task.Employee != null
                && !Employees.Contains(Task.Employee))
            {
                Employees.Add(Task.Employee);
            }
        }

        public void SearchCustomer()
        {
            // Navigate to search form, add action as call back.
            ApplicationService.AddPage(
                new SearchCustomersScreen(ReturnCustomer));
        }

        /// <summary>
        /// A null customer is ignored. The customer is added to the picker list before it is
        /// assigned to the task, and Customer is then rebuilt from it.
        /// </summary>
        private void ReturnCustomer(Customer customer)
        {
            if (customer == null) return;
            if (!Customers.Contains(customer))
            {
                Customers.Add(customer);
            }
            _task.Customer = customer;
            Customer = new CustomerViewModel(customer);
        }

        /// <summary>
        /// Unlike ReturnCustomer, this callback assigns whatever it receives to the task and does
        /// not add it to Employees.
        /// </summary>
        public void SearchEmployee()
        {
            // Navigate to search form, add action as call back.
            ApplicationService.AddPage(new SearchEmployeesScreen(
                x => { _task.Employee = x; }));
        }

        public void RemoveEmployee()
        {
            _task.Employee = null;
        }

        #endregion
    }
}
