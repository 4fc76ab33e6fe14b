using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources.Device;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    /// <summary>
    /// ViewModel for the screens that bind content and takes care of navigation, too
    /// </summary>
    public class ScreenViewModel : BaseViewModel
    {
        /// <summary>
        /// Anonymous login
        /// </summary>
        public ICommand OpenLoginScreenCommand { get; }

        /// <summary>
        /// User-password-login
        /// </summary>
        public ICommand OpenPasswordScreenCommand { get; }

        /// <summary>
        /// Information dialogs
        /// </summary>
        public ICommand OpenInfoScreenCommand { get; }

        /// <summary>
        /// Customer appointments
        /// </summary>
        public ICommand OpenAppointmentHistoryScreenCommand { get; }

        /// <summary>
        /// Customer details
        /// </summary>
        public ICommand OpenCustomerDetailsScreenCommand { get; }

        /// <summary>
        /// Editing customer diagnosis
        /// </summary>
        public ICommand OpenEditDiagnosisScreenCommand { get; }

        /// <summary>
        /// Viewing customer media
        /// </summary>
        public ICommand OpenPhotoDocumentationScreenCommand { get; }

        /// <summary>
        /// Viewing an appointment by id
        /// </summary>
        public ICommand OpenSingleAppointmentScreenCommand { get; }

        /// <summary>
        /// Creating or editing appointments
        /// </summary>
        public ICommand EditAppointmentCommand { get; protected set; }

        /// <summary>
        /// Viewing tasks by id
        /// </summary>
        public ICommand OpenSingleTaskScreenCommand { get; }

        /// <summary>
        /// Editing tasks
        /// </summary>
        public ICommand OpenEditTaskScreenCommand { get; }

        /// <summary>
        /// Editing customers
        /// </summary>
        public ICommand OpenEditCustomerDetailsScreenCommand { get; }

        /// <summary>
        /// Entity choices
        /// </summary>
        public ObservableCollection<Subsidiary> Subsidiaries { get; set; }
        public ObservableCollection<Employee> Employees { get; set; }
        public ObservableCollection<Customer> Customers { get; set; }
        public ObservableCollection<Treatment> Treatments { get; set; }
        public ObservableCollection<RetailProduct> Products { get; set; }
        public ObservableCollection<Device> Devices { get; set; }
        public ObservableCollection<Cabin> Cabins { get; set; }

        /// <summary>
        /// User permissions
        /// </summary>
        public bool CanEditAppointments => ApplicationService.CanEditAppointments;
        public bool CanEditTasks => ApplicationService.CanEditTasks;
        public bool CanEditCustomers => ApplicationService.CanEditCustomers;
        public bool CanReadCustomerAddresses => ApplicationService.CanReadCustomerAddresses;

        public bool HasSubsidiaries => Subsidiaries?.Any() == true;

        /// <summary>
        /// Global ViewModel for screen and navigation logic
        /// </summary>
        public ScreenViewModel()
        {
            // Command definitions
            OpenLoginScreenCommand = new Command(OpenLoginScreen);
            OpenPasswordScreenCommand = new Command(OpenPasswordScreen);
            OpenInfoScreenCommand = new Command(OpenInfoScreen);
            OpenAppointmentHistoryScreenCommand = new Command<int?>(OpenAppointmentHistoryScreen, CheckId);
            OpenCustomerDetailsScreenCommand = new Command<int?>(OpenCustomerDetailsScreen, CheckId);
            OpenEditCustomerDetailsScreenCommand = new Command<int?>(OpenEditCustomerDetailsScreen);
            OpenEditDiagnosisScreenCommand = new Command<int>(OpenEditDiagnosisScreen);
            OpenPhotoDocumentationScreenCommand = new Command<int>(OpenPhotoDocumentationScreen);
            OpenSingleAppointmentScreenCommand = new Command<int>(OpenSingleAppointmentScreen);
            EditAppointmentCommand = new Command<int?>(OpenEditAppointmentScreen);
            OpenSingleTaskScreenCommand = new Command<int>(OpenSingleTaskScreen);
            OpenEditTaskScreenCommand = new Command<int?>(OpenEditTaskScreen);

            // Initializing entity lists
            Customers = new ObservableCollection<Customer>();
            Treatments = new ObservableCollection<Treatment>();
            Products = new ObservableCollection<RetailProduct>();
            Employees = new ObservableCollection<Employee>();
            Devices = new ObservableCollection<Device>();
            Cabins = new ObservableCollection<Cabin>();
            Subsidiaries = new ObservableCollection<Subsidiary>();
        }

        /// <summary>
        /// Parameter check for screen navigation requiring ids
        /// </summary>
        private static bool CheckId(int? id)
        {
            return (id ?? 0) > 0;
        }

        /// <summary>
        /// Loads all the data the editing screen selectors need
        /// </summary>
        protected async Task InitializePickers(bool reload = false)
        {
            // Entities that do not change when subsidiaries to be displayed are switched since they are global ones from a central database
            if (!reload)
            {
                await InitializeCustomerCollection();
                await InitializeSubsidiaries();
            }

            // Entities local to the active subsidiary
            await InitializeEmployeePicker();
            await InitializeDevicePicker();
            await InitializeCabinPicker();
            await InitializeTreatmentCollection();
            await InitializeProductsCollection();
        }

        protected async Task InitializeCustomerCollection()
        {
            if (Customers == null)
            {
                return;
            }

            var customers = await ApplicationService.Repository.GetAllCustomers();
            Customers.Clear();
            if (customers != null)
            {
                foreach (var customer in customers)
                {
                    Customers.Add(customer);
                }
            }
        }

        protected async Task InitializeTreatmentCollection()
        {
            if (Treatments == null)
            {
                return;
            }

            var treatments = await ApplicationService.Repository.GetTreatments();
            Treatments.Clear();
            if (treatments != null)
            {
                foreach (var treatment in treatments)
                {
                    Treatments.Add(treatment);
                }
            }
        }

        protected async Task InitializeProductsCollection()
        {
            if (Products == null)
            {
                return;
            }

            var products = await ApplicationService.Repository.GetRetailProducts();
            Products.Clear();
            if (products != null)
            {
                foreach (var product in products)
                {
                    Products.Add(product);
                }
            }
        }

        protected async Task InitializeEmployeePicker()
        {
            if (Employees == null)
            {
                return;
            }

            var employees = await ApplicationService.Repository.GetEmployees();
            Employees.Clear();
            if (employees != null)
            {
                foreach (var employee in employees)
                {
                    Employees.Add(employee);
                }
            }
        }

        protected async Task InitializeDevicePicker()
        {
            if (Devices == null)
            {
                return;
            }

            var devices = await ApplicationService.Repository.GetDevices();
            Devices.Clear();
            if (devices != null)
            {
                foreach (var device in devices)
                {
                    Devices.Add(device);
                }
            }
        }

        protected async Task InitializeCabinPicker()
        {
            if (Cabins == null)
            {
                return;
            }

            var cabins = await ApplicationService.Repository.GetCabins();
            Cabins.Clear();
            if (cabins != null)
            {
                foreach (var cabin in cabins)
                {
                    Cabins.Add(cabin);
                }
            }
        }

        private async Task InitializeSubsidiaries()
        {
            if (Subsidiaries == null)
            {
                return;
            }

            var subsidiaries = await ApplicationService.Repository
                .GetAvailableSubsidiaries();
            Subsidiaries.Clear();
            foreach (var subsidiary in subsidiaries)
            {
                Subsidiaries.Add(subsidiary);
            }

            InvokePropertyChanged(nameof(Subsidiaries));
            InvokePropertyChanged(nameof(HasSubsidiaries));

            CurrentSubsidiary = ApplicationService.Repository.GetCurrentSubsidiary();
            InvokePropertyChanged(nameof(CurrentSubsidiary));
        }

        private Subsidiary _currentSubsidiary;

        public Subsidiary CurrentSubsidiary
        {
            get => _currentSubsidiary;
            set
            {
                if (value == null ||
                    _currentSubsidiary?.Id == value.Id)
                {
                    return;
                }

                _currentSubsidiary = value;
                ApplicationService.Repository.SetSubsidiary(_currentSubsidiary.Id);
                ApplicationService.SaveSetting(nameof(CurrentSubsidiary), _currentSubsidiary.Id.ToString());
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await InitializePickers(reload: true);
                    InvokePropertyChanged(nameof(CurrentSubsidiary));
                });
            }
        }

        /// <summary>
        /// Click event handler for login button
        /// Navigates back to the login screen
        /// </summary>
        private void OpenLoginScreen()
        {
            ApplicationService.ClearCredentials();
            ApplicationService.OpenPage(new LoginScreen());
        }

        /// <summary>
        /// Click event handler for password button
        /// Navigates to the password screen
        /// </summary>
        private void OpenPasswordScreen()
        {
            ApplicationService.ClearUserPin();
            ApplicationService.OpenPage(new PasswordScreen());
        }

        /// <summary>
        /// Click event handler for information button
        /// Opens an information dialog
        /// </summary>
        private void OpenInfoScreen()
        {
            ApplicationService.AddPage(new InfoScreen());
        }

        /// <summary>
        /// Click event handler for appointments button
        /// Navigates to the appointment history screen
        /// </summary>
        private void OpenAppointmentHistoryScreen(int? customerId)
        {
            if (customerId == null)
            {
                return;
            }

            ApplicationService.AddPage(
                new AppointmentHistoryScreen(customerId.Value));
        }

        /// <summary>
        /// Click event handler for customer details button
        /// Navigates to the customer details screen
        /// </summary>
        private void OpenCustomerDetailsScreen(int? customerId)
        {
            if (customerId == null)
            {
                return;
            }

            ApplicationService.AddPage(
                new CustomerDetailsScreen(customerId.Value));
        }

        /// <summary>
        /// Click event handler for single appointment button
        /// Navigates to the appointments details screen
        /// </summary>
        public void OpenSingleAppointmentScreen(int appointmentId)
        {
            ApplicationService.AddPage(
                new SingleAppointmentScreen(appointmentId));
        }

        /// <summary>
        /// Click event handler for new appointment button
        /// Navigates to the appointments editing screen
        /// </summary>
        public void OpenEditAppointmentScreen(int? appointmentId = null)
        {
            if (appointmentId == null)
            {
                // NEW appointment, no id
                ApplicationService.AddPage(new EditAppointmentScreen());
            }
            else
            {
                ApplicationService.AddPage(new EditAppointmentScreen(appointmentId.Value));
            }
        }

        /// <summary>
        /// Click event handler for single task button
        /// Navigates to the task details screen
        /// </summary>
        public void OpenSingleTaskScreen(int taskId)
        {
            ApplicationService.AddPage(
                new SingleTaskScreen(taskId));
        }

        /// <summary>
        /// Click event handler for new task button
        /// Navigates to the task editing screen
        /// </summary>
        public void OpenEditTaskScreen(int? taskId = null)
        {
            if (taskId == null)
            {
                // NEW task, no id
                ApplicationService.AddPage(new EditTaskScreen());
            }
            else
            {
                ApplicationService.AddPage(new EditTaskScreen(taskId.Value));
            }
        }

        /// <summary>
        /// Click event handler for editing customers
        /// Navigates to the customer details editing screen
        /// </summary>
        public void OpenEditCustomerDetailsScreen(int? customerId = null)
        {
            if (customerId == null)
            {
                // NEW customer, no id
                ApplicationService.AddPage(new EditCustomerDetailsScreen());
            }
            else
            {
                ApplicationService
                    .AddPage(new EditCustomerDetailsScreen(customerId.Value));
            }
        }

        /// <summary>
        /// Click event handler for photo documentation button
        /// Navigates to the media screen
        /// </summary>
        private void OpenPhotoDocumentationScreen(int customerId)
        {
            ApplicationService.AddPage(
                new PhotoDocumentationScreen(customerId));
        }

        /// <summary>
        /// Click event handler for editing diagnosis
        /// Navigates to the diagnosis editor
        /// </summary>
        private void OpenEditDiagnosisScreen(int customerId)
        {
            ApplicationService.AddPage(new EditDiagnosisScreen(customerId));
        }
    }
}
