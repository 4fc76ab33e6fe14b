/*
 * Checks how the app handles the service's answers. Refusals and failures are reported through
 * WebRepository's OnServiceError event, and a wrong password stays silent. It also covers error
 * bodies that are not JSON, scheduling conflicts while saving an appointment on the screens, and
 * logins with an unknown mode or no subsidiary. FakeService starts a minimal ASP.NET Core HTTPS
 * server on a free localhost port that answers each request path through a test-supplied function.
 * The other steps use the helpers inherited from HostTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Net.Cysavo.SpaManager.Mobile.App;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Events;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Repository;
using Xunit;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

namespace SpaManagerMobile.Tests
{
    /// <summary>
    /// A small HTTPS service on a free port of this machine (with the stand-in service's trusted localhost
    /// certificate) for answers the stand-in never sends: each request path maps to status and body.
    /// </summary>
    public sealed class FakeService : IDisposable
    {
        private readonly WebApplication _app;
        public string Url { get; }

        public FakeService(Func<string, (int Status, string Body)> answer)
        {
            // Walks up from the test output directory to the folder holding SpaManagerMobile.sln.
            // The certificate and key files are read from stubs/SalonService/obj/run below it.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SpaManagerMobile.sln"))) root = Path.GetDirectoryName(root);
            var run = Path.Combine(root, "stubs", "SalonService", "obj", "run");
            var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(run, "localhost.crt"), Path.Combine(run, "localhost.key"));
            var builder = WebApplication.CreateSlimBuilder();
            // Listens on the first address that localhost resolves to. Port 0 lets the system pick
            // a free port, which is read back from _app.Urls after start.
            builder.WebHost.ConfigureKestrel(k => k.Listen(Dns.GetHostAddresses("localhost").First(), 0, l => l.UseHttps(certificate)));
            _app = builder.Build();
            // Every request, whatever its method, passes its path to the answer function. The
            // returned status and body are written back unchanged.
            _app.Run(async http =>
            {
                var (status, body) = answer(http.Request.Path.Value);
                http.Response.StatusCode = status;
                await http.Response.WriteAsync(body);
            });
            // Blocks until the server is listening, so Url is usable as soon as the constructor
            // returns.
            _app.StartAsync().Wait();
            // Only the port comes from the bound address; the host name stays localhost.
            Url = $"https://localhost:{new Uri(_app.Urls.First()).Port}";
        }

        /// <summary>
        /// Stops and disposes the server synchronously.
        /// </summary>
        public void Dispose() => _app.DisposeAsync().AsTask().Wait();
    }

    /// <summary>The service's answers as the app takes them: errors, refusals, unknown login modes.</summary>
    public class ServiceTests : HostTest
    {
        /// <summary>
        /// Subscribes a list before any call, so every error event the repository raises is
        /// collected in order.
        /// </summary>
        private static (WebRepository Repository, List<ServiceErrorEventArgs> Errors) Watched(WebRepository repository)
        {
            var errors = new List<ServiceErrorEventArgs>();
            repository.OnServiceError += (s, e) => errors.Add(e);
            return (repository, errors);
        }

        [Fact]
        public void WebRepository_RefusedChangeUnauthorizedAndFailedDelete()
        {
            // A change without the privilege: no result, the service's message as an error.
            var (refused, errors) = Watched(Repo(pin: "5678"));
            Assert.Null(Run(() => refused.SaveCustomer(new Customer { FirstName = "Ohne", LastName = "Recht" })));
            var error = Assert.Single(errors);
            Assert.Equal(("Sie haben keine Berechtigung, Kundendaten zu ändern.", "UnauthorizedAccessException"), (error.Message, error.ExceptionType));

            // A wrong password: nothing, and no error shown.
            var (unauthorized, unauthorizedErrors) = Watched(new WebRepository(ServiceUrl));
            // Authenticate reports the failure as the string ERROR. The next call returns null and
            // raises no error event.
            Assert.Equal("ERROR", Run(() => unauthorized.Authenticate("demo", "falsch")));
            Assert.Null(Run(() => unauthorized.GetAppointments(DateTime.Today)));
            Assert.Empty(unauthorizedErrors);

            // A delete the service refuses: false, with its message.
            var (repository, deleteErrors) = Watched(Repo());
            Assert.False(Run(() => repository.DeleteTask(999999)));
            Assert.Equal("Die Aufgabe wurde nicht gefunden.", Assert.Single(deleteErrors).Message);
        }

        // An error body that is no JSON: the HTML page's title, else the general message.
        [Theory]
        [InlineData("", "Unbekannter Fehler.")]
        [InlineData("<html><head><title>Wartungsarbeiten</title></head><body>Bitte später.</body></html>", "Wartungsarbeiten")]
        [InlineData("Bad Gateway", "Unbekannter Fehler.")]
        public void WebRepository_ErrorBodyWithoutJson(string body, string message)
        {
            // Only the version probe succeeds, so login returns OK. Every later call gets a 502
            // with the given body.
            using var service = new FakeService(path => path.EndsWith("App/Version") ? (200, "1") : (502, body));
            var (repository, errors) = Watched(new WebRepository(service.Url + "/smms4"));
            Assert.Equal("OK", Run(() => repository.Authenticate("demo", "demo")));
            Assert.Null(Run(() => repository.GetAppointments(DateTime.Today)));
            Assert.Null(Run(() => repository.SaveTask(new ScheduleTask())));
            // Each failed call raises exactly one error with the same derived message, so two
            // calls give two errors.
            Assert.Equal(new[] { message, message }, errors.Select(e => e.Message));
        }

        [Fact]
        public void AppointmentSave_NoTimesDeclinedIgnoredAndCustomerConflict()
        {
            var date = DateTime.Today.AddDays(46);
            var repository = Repo();
            // Saves a 10:00 to 11:00 appointment on that date before the screen steps, so the new
            // appointment below collides with it.
            SaveAppointment(repository, date, "10:00", "11:00", 1, 1, 2, 1);
            // The finally block deletes every appointment on that date, whichever step failed.
            try
            {
                LoggedIn();
                Do($"date Datum {Day(date)}", "tap Neu");
                // Clears the start time directly on the current page's view model. Saving then
                // asks for date, start and end.
                Host.Invoke(() => ((SingleAppointmentViewModel)Host.CurrentPage.BindingContext).Appointment.StartTime = null);
                Shows(Do("tap Speichern"), "Bitte geben Sie Datum, Beginn und Ende an.");
                // After confirming, the start is set to 10:00 and a customer, employee and cabin
                // are chosen. The following messages show that all three conflict with the
                // existing appointment.
                Do("answer OK", "time Uhrzeit 10:00", "type Kundenauswahl Schulz", "tap Thomas Schulz",
                    "type Mitarbeiterauswahl Anna", "tap Anna Berger", "pick Kabinenauswahl Kabine 1");

                // A conflict declined: nothing saved.
                Shows(Do("tap Speichern"), "Anna Berger hat zu dieser Zeit bereits einen Termin.");
                Do("answer Abbrechen");
                Page<EditAppointmentScreen>();
                // Conflicts ignored one after the other; the customer's conflict can't be.
                Do("tap Speichern");
                Shows(Do("answer Ignorieren"), "Kabine 1 ist zu dieser Zeit bereits belegt.");
                Shows(Do("answer Ignorieren"), "Der Kunde/die Kundin hat zu dieser Zeit bereits einen Termin.");
                Do("answer OK");
                Page<EditAppointmentScreen>();
                // The edit page stays open and nothing was saved: only the pre-saved appointment
                // exists.
                Assert.Single(Run(() => repository.GetAppointments(date)));

                // The ignored conflicts stay ignored.
                Shows(Do("type Kundenauswahl Fisch", "tap Sabine Fischer", "tap Speichern"), "10:00 / 10:15 | Sabine Fischer / Kabine 1");
                Assert.Equal(2, Run(() => repository.GetAppointments(date)).Count);
            }
            finally
            {
                foreach (var appointment in Run(() => repository.GetAppointments(date)))
                    Run(() => repository.DeleteAppointment(appointment.Id));
            }
        }

        [Fact]
        public void Login_UnknownModeAndNoSubsidiary()
        {
            // The path decides the answer. A kaputt salon fails the version probe with 500, kiosk
            // gets login mode Kiosk and any other salon gets Pin. PIN 1111 yields user 9 with no
            // privileges, and the subsidiary list is empty; every other path gets 404.
            using var service = new FakeService(path =>
                path.EndsWith("App/Version") ? (path.Contains("/kaputt/") ? (500, "Interner Fehler") : (200, "1"))
                : path.EndsWith("App/LoginMode") ? (200, path.Contains("/kiosk/") ? "Kiosk" : "Pin")
                : path.EndsWith("Users/1111") ? (200, "{\"Id\":9,\"Privileges\":[]}")
                : path.EndsWith("Subsidiaries") ? (200, "[]") : (404, ""));
            // The salon field takes name@host, where host is the host and port of the fake
            // service's URL.
            var host = service.Url.Substring("https://".Length);
            Open();
            // A version probe that fails: no login.
            Shows(Do($"type Salon kaputt@{host}", "type Passwort x", "tap Anmelden"), "Salon-Name oder Passwort ist falsch.");
            Do("answer OK");
            var screen = Do($"type Salon kiosk@{host}", "type Passwort x", "tap Anmelden");
            // The app does not take Kiosk as a login mode and reports it as None.
            Shows(screen, "MELDUNG: Fehler", "Unbekannter Anmeldemodus: None");
            Do("answer OK");
            Page<LoginScreen>();

            // Salon leer gets Pin mode, so the next screen asks for a PIN. The user found for 1111
            // has no subsidiary, and access is denied.
            Do($"type Salon leer@{host}", "tap Anmelden");
            Page<PasswordScreen>();
            screen = Do("type Passwort 1111", "tap Anmelden");
            Shows(screen, "MELDUNG: Zugriff verweigert", "Für Ihren Zugang ist keine Filiale freigegeben.");
        }
    }
}
