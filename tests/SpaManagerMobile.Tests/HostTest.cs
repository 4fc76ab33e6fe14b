using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Repository;
using SpaManagerMobile.Host;
using Xunit;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;
using Task = System.Threading.Tasks.Task;

// The platform stand-in keeps Xamarin.Forms in statics: one host per process at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpaManagerMobile.Tests
{
    /// <summary>A test that runs the app in the phone host against the stand-in salon service.</summary>
    public abstract class HostTest : IDisposable
    {
        /// <summary>A small PNG picture (8x8).</summary>
        protected static readonly byte[] Photo = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mN4tmofVsQwtCQArB+Tga0QEtAAAAAASUVORK5CYII=");

        public const string ServiceUrl = "https://localhost:7443/smms4";
        /// <summary>The file of the app's properties (saved login, PIN, settings) for this test.</summary>
        protected readonly string Properties = Path.GetTempFileName();
        protected PhoneHost Host;

        // The host's waits rest on timers; blocked pool threads must not delay them.
        static HostTest() => ThreadPool.SetMinThreads(16, 16);

        /// <summary>Opens the app as the phone does (fresh = no saved properties); returns the screen.</summary>
        protected string Open(bool fresh = true)
        {
            Host?.Dispose();
            Host = new PhoneHost(Properties, fresh);
            var screen = Host.Start();
            // The login screen follows the welcome screen after two seconds.
            if (fresh && !screen.Contains("Salon-Name") && Host.WaitFor("Salon-Name", TimeSpan.FromSeconds(5))) screen = Host.Screen();
            return screen;
        }

        /// <summary>Opens the app and logs in to the salon (and with the PIN, if the salon asks for one).</summary>
        protected string LoggedIn(string pin = "1234", string salon = "demo")
        {
            Open();
            var screen = Do($"type Salon {salon}@localhost:7443", $"type Passwort {salon}", "tap Anmelden");
            if (pin != null) screen = Do($"type Passwort {pin}", "tap Anmelden");
            return screen;
        }

        /// <summary>Runs the commands; fails on any error the host reports. Returns the last screen.</summary>
        protected string Do(params string[] commands)
        {
            var screen = "";
            foreach (var command in commands)
            {
                screen = Host.Do(command);
                Assert.False(screen.Contains("Fehler:"), $"> {command}\n{screen}");
            }
            return screen;
        }

        /// <summary>Taps the element whose text is exactly the given one (icon glyphs before it are allowed).</summary>
        protected string Tap(string text)
        {
            var match = Regex.Match(Host.Screen(), $@"\[(\d+)\] (?:\(Symbol \w+\) / )?{Regex.Escape(text)}(?![\p{{L}}\d])");
            Assert.True(match.Success, $"„{text}“ fehlt:\n{Host.Screen()}");
            return Do("tap " + match.Groups[1].Value);
        }

        /// <summary>The number [n] of the index-th element (0 = first) whose text contains the given text.</summary>
        protected int Nth(string text, int index = 0)
        {
            var screen = Host.Screen();
            var numbers = Regex.Matches(screen, @"\[(\d+)\] ((?:(?! [|/] \[|  \[)[^\r\n])*)")
                .Where(m => m.Groups[2].Value.Contains(text)).Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.True(numbers.Count > index, $"„{text}“ #{index} fehlt:\n{screen}");
            return numbers[index];
        }

        /// <summary>Asserts that the screen (by default the current one) shows each text.</summary>
        protected void Shows(string screen, params string[] texts)
        {
            screen ??= Host.Screen();
            foreach (var text in texts) Assert.True(screen.Contains(text), $"„{text}“ fehlt:\n{screen}");
        }

        protected string Title => Host.Screen().Split('\n')[0];

        protected T Page<T>() where T : class => Host.CurrentPage as T ?? throw new Xunit.Sdk.XunitException($"Statt {typeof(T).Name}: {Host.Screen()}");

        protected static string Day(DateTime date) => date.ToString("dd.MM.yyyy");

        /// <summary>A repository logged in as the demo salon's user with all privileges (or the given PIN).</summary>
        protected static WebRepository Repo(string pin = "1234", string salon = "demo")
        {
            var repository = new WebRepository(ServiceUrl);
            Assert.Equal("OK", Run(() => repository.Authenticate(salon, salon)));
            if (pin != null) Assert.NotNull(Run(() => repository.GetUserByPin(pin)));
            return repository;
        }

        /// <summary>Waits for a repository call off the test's thread.</summary>
        protected static T Run<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

        /// <summary>Saves an appointment of subsidiary 1 through the repository; returns its id.</summary>
        protected static int SaveAppointment(WebRepository repository, DateTime date, string start, string end, int employee, int cabin, int customer, int treatment)
        {
            var result = Run(() => repository.SaveAppointment(new Appointment
            {
                Date = date, StartTimeProxy = start, EndTimeProxy = end, Employee = new Employee { Id = employee },
                Employees = new List<Employee> { new Employee { Id = employee } }, Cabin = new Cabin { Id = cabin },
                Customer = new Customer { Id = customer }, MainTreatment = new Treatment { Id = treatment }
            }));
            Assert.True(result?.Success, result?.Message);
            return result.Data.Id;
        }

        /// <summary>Saves a task of subsidiary 1 through the repository; returns its id.</summary>
        protected static int SaveTask(WebRepository repository, DateTime date, string name, int employee, int? customer = null)
        {
            var result = Run(() => repository.SaveTask(new ScheduleTask
            {
                Date = date, Name = name, Employee = new Employee { Id = employee },
                Customer = customer == null ? null : new Customer { Id = customer.Value }
            }));
            Assert.True(result?.Success, result?.Message);
            return result.Data.Id;
        }

        public void Dispose()
        {
            Host?.Dispose();
            File.Delete(Properties);
        }
    }
}
