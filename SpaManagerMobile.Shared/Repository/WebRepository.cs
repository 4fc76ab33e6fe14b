/*
 * Connects the mobile app to an HTTP web service and implements the repository interface on top of
 * it. Each request gets its URL from the service address, a catalog segment, the current
 * subsidiary id and a resource path. Each request also carries a Basic authorization header built
 * from the username, the password and the user id. Authenticate has to run first because it stores
 * the credentials and the catalog, and GetUserByPin then fills in the user id. Lookup lists are
 * kept in CacheProvider, and SetSubsidiary empties the caches that depend on the subsidiary.
 * Failures reach the caller as null or false results, and their details go out through the
 * OnServiceError event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.Shared.Caching;
using Net.Cysavo.SpaManager.Mobile.Shared.Events;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Application;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Task = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Repository
{
    public class WebRepository : IMobileRepository
    {
        /// <summary>
        /// Fixed once at construction; GetUri uses it as the first part of every request URL.
        /// </summary>
        private readonly string _serviceUrl;
        /// <summary>
        /// Set together with the username in Authenticate, whether or not validation passes, and
        /// sent in every request header from then on.
        /// </summary>
        private string _password;
        /// <summary>
        /// Stays 0 until GetUserByPin succeeds, so requests made before that send 0 as the third
        /// credential part.
        /// </summary>
        private int _userId;
        /// <summary>
        /// Second URL segment; requests for subsidiary-specific data depend on it, which is why
        /// changing it clears those caches.
        /// </summary>
        private int _subsidiaryId;
        private string _username;
        /// <summary>
        /// Holds a copy of the username and becomes the catalog segment of the URL, so it only
        /// contains ASCII letters and digits when Authenticate accepted the login.
        /// </summary>
        private string _catalog;

        /// <summary>
        /// Raised by the helpers for non-success responses other than 401, for request exceptions
        /// in GET and DELETE, and for service results that report failure.
        /// </summary>
        public event ServiceErrorEventHandler OnServiceError;

        public WebRepository(string serviceUrl)
        {
            _serviceUrl = serviceUrl;
            // Subsidiary 1 is the default, so URLs can be built before SetSubsidiary is ever
            // called.
            _subsidiaryId = 1;
        }

        private void RaiseServiceError(string message)
        {
            OnServiceError?.Invoke(this, new ServiceErrorEventArgs(message));
        }

        private void RaiseServiceError(ServiceErrorEventArgs args)
        {
            OnServiceError?.Invoke(this, args);
        }

        public void SetSubsidiary(int subsidiaryId)
        {
            // Selecting the current subsidiary again returns early and leaves every cache as it
            // is.
            if (_subsidiaryId == subsidiaryId)
                return;

            _subsidiaryId = subsidiaryId;

            // These five lists are fetched under the subsidiary URL segment; other caches, such as
            // customers, images and the subsidiary list itself, are kept.
            CacheProvider.ClearCache<Employee>();
            CacheProvider.ClearCache<Cabin>();
            CacheProvider.ClearCache<Device>();
            CacheProvider.ClearCache<Treatment>();
            CacheProvider.ClearCache<RetailProduct>();
        }

        public Subsidiary GetCurrentSubsidiary()
        {
            var subsidiaries = CacheProvider.GetItemCache<Subsidiary>();
            // Returns null when the subsidiary list has not been loaded yet or when no entry
            // matches the current id.
            return subsidiaries?.FirstOrDefault(x => x.Id == _subsidiaryId);
        }

        public async Task<string> Authenticate(string username, string password)
        {
            // Credentials are stored before they are checked, so a rejected login still replaces
            // the previous username, catalog and password.
            _username = username;
            _catalog = username;
            _password = password;

            // The username must consist only of ASCII letters and digits, because it goes into the
            // URL path; for example "ab_c" returns "ERROR" without any request being made.
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(username) || !Regex.IsMatch(username, "^[a-zA-Z0-9]*$"))
            {
                return "ERROR";
            }

            try
            {
                // Errors are suppressed here, so a failed probe raises no service error event. A
                // 401, another error status or a request failure yields null and so "ERROR".
                var version = await GetString("App/Version", true);
                // Every cache is cleared after the probe, whether or not it succeeded, so nothing
                // loaded under the previous login is kept.
                CacheProvider.ClearAllCaches();
                return string.IsNullOrEmpty(version) ? "ERROR" : "OK";
            }
            catch (Exception ex)
            {
                // GetString catches request failures on its own, so this mainly receives
                // exceptions thrown while building the client or the URI, such as a service
                // address that is not a valid URI.
                return ex.Message;
            }
        }

        public async Task<LoginModes> GetEmployeeLoginMode()
        {
            var mode = await GetString("App/LoginMode", false);
            // A null or unknown mode string makes TryParse fail and leaves result at the enum's
            // zero value, which is returned as if it were a valid mode.
            Enum.TryParse(mode, out LoginModes result);
            return result;
        }

        public async Task<User> GetUserByPin(string pin)
        {
            // An empty pin returns null without sending a request.
            if (string.IsNullOrEmpty(pin))
                return null;

            var user = await GetObject<User>($"Users/{pin}");
            if (user == null)
            {
                return null;
            }
            // From now on the user id becomes the third part of the Basic credentials on every
            // request.
            _userId = user.Id;
            // Clearing the subsidiary cache makes the next GetAvailableSubsidiaries fetch the list
            // again with the new user id in the header.
            CacheProvider.ClearCache<Subsidiary>();
            return user;
        }

        public async Task<IList<Subsidiary>> GetAvailableSubsidiaries()
        {
            var cache = CacheProvider.GetItemCache<Subsidiary>();

            if (cache == null)
            {
                var subsidiaries = await GetObject<IList<Subsidiary>>("Subsidiaries");
                CacheProvider.UpdateCache(subsidiaries);
            }

            // Reads the cache again instead of returning the fetched list, so callers get whatever
            // CacheProvider holds after the update.
            return CacheProvider.GetItemCache<Subsidiary>();
        }

        public async Task<ServiceResult<Customer>> SaveCustomer(Customer customer)
        {
            var result = await PostObject("Customers", customer);
            // PostObject returns null for a non-success status, so only a result the service
            // marked as successful reaches the cache.
            if (result != null && result.Success)
            {
                CacheProvider.Update(result.Data);
            }

            return result;
        }

        public async Task<Customer> GetCustomer(int customerId)
        {
            var result = await GetObject<Customer>($"Customers/{customerId}");
            CacheProvider.Update(result);
            return result;
        }

        public async Task<IList<Customer>> GetAllCustomers()
        {
            return await GetCachedResult<Customer>("Customers");
        }

        public async Task<IList<Customer>> FindCustomers(string query)
        {
            // A null query is sent as an empty string; escaping keeps characters such as & or
            // spaces from breaking the query string.
            var customers = await GetObject<IList<Customer>>($"Customers/?query={Uri.EscapeDataString(query ?? "")}");
            return customers;
        }

        public async Task<ServiceResult<Appointment>> SaveAppointment(Appointment appointment)
        {
            return await PostObject("Appointments", appointment);
        }

        public async Task<bool> DeleteAppointment(int appointmentId)
        {
            return await DeleteObject($"Appointments/{appointmentId}");
        }

        public async Task<IList<Appointment>> GetAppointments(DateTime date)
        {
            // The date is formatted as a four-digit year, then a two-digit month and day, with no
            // separators.
            var appointments = await GetObject<IList<Appointment>>($"Appointments/?date={date:yyyyMMdd}");
            return appointments;
        }

        public async Task<IList<Appointment>> GetAppointments(DateTime startDate, DateTime endDate)
        {
            var appointments = await GetObject<IList<Appointment>>($"Appointments/?start={startDate:yyyyMMdd}&end={endDate:yyyyMMdd}");
            return appointments;
        }

        public async Task<IList<Task>> GetTasks(DateTime date)
        {
            var tasks = await GetObject<IList<Task>>($"Tasks/?date={date:yyyyMMdd}");
            return tasks;
        }

        public async Task<IList<Appointment>> GetAppointmentsByCustomer(int customerId)
        {
            var appointments = await GetObject<IList<Appointment>>($"Appointments/?customer={customerId}");
            return appointments;
        }

        public async Task<IList<CancellationReason>> GetCancellationReasons()
        {
            return await GetCachedResult<CancellationReason>("CancellationReasons");
        }

        public async Task<Appointment> GetAppointment(int appointmentId)
        {
            var result = await GetObject<Appointment>($"Appointments/{appointmentId}");
            return result;
        }

        public async Task<Task> GetTask(int taskId)
        {
            var task = await GetObject<Task>($"Tasks/{taskId}");
            return task;
        }

        public async Task<ServiceResult<Task>> SaveTask(Task task)
        {
            var result = await PostObject("Tasks", task);
            return result;
        }

        public async Task<bool> DeleteTask(int taskId)
        {
            return await DeleteObject($"Tasks/{taskId}");
        }

        public async Task<IList<Employee>> GetEmployees()
        {
            return await GetCachedResult<Employee>("Employees");
        }

        public async Task<IList<Cabin>> GetCabins()
        {
            return await GetCachedResult<Cabin>("Cabins");
        }

        public async Task<IList<Device>> GetDevices()
        {
            return await GetCachedResult<Device>("Devices");
        }

        public async Task<IList<Treatment>> GetTreatments()
        {
            return await GetCachedResult<Treatment>("Treatments");
        }

        public async Task<IList<RetailProduct>> GetRetailProducts()
        {
            return await GetCachedResult<RetailProduct>("RetailProducts");
        }

        public async Task<IList<CustomerImage>> GetCustomerImages(int customerId)
        {
            var images = await GetObject<IList<CustomerImage>>($"CustomerImages/?customer={customerId}");
            return images;
        }

        public async Task<CustomerImage> GetCustomerImage(int imageId)
        {
            // The local image cache is searched first, and a request goes out only on a miss; each
            // image fetched this way is added to the cache.
            var cachedImages = CacheProvider.GetItemCache<CustomerImage>() ?? new List<CustomerImage>();

            var image = cachedImages.FirstOrDefault(x => x.Id == imageId);
            if (image == null)
            {
                image = await GetObject<CustomerImage>($"CustomerImages/{imageId}");
                CacheProvider.Update(image);
            }

            return image;
        }

        public async Task<bool> DeleteCustomerImage(int imageId)
        {
            return await DeleteObject($"CustomerImages/{imageId}");
        }

        public async Task<ServiceResult<CustomerImage>> SaveCustomerImage(CustomerImage image)
        {
            return await PostObject("CustomerImages", image);
        }

        public async Task<ServiceResult<ImageInfo>> SaveImageInfo(ImageInfo info)
        {
            // Image metadata is sent with PUT to the same resource path that SaveCustomerImage
            // uses for POST.
            return await PutObject("CustomerImages", info);
        }

        public async Task<IList<DiagnosisGroup>> GetDiagnosisLayout()
        {
            var cache = CacheProvider.GetItemCache<DiagnosisGroup>();

            if (cache == null)
            {
                var layout = await GetObject<IList<DiagnosisGroup>>("DiagnosisLayout");
                CacheProvider.UpdateCache(layout);
            }

            return CacheProvider.GetItemCache<DiagnosisGroup>();
        }

        public async Task<ServiceResult<bool>> SaveDiagnosisResults(IList<DiagnosisResult> results)
        {
            // Uses the two-type overload because the service answers a posted list with a boolean
            // result rather than the list.
            return await PostObject<IList<DiagnosisResult>, bool>("DiagnosisResults", results);
        }

        public async Task<IList<DiagnosisResult>> GetDiagnosisResults(int customerId)
        {
            return await GetObject<IList<DiagnosisResult>>($"DiagnosisResults/?customer={customerId}");
        }

        #region Helpers

        /// <summary>
        /// Any non-null cached list is returned as is, even if it is empty; otherwise the list is
        /// fetched, stored and returned, and it is null when the fetch failed.
        /// </summary>
        private async Task<IList<T>> GetCachedResult<T>(string path) where T : BaseItem
        {
            var cache = CacheProvider.GetItemCache<T>();
            if (cache != null)
            {
                return cache;
            }

            var items = await GetObject<IList<T>>(path);
            CacheProvider.UpdateCache(items);
            return items;
        }

        /// <summary>
        /// Builds a new client for each request, with the header value "username:password:userId"
        /// in Base64; for example user abc, password x and no PIN login yet give "abc:x:0" before
        /// encoding.
        /// </summary>
        private HttpClient GetClient()
        {
            var client = new HttpClient();
            var basicCredentials = $"{_username}:{_password}:{_userId}";
            var basicCredentialsBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(basicCredentials));
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", basicCredentialsBase64);
            return client;
        }

        private Uri GetUri(string path)
        {
            // With service address S, catalog abc, subsidiary 2 and path "Cabins", this gives
            // S/abc/2/Cabins; a path that contains a query string is passed through unchanged.
            return new Uri($"{_serviceUrl}/{_catalog}/{_subsidiaryId}/{path}");
        }

        /// <summary>
        /// A new settings object is built on each access; the camel-case resolver only affects the
        /// JSON sent out by Serialize.
        /// </summary>
        private static JsonSerializerSettings SerializerSettings => new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        private static string Serialize<T>(T item)
        {
            return JsonConvert.SerializeObject(item, SerializerSettings);
        }

        private static T Deserialize<T>(string json)
        {
            // Uses the default settings, and Newtonsoft matches property names without regard to
            // case by default, so camel-case replies still bind to the models.
            return JsonConvert.DeserializeObject<T>(json);
        }

        private async Task<string> GetString(string path, bool suppressErrors = false)
        {
            var client = GetClient();
            var uri = GetUri(path);
            Debug.WriteLine($"SERVICE CALLED | URI = {uri}");
            try
            {
                var response = await client.GetAsync(uri);
                // The body is read before the status is checked, so an error body is still
                // available for HandleError.
                var result = await response.Content.ReadAsStringAsync();

                // A 401 returns null without raising an event, even when suppressErrors is false.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return null;
                }

                // With suppressErrors set, a non-success status gives null without raising an error.
                if (!response.IsSuccessStatusCode)
                {
                    if (!suppressErrors) HandleError(result);
                    return null;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Request exceptions are logged and, unless suppressed, raised as an event;
                // execution then falls through to the final null.
                Debug.WriteLine(ex.Message);
                if (!suppressErrors)
                {
                    RaiseServiceError(ex.Message);
                }
            }
            return null;
        }

        private void HandleError(string errorResult)
        {
            // A body that is no JSON or deserializes to null falls through to the HTML title lookup.
            ServiceErrorEventArgs error = null;
            // A service error reply that deserializes into the event arguments is passed on with
            // all its details.
            try { error = Deserialize<ServiceErrorEventArgs>(errorResult); } catch (JsonException) { }
            if (error != null)
            {
                Debug.WriteLine(error.Message);
                Debug.WriteLine(error.ExceptionType);
                Debug.WriteLine(error.ExceptionMessage);
                // The translated message is only written to debug output; the event receives the
                // untranslated arguments.
                Debug.WriteLine(Services.TranslationService.GetErrorMessage(error));
                RaiseServiceError(error);
            }
            else
            {
                // Takes the text inside an HTML title tag, with leading whitespace skipped, so
                // "<title> Not Found</title>" yields "Not Found"; a page without a title falls
                // back to the fixed message.
                var title = Regex.Match(errorResult, @"\<title\b[^>]*\>\s*(?<Title>[\s\S]*?)\</title\>", RegexOptions.IgnoreCase).Groups["Title"].Value;
                RaiseServiceError(string.IsNullOrEmpty(title) ? "Unbekannter Fehler." : title);
            }
        }

        private async Task<T> GetObject<T>(string path) where T : class
        {
            var json = await GetString(path);
            // Null or empty text means GetString already handled the failure, so null is returned
            // without deserializing.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            var result = Deserialize<T>(json);
            return result;
        }

        /// <summary>
        /// Returns true only for a success status whose body reports Success; a 401 gives false
        /// with no event, and any other failure raises an event before returning false.
        /// </summary>
        private async Task<bool> DeleteObject(string path)
        {
            var client = GetClient();
            var uri = GetUri(path);
            Debug.WriteLine($"SERVICE CALLED | URI = {uri}");
            try
            {
                var response = await client.DeleteAsync(uri);
                var serviceResult = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return false;
                }

                if (!response.IsSuccessStatusCode)
                {
                    HandleError(serviceResult);
                    return false;
                }

                var result = Deserialize<ServiceResult<bool>>(serviceResult);
                // A successful HTTP status can still carry a failed service result, and its
                // message is then raised as an error.
                if (!result.Success)
                {
                    RaiseServiceError(result.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                RaiseServiceError(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike GetString, this catches no request exceptions, so network failures reach the
        /// caller; a 401 is not treated separately and goes through HandleError like any other
        /// non-success status.
        /// </summary>
        private async Task<ServiceResult<T>> PostObject<T>(string path, T item)
        {
            var client = GetClient();
            var uri = GetUri(path);
            var jsonInput = Serialize(item);
            Debug.WriteLine(jsonInput);
            var content = new StringContent(jsonInput, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(uri, content);
            var serviceResult = await response.Content.ReadAsStringAsync();
            Debug.WriteLine(serviceResult);

            if (!response.IsSuccessStatusCode)
            {
                HandleError(serviceResult);
                return null;
            }
            // The service replies with a result wrapper whose Data has the same type as the posted
            // item, which SaveCustomer then puts into the cache.
            var result = Deserialize<ServiceResult<T>>(serviceResult);
            return result;
        }

        /// <summary>
        /// Works the same way as PostObject but sends a PUT, with the same error handling and the
        /// same null result on failure.
        /// </summary>
        private async Task<ServiceResult<T>> PutObject<T>(string path, T item)
        {
            var client = GetClient();
            var uri = GetUri(path);
            var jsonInput = Serialize(item);
            Debug.WriteLine(jsonInput);
            var content = new StringContent(jsonInput, Encoding.UTF8, "application/json");
            var response = await client.PutAsync(uri, content);
            var serviceResult = await response.Content.ReadAsStringAsync();
            Debug.WriteLine(serviceResult);

            if (!response.IsSuccessStatusCode)
            {
                HandleError(serviceResult);
                return null;
            }

            var result = Deserialize<ServiceResult<T>>(serviceResult);
            return result;
        }

        /// <summary>
        /// Serializes the item as TIn but reads the reply as a result of TOut, for endpoints whose
        /// answer type differs from what was sent.
        /// </summary>
        private async Task<ServiceResult<TOut>> PostObject<TIn, TOut>(string path, TIn item)
        {
            var client = GetClient();
            var uri = GetUri(path);
            var jsonInput = Serialize(item);
            Debug.WriteLine(jsonInput);
            var content = new StringContent(jsonInput, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(uri, content);
            var serviceResult = await response.Content.ReadAsStringAsync();
            Debug.WriteLine(serviceResult);

            if (!response.IsSuccessStatusCode)
            {
                HandleError(serviceResult);
                return null;
            }
            var result = Deserialize<ServiceResult<TOut>>(serviceResult);

            return result;
        }

        #endregion
    }
}
