/*
 * Declares the asynchronous data operations a mobile client uses against its back end: sign-in,
 * choosing a subsidiary, and reading or changing appointments, tasks, customers, customer images,
 * diagnosis data, shop items and resources. Reads return an entity or a list of entities, saves
 * wrap their result in ServiceResult, and deletes report a bool, each as a task. Only the
 * subsidiary pair is synchronous, and errors can also be raised through the OnServiceError event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.Shared.Events;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Application;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Task = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Repository
{
    public interface IMobileRepository
    {
        // Authentication
        Task<string> Authenticate(string username, string password);
        Task<LoginModes> GetEmployeeLoginMode();
        Task<User> GetUserByPin(string pin);

        // Subsidiaries
        Task<IList<Subsidiary>> GetAvailableSubsidiaries();
        /// <summary>
        /// Unlike the other members, SetSubsidiary and GetCurrentSubsidiary return their result
        /// directly rather than as a task.
        /// </summary>
        void SetSubsidiary(int subsidiaryId);
        Subsidiary GetCurrentSubsidiary();

        // Appointments
        Task<IList<Appointment>> GetAppointments(DateTime date);
        Task<IList<Appointment>> GetAppointments(DateTime startDate, DateTime endDate);
        Task<IList<Appointment>> GetAppointmentsByCustomer(int customerId);
        Task<Appointment> GetAppointment(int appointmentId);
        Task<ServiceResult<Appointment>> SaveAppointment(Appointment appointment);
        Task<bool> DeleteAppointment(int id);
        Task<IList<CancellationReason>> GetCancellationReasons();

        // Tasks
        Task<IList<Task>> GetTasks(DateTime date);
        /// <summary>
        /// Because of the alias above, the bare name Task means the schedule Task model, while
        /// Task&lt;...&gt; still resolves to System.Threading.Tasks.Task&lt;T&gt;, so GetTask
        /// returns an awaitable of one schedule task.
        /// </summary>
        Task<Task> GetTask(int taskId);
        Task<ServiceResult<Task>> SaveTask(Task task);
        Task<bool> DeleteTask(int id);

        // Contacts
        Task<IList<Customer>> GetAllCustomers();
        Task<IList<Customer>> FindCustomers(string query);
        Task<Customer> GetCustomer(int customerId);
        Task<ServiceResult<Customer>> SaveCustomer(Customer customer);

        // Diagnosis Images
        Task<IList<CustomerImage>> GetCustomerImages(int customerId);
        Task<CustomerImage> GetCustomerImage(int imageId);
        Task<bool> DeleteCustomerImage(int imageId);
        Task<ServiceResult<CustomerImage>> SaveCustomerImage(CustomerImage image);
        Task<ServiceResult<ImageInfo>> SaveImageInfo(ImageInfo info);

        // Diagnosis
        Task<IList<DiagnosisGroup>> GetDiagnosisLayout();
        Task<IList<DiagnosisResult>> GetDiagnosisResults(int customerId);
        /// <summary>
        /// Diagnosis results are saved as one list in a single call, and the ServiceResult carries
        /// a bool rather than the saved entities.
        /// </summary>
        Task<ServiceResult<bool>> SaveDiagnosisResults(IList<DiagnosisResult> results);

        // Shop
        Task<IList<Treatment>> GetTreatments();
        Task<IList<RetailProduct>> GetRetailProducts();

        // Resources
        Task<IList<Employee>> GetEmployees();
        Task<IList<Cabin>> GetCabins();
        Task<IList<Device>> GetDevices();

        // Events
        event ServiceErrorEventHandler OnServiceError;
    }
}
