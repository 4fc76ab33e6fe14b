// Stand-in for the salon's web service (which can't be had here): one authenticated request, its
// privileges and the answers built for it.
using System.Text;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Application;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Newtonsoft.Json;

namespace SalonService
{
    public class Session
    {
        private static readonly Dictionary<string, string> DeniedMessages = new Dictionary<string, string>
        {
            [Privileges.EditCustomers] = "Sie haben keine Berechtigung, Kundendaten zu ändern.",
            [Privileges.EditAppointments] = "Sie haben keine Berechtigung, Termine und Aufgaben zu ändern."
        };

        private HashSet<string> _privileges;

        public Salon Salon { get; private set; }
        public SalonStore Store => Salon.Store;
        public int SubsidiaryId { get; private set; }
        public Branch Branch => Store.Branches.GetValueOrDefault(SubsidiaryId);
        public string Body { get; set; }

        /// <summary>
        /// Reads the Basic credential "catalog:password:userId". Null when it does not fit the
        /// catalog of the URI, the salon's password or a user of the salon (0 = no user yet).
        /// </summary>
        public static Session Open(HttpContext http, IList<Salon> salons)
        {
            var header = http.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string credential;
            try
            {
                credential = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int first = credential.IndexOf(':'), last = credential.LastIndexOf(':');
            if (first < 0 || last == first || !int.TryParse(credential.Substring(last + 1), out var userId))
                return null;
            var catalog = credential.Substring(0, first);
            var password = credential.Substring(first + 1, last - first - 1);
            var salon = salons.FirstOrDefault(x => string.Equals(x.Catalog, catalog, StringComparison.OrdinalIgnoreCase));
            if (salon == null || salon.Password != password ||
                !string.Equals(catalog, (string)http.GetRouteValue("catalog"), StringComparison.OrdinalIgnoreCase))
                return null;
            var user = salon.Users.FirstOrDefault(x => x.User.Id == userId);
            if (userId != 0 && user == null)
                return null;
            return new Session
            {
                Salon = salon,
                SubsidiaryId = int.Parse((string)http.GetRouteValue("subsidiaryId")),
                // In a salon without PINs everybody may do everything.
                _privileges = new HashSet<string>(salon.LoginMode == LoginModes.All ? Salon.AllPrivileges : user?.Privileges ?? new List<string>())
            };
        }

        /// <summary>
        /// Minimal API binding: the session the middleware opened for this request.
        /// </summary>
        public static ValueTask<Session> BindAsync(HttpContext http) => ValueTask.FromResult((Session)http.Items[typeof(Session)]);

        public bool Can(string privilege) => _privileges.Contains(privilege);

        public T Read<T>() => JsonConvert.DeserializeObject<T>(Body ?? "");

        /// <summary>
        /// Answers with Newtonsoft's default settings, after setting what the user may do on every
        /// stored customer, appointment and task.
        /// </summary>
        public IResult Json(object data)
        {
            foreach (var customer in Store.Customers)
            {
                customer.UserCanEdit = Can(Privileges.EditCustomers);
                customer.UserCanRead = true;
                customer.UserCanReadAddress = Can(Privileges.ReadCustomerAddress);
            }
            foreach (var appointment in Store.Appointments)
            {
                appointment.UserCanEdit = Can(Privileges.EditAppointments) && !appointment.IsReadonly;
                appointment.UserCanDelete = appointment.UserCanEdit;
                appointment.UserCanEditMemo = Can(Privileges.EditAppointmentMemos);
            }
            foreach (var task in Store.Tasks)
            {
                task.UserCanEdit = Can(Privileges.EditAppointments);
                task.UserCanDelete = task.UserCanEdit;
            }
            return Results.Content(JsonConvert.SerializeObject(data), "application/json", Encoding.UTF8);
        }

        public IResult Done<T>(T data) => Json(new ServiceResult<T> { Success = true, Data = data });

        public IResult Fail<T>(string message, string exceptionType = null) => Json(new ServiceResult<T> { Message = message, ExceptionType = exceptionType });

        public static IResult Error(int status, string message, string exceptionType, string exceptionMessage)
        {
            var body = JsonConvert.SerializeObject(new { Message = message, ExceptionType = exceptionType, ExceptionMessage = exceptionMessage });
            return Results.Content(body, "application/json", Encoding.UTF8, status);
        }

        public IResult NotFound(string message) => Error(404, message, "KeyNotFoundException", message);

        /// <summary>
        /// Null if the user holds the privilege, else the refusal to send.
        /// </summary>
        public IResult Deny(string privilege)
        {
            return Can(privilege) ? null : Error(403, DeniedMessages[privilege], "UnauthorizedAccessException", $"Das Recht {privilege} fehlt.");
        }
    }
}
