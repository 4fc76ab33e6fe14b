// Stand-in for the salon's web service (which can't be had here): the routes under
// /smms4/{catalog}/{subsidiaryId}/ that the app's WebRepository calls, over HTTPS.
using System.Globalization;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Newtonsoft.Json;
using SalonService;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls($"https://localhost:{Environment.GetEnvironmentVariable("SALON_SERVICE_PORT") ?? "7443"}");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var salons = Salon.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var version = typeof(Salon).Assembly.GetName().Version.ToString();
// One request at a time works on the stored data.
var gate = new SemaphoreSlim(1);

app.UseRouting();
app.Use(async (http, next) =>
{
    if (http.GetEndpoint() == null)
    {
        await next(http);
        return;
    }
    var session = Session.Open(http, salons);
    if (session == null)
    {
        http.Response.Headers.WWWAuthenticate = "Basic realm=\"smms4\"";
        http.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    if (HttpMethods.IsPost(http.Request.Method) || HttpMethods.IsPut(http.Request.Method))
        session.Body = await new StreamReader(http.Request.Body).ReadToEndAsync();
    http.Items[typeof(Session)] = session;
    await gate.WaitAsync();
    try
    {
        await next(http);
    }
    catch (Exception ex) when (!http.Response.HasStarted)
    {
        var invalid = ex is JsonException;
        var error = Session.Error(invalid ? 400 : 500, invalid ? "Die Anfrage enthält ungültige Daten." : "Interner Fehler des Dienstes.",
            ex.GetType().Name, ex.Message);
        await error.ExecuteAsync(http);
    }
    finally
    {
        gate.Release();
    }
});

DateTime? ParseDate(string value) =>
    DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;

IResult InvalidDate(string value) => Session.Error(400, $"Ungültiges Datum: {value}", "FormatException", "Erwartet wird yyyyMMdd.");

IResult NoBranch() => Session.Error(404, "Die Filiale wurde nicht gefunden.", "KeyNotFoundException", "Unbekannte Filiale.");

bool Overlaps(Appointment a, Appointment b) =>
    a.StartTime.Value.TimeOfDay < b.EndTime.Value.TimeOfDay && b.StartTime.Value.TimeOfDay < a.EndTime.Value.TimeOfDay;

var api = app.MapGroup("/smms4/{catalog}/{subsidiaryId:int}");

// Application and users
api.MapGet("App/Version", (Session s) => Results.Text(version));
api.MapGet("App/LoginMode", (Session s) => Results.Text(s.Salon.LoginMode.ToString()));
api.MapGet("Users/{pin}", (Session s, string pin) =>
{
    // An unknown PIN gives an empty answer, which the client reads as no user.
    var user = s.Salon.Users.FirstOrDefault(x => x.Pin == pin);
    return user == null ? Results.Ok() : s.Json(user.User);
});
api.MapGet("Subsidiaries", (Session s) => s.Json(s.Store.Subsidiaries));

// Customers
api.MapGet("Customers", (Session s, string query) => s.Json(s.Store.Customers
    .Where(x => string.IsNullOrEmpty(query) || (x.Name ?? "").Contains(query, StringComparison.OrdinalIgnoreCase))
    .OrderBy(x => x.LastName).ThenBy(x => x.FirstName)));
api.MapGet("Customers/{id:int}", (Session s, int id) =>
{
    var customer = s.Store.Customers.FirstOrDefault(x => x.Id == id);
    return customer == null ? s.NotFound("Der Kunde wurde nicht gefunden.") : s.Json(customer);
});
api.MapPost("Customers", (Session s) =>
{
    if (s.Deny(Privileges.EditCustomers) is IResult denied)
        return denied;
    var customer = s.Read<Customer>();
    if (string.IsNullOrWhiteSpace(customer?.FirstName) && string.IsNullOrWhiteSpace(customer?.LastName))
        return s.Fail<Customer>("Bitte geben Sie einen Vor- oder Nachnamen ein.");
    customer.Name = $"{customer.FirstName} {customer.LastName}".Trim();
    customer.Salutation = customer.Gender switch { 0 => "Herr", 1 => "Frau", _ => null };
    customer.IgnoredExceptions = null;
    if (customer.Id == 0)
    {
        customer.Id = s.Store.NewId();
        s.Store.Customers.Add(customer);
        return s.Done(customer);
    }
    var stored = s.Store.Customers.FirstOrDefault(x => x.Id == customer.Id);
    if (stored == null)
        return s.Fail<Customer>("Der Kunde wurde nicht gefunden.");
    // Overwritten in place, so appointments, tasks and photos keep pointing to it.
    JsonConvert.PopulateObject(JsonConvert.SerializeObject(customer), stored,
        new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    return s.Done(stored);
});

// Appointments
api.MapGet("Appointments", (Session s, string date, string start, string end, int? customer) =>
{
    var items = s.Store.Appointments.Where(x => x.Subsidiary.Id == s.SubsidiaryId);
    if (date != null)
    {
        var day = ParseDate(date);
        if (day == null)
            return InvalidDate(date);
        items = items.Where(x => x.Date == day);
    }
    if (start != null || end != null)
    {
        var first = ParseDate(start ?? end);
        var last = ParseDate(end ?? start);
        if (first == null || last == null)
            return InvalidDate(first == null ? start : end);
        items = items.Where(x => x.Date >= first && x.Date <= last);
    }
    if (customer != null)
        items = items.Where(x => x.Customer?.Id == customer);
    return s.Json(items.OrderBy(x => x.Date).ThenBy(x => x.StartTime));
});
api.MapGet("Appointments/{id:int}", (Session s, int id) =>
{
    var appointment = s.Store.Appointments.FirstOrDefault(x => x.Id == id);
    return appointment == null ? s.NotFound("Der Termin wurde nicht gefunden.") : s.Json(appointment);
});
api.MapPost("Appointments", (Session s) =>
{
    if (s.Deny(Privileges.EditAppointments) is IResult denied)
        return denied;
    if (s.Branch == null)
        return NoBranch();
    var appointment = s.Read<Appointment>();
    if (appointment == null)
        return s.Fail<Appointment>("Es wurde kein Termin übermittelt.");
    var stored = s.Store.Appointments.FirstOrDefault(x => x.Id == appointment.Id);
    if (appointment.Id != 0 && stored == null)
        return s.Fail<Appointment>("Der Termin wurde nicht gefunden.");
    if (stored?.IsReadonly == true)
        return s.Fail<Appointment>("Der Termin ist schreibgeschützt und kann nicht geändert werden.");
    var ignored = appointment.IgnoredExceptions ?? new List<string>();
    s.Store.Resolve(appointment, s.SubsidiaryId);
    appointment.IsReadonly = false;
    // A cancelled appointment goes to the bin and is no longer checked against the others.
    appointment.IsInBin = appointment.CancellationReason != null;
    if (!appointment.IsInBin)
    {
        if (appointment.StartTime == null || appointment.EndTime == null)
            return s.Fail<Appointment>("Bitte geben Sie Beginn und Ende des Termins an.");
        if (appointment.EndTime <= appointment.StartTime)
            return s.Fail<Appointment>("Das Ende des Termins muss nach dem Beginn liegen.");
        var others = s.Store.Appointments.Where(x => x.Subsidiary.Id == s.SubsidiaryId && x.Date == appointment.Date &&
            x.Id != appointment.Id && !x.IsInBin && x.StartTime != null && x.EndTime != null && Overlaps(x, appointment)).ToList();
        var employee = others.SelectMany(x => x.Employees).FirstOrDefault(x => appointment.Employees.Contains(x));
        if (employee != null && !ignored.Contains("EmployeeConflictException"))
            return s.Fail<Appointment>(employee.Name, "EmployeeConflictException");
        var cabin = others.Select(x => x.Cabin).FirstOrDefault(x => x != null && x == appointment.Cabin);
        if (cabin != null && !ignored.Contains("CabinConflictException"))
            return s.Fail<Appointment>(cabin.Name, "CabinConflictException");
        var customer = others.Select(x => x.Customer).FirstOrDefault(x => x != null && x == appointment.Customer);
        if (customer != null && !ignored.Contains("CustomerConflictException"))
            return s.Fail<Appointment>(customer.Name, "CustomerConflictException");
    }
    if (stored == null)
    {
        appointment.Id = s.Store.NewId();
        s.Store.Appointments.Add(appointment);
    }
    else
    {
        s.Store.Appointments[s.Store.Appointments.IndexOf(stored)] = appointment;
    }
    return s.Done(appointment);
});
api.MapDelete("Appointments/{id:int}", (Session s, int id) =>
{
    if (s.Deny(Privileges.EditAppointments) is IResult denied)
        return denied;
    var appointment = s.Store.Appointments.FirstOrDefault(x => x.Id == id);
    if (appointment == null)
        return s.Fail<bool>("Der Termin wurde nicht gefunden.");
    if (appointment.IsReadonly)
        return s.Fail<bool>("Der Termin ist schreibgeschützt und kann nicht gelöscht werden.");
    s.Store.Appointments.Remove(appointment);
    return s.Done(true);
});
api.MapGet("CancellationReasons", (Session s) => s.Json(s.Store.CancellationReasons));

// Tasks
api.MapGet("Tasks", (Session s, string date) =>
{
    var day = date == null ? null : ParseDate(date);
    if (date != null && day == null)
        return InvalidDate(date);
    return s.Json(s.Store.Tasks.Where(x => x.Subsidiary.Id == s.SubsidiaryId && (day == null || x.Date == day)).OrderBy(x => x.Date));
});
api.MapGet("Tasks/{id:int}", (Session s, int id) =>
{
    var task = s.Store.Tasks.FirstOrDefault(x => x.Id == id);
    return task == null ? s.NotFound("Die Aufgabe wurde nicht gefunden.") : s.Json(task);
});
api.MapPost("Tasks", (Session s) =>
{
    if (s.Deny(Privileges.EditAppointments) is IResult denied)
        return denied;
    if (s.Branch == null)
        return NoBranch();
    var task = s.Read<ScheduleTask>();
    if (task == null)
        return s.Fail<ScheduleTask>("Es wurde keine Aufgabe übermittelt.");
    var stored = s.Store.Tasks.FirstOrDefault(x => x.Id == task.Id);
    if (task.Id != 0 && stored == null)
        return s.Fail<ScheduleTask>("Die Aufgabe wurde nicht gefunden.");
    s.Store.Resolve(task, s.SubsidiaryId);
    if (stored == null)
    {
        task.Id = s.Store.NewId();
        s.Store.Tasks.Add(task);
    }
    else
    {
        s.Store.Tasks[s.Store.Tasks.IndexOf(stored)] = task;
    }
    return s.Done(task);
});
api.MapDelete("Tasks/{id:int}", (Session s, int id) =>
{
    if (s.Deny(Privileges.EditAppointments) is IResult denied)
        return denied;
    var task = s.Store.Tasks.FirstOrDefault(x => x.Id == id);
    if (task == null)
        return s.Fail<bool>("Die Aufgabe wurde nicht gefunden.");
    s.Store.Tasks.Remove(task);
    return s.Done(true);
});

// Lookups of the subsidiary
api.MapGet("Employees", (Session s) => s.Branch == null ? NoBranch() : s.Json(s.Branch.Employees));
api.MapGet("Cabins", (Session s) => s.Branch == null ? NoBranch() : s.Json(s.Branch.Cabins));
api.MapGet("Devices", (Session s) => s.Branch == null ? NoBranch() : s.Json(s.Branch.Devices));
api.MapGet("Treatments", (Session s) => s.Branch == null ? NoBranch() : s.Json(s.Branch.Treatments));
api.MapGet("RetailProducts", (Session s) => s.Branch == null ? NoBranch() : s.Json(s.Branch.RetailProducts));

// Photos
api.MapGet("CustomerImages", (Session s, int? customer) => s.Json(s.Store.CustomerImages
    .Where(x => customer == null || x.Customer?.Id == customer).OrderByDescending(x => x.Date)));
api.MapGet("CustomerImages/{id:int}", (Session s, int id) =>
{
    var image = s.Store.CustomerImages.FirstOrDefault(x => x.Id == id);
    return image == null ? s.NotFound("Das Foto wurde nicht gefunden.") : s.Json(image);
});
api.MapPost("CustomerImages", (Session s) =>
{
    if (s.Deny(Privileges.EditCustomers) is IResult denied)
        return denied;
    var image = s.Read<CustomerImage>();
    var customer = SalonStore.Find(s.Store.Customers, image?.Customer);
    if (customer == null)
        return s.Fail<CustomerImage>("Der Kunde wurde nicht gefunden.");
    if (image.ImageData == null || image.ImageData.Length == 0)
        return s.Fail<CustomerImage>("Das Foto enthält keine Bilddaten.");
    image.Id = s.Store.NewId();
    image.Customer = customer;
    image.Appointment = SalonStore.Find(s.Store.Appointments, image.Appointment);
    image.IgnoredExceptions = null;
    s.Store.CustomerImages.Add(image);
    return s.Done(image);
});
api.MapPut("CustomerImages", (Session s) =>
{
    if (s.Deny(Privileges.EditCustomers) is IResult denied)
        return denied;
    var info = s.Read<ImageInfo>();
    var image = SalonStore.Find(s.Store.CustomerImages, new CustomerImage { Id = info?.Id ?? 0 });
    if (image == null)
        return s.Fail<ImageInfo>("Das Foto wurde nicht gefunden.");
    image.Description = info.Description;
    info.IgnoredExceptions = null;
    return s.Done(info);
});
api.MapDelete("CustomerImages/{id:int}", (Session s, int id) =>
{
    if (s.Deny(Privileges.EditCustomers) is IResult denied)
        return denied;
    var image = s.Store.CustomerImages.FirstOrDefault(x => x.Id == id);
    if (image == null)
        return s.Fail<bool>("Das Foto wurde nicht gefunden.");
    s.Store.CustomerImages.Remove(image);
    return s.Done(true);
});

// Diagnosis
api.MapGet("DiagnosisLayout", (Session s) => s.Json(s.Store.DiagnosisLayout));
api.MapGet("DiagnosisResults", (Session s, int? customer) =>
    s.Json(s.Store.DiagnosisResults.Where(x => customer == null || x.Customer.Id == customer)));
api.MapPost("DiagnosisResults", (Session s) =>
{
    if (s.Deny(Privileges.EditCustomers) is IResult denied)
        return denied;
    var results = s.Read<List<DiagnosisResult>>() ?? new List<DiagnosisResult>();
    var customers = results.Where(x => x.Customer != null).Select(x => x.Customer.Id).Distinct().ToList();
    if (customers.Any(id => s.Store.Customers.All(x => x.Id != id)))
        return s.Fail<bool>("Der Kunde wurde nicht gefunden.");
    var fields = s.Store.DiagnosisLayout.SelectMany(x => x.Fields).Select(x => x.Id).ToHashSet();
    // The posted results replace all results of their customer; empty ones are not kept.
    s.Store.DiagnosisResults.RemoveAll(x => customers.Contains(x.Customer.Id));
    foreach (var result in results.Where(x => x.Customer != null && x.DiagnosisField != null && fields.Contains(x.DiagnosisField.Id) && !x.IsEmpty()))
    {
        result.Id = s.Store.NewId();
        result.Customer = SalonStore.Find(s.Store.Customers, result.Customer);
        result.DiagnosisField = new DiagnosisField { Id = result.DiagnosisField.Id };
        result.IgnoredExceptions = null;
        s.Store.DiagnosisResults.Add(result);
    }
    return s.Done(true);
});

app.Run();
