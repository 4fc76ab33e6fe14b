/*
 * Drives the app through the phone host, one fact per user job, checking both the screen text and
 * what the salon service stored. The HostTest helpers carry each fact: LoggedIn opens a fresh host
 * and logs in, Do sends host commands and fails as soon as a screen contains "Fehler:", Tap and
 * Nth turn visible text into element numbers, and Repo with Run reaches the service directly.
 * Facts that need their own data save it through the repository on a day weeks ahead, so it does
 * not mix with the seeded days near today, and remove it again in finally blocks. Because test
 * parallelization is off for the assembly, facts run one after another, each with its own host and
 * properties file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.App;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.TestScreens;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using SpaManagerMobile.Host;
using Xamarin.Forms;
using Xunit;

namespace SpaManagerMobile.Tests
{
    /// <summary>One test per job of the app (jobs.md), done through the phone host against the stand-in service.</summary>
    public class JobTests : HostTest
    {
        /// <summary>
        /// Reads Application.Current.Properties through Host.Invoke, so the lookup runs where the
        /// host runs app code; Job04 uses it to see which saved login keys ("uid", "pwd", "pin")
        /// survive each kind of logout.
        /// </summary>
        private bool HasProperty(string key) => Host.Invoke(() => Application.Current.Properties.ContainsKey(key));

        /// <summary>
        /// Starts the host on a pool thread instead of calling Open, because Open blocks until
        /// Start returns and the welcome screen would be gone by then; WaitFor polls it while Start
        /// is still running.
        /// </summary>
        [Fact]
        public async Task Job01_Start_WelcomeThenLoginOrSavedLogin()
        {
            Host = new PhoneHost(Properties, fresh: true);
            var start = Task.Run(() => Host.Start());
            var version = typeof(App).Assembly.GetName().Version;
            Assert.True(Host.WaitFor($"Version {version.Major}.{version.Minor}", TimeSpan.FromSeconds(5)), Host.Screen());
            // Awaiting Start before reading the screen ensures the switch from the welcome screen
            // to the login screen has finished.
            await start;
            Assert.Contains("Feld „Salon-Name“", Host.Screen());
            Page<LoginScreen>();
            Do("type Salon demo@localhost:7443", "type Passwort demo", "tap Anmelden");
            // The demo salon asks for a PIN, so a correct salon login ends on the PIN screen
            // rather than the home screen.
            Page<PasswordScreen>();

            // The saved salon login leads straight to the PIN screen, a saved PIN too to the home screen.
            Open(fresh: false);
            // Open(fresh: false) reuses the same properties file, so the salon login saved in the
            // first run is still there.
            Page<PasswordScreen>();
            Do("type Passwort 1234", "tap Anmelden");
            // This time the PIN was saved as well, so the reopened app goes straight to the home
            // screen.
            Open(fresh: false);
            Assert.Contains("Julia Meyer", Host.Screen());
            Page<TabbedHomeScreen>();
        }

        /// <summary>
        /// The "team" salon needs no PIN, so LoggedIn with pin null already ends on the home
        /// screen; "Leiste: [1] Neu" shows the toolbar offering a new item as its first element.
        /// </summary>
        [Fact]
        public void Job02_SalonLogin_PinOrAllModeAndInvalidLogin()
        {
            // All mode: the home screen at once, with all privileges (new items allowed).
            var screen = LoggedIn(pin: null, salon: "team");
            Page<TabbedHomeScreen>();
            Assert.Contains("Leiste: [1] Neu", screen);

            // After a salon logout the login fields are empty (Job04 checks that), so tapping
            // Anmelden at once must fail with the invalid-login alert, which "answer OK"
            // dismisses.
            Tap("Salon abmelden");
            screen = Do("tap Anmelden");
            Assert.Contains("Salon-Name oder Passwort ist falsch.", screen);
            Do("answer OK");
            Page<LoginScreen>();

            // A wrong password for an existing salon gets the same message as empty fields, so the
            // message does not reveal which part was wrong.
            screen = Do("type Salon demo@localhost:7443", "type Passwort falsch", "tap Anmelden");
            Assert.Contains("Salon-Name oder Passwort ist falsch.", screen);
            Do("answer OK");
            Page<LoginScreen>();

            // The salon field still holds the value typed above, so only the password has to be
            // typed again.
            Do("type Passwort demo", "tap Anmelden");
            Page<PasswordScreen>();
        }

        [Fact]
        public void Job03_EmployeeLogin_PinOpensSavedSubsidiary()
        {
            // With pin null, LoggedIn stops on the PIN screen of the demo salon.
            LoggedIn(pin: null);
            var screen = Do("type Passwort 9999", "tap Anmelden");
            Assert.Contains("Das Passwort ist falsch.", screen);
            Do("answer OK");
            Page<PasswordScreen>();

            // Without a saved subsidiary: the first one.
            screen = Do("type Passwort 1234", "tap Anmelden");
            // No subsidiary is saved yet, so the first one opens; its street name and a seeded
            // appointment of the first subsidiary prove it.
            Assert.Contains("Julia Meyer", screen);
            Assert.Contains("Friedrichstraße", screen);

            // Picking the second subsidiary saves it; after the employee logout and a new PIN
            // login the day view opens on it, shown by its own treatment and the absence of the
            // first subsidiary's appointment.
            Do("pick Auswahl Leopoldstraße");
            Tap("Mitarbeiter/-in abmelden");
            screen = Do("type Passwort 1234", "tap Anmelden");
            Assert.Contains("Aromaöl-Massage", screen);
            Assert.DoesNotContain("Julia Meyer", screen);
        }

        [Fact]
        public void Job04_Logout_EmployeeAndSalon()
        {
            LoggedIn();
            Tap("Mitarbeiter/-in abmelden");
            Page<PasswordScreen>();
            // The employee logout removes only the saved PIN; "uid" stays, which is why the app
            // returns to the PIN screen and not to the salon login.
            Assert.False(HasProperty("pin"));
            Assert.True(HasProperty("uid"));

            // Opens an appointment first, so the salon logout is tried from a screen other than
            // the home screen.
            Do("type Passwort 1234", "tap Anmelden", "tap Julia Meyer");
            Page<SingleAppointmentScreen>();
            var screen = Tap("Salon abmelden");
            Page<LoginScreen>();
            // Removing "\r" lets the check work with either line ending; the line ending right
            // after the colon means the salon field is empty.
            Assert.Contains("Feld „Salon-Name“: \n", screen.Replace("\r", ""));
            // The salon logout must remove every saved login key, not only the PIN.
            Assert.False(HasProperty("uid") || HasProperty("pwd") || HasProperty("pin"));
        }

        [Fact]
        public void Job05_DayView_SwipeDateTabsFilterSubsidiaryNewAndOpen()
        {
            var today = DateTime.Today;
            var screen = LoggedIn();
            Assert.Contains("Datum: " + Day(today), screen);
            // A day-view line reads start / end | customer / cabin | treatment / employee, with "
            // | " between the elements of one row.
            Assert.Contains("09:00 / 10:00 | Julia Meyer / Kabine 1 | Gesichtsbehandlung Classic / Anna Berger", screen);
            // The cancelled appointment sits in the bin, so the day view leaves it out although it
            // lies on this day.
            Assert.DoesNotContain("Michael Weber", screen); // cancelled: in the bin

            // Swiping left moves one day forward, shown by the date field and that day's seeded
            // appointment.
            Assert.Contains("Alex Becker", Do("swipe left"));
            Assert.Contains("Datum: " + Day(today.AddDays(1)), Host.Screen());
            screen = Do($"date Datum {Day(today.AddDays(-1))}");
            Assert.Contains("09:00 / 10:15 | Michael Weber", screen);
            // The tasks tab lists yesterday's tasks; changing the date afterwards keeps the tasks
            // tab and shows today's tasks.
            Assert.Contains("Gutschein vorbereiten", Do("tap Aufgaben"));
            Do($"date Datum {Day(today)}");
            Assert.Contains("Rückruf Frau Meyer", Host.Screen());
            Assert.Contains("Julia Meyer / Kabine 1", Do("tap Termine"));

            // The filter is a choice dialog whose first entry is the all-employees option;
            // answering with one employee narrows the list to that employee's appointments.
            screen = Do("tap Filter");
            Assert.Contains("<Alle Mitarbeiter/-innen>", screen);
            screen = Do("answer Paul Neumann");
            Assert.Contains("Thomas Schulz", screen);
            Assert.DoesNotContain("Julia Meyer", screen);
            Do("tap Filter", "answer Alle Mitarbeiter/-innen");
            // Dismissed without a choice: the filter stays.
            Assert.Contains("Julia Meyer", Do("tap Filter", "back"));

            // A new item from the appointments tab opens the appointment editor preset to the
            // shown date and 09:00.
            screen = Do("tap Neu");
            Page<EditAppointmentScreen>();
            Assert.Contains($"Datum: {Day(today)}", screen);
            Assert.Contains("Uhrzeit: 09:00", screen);
            // The open tab decides the editor: the same toolbar item on the tasks tab opens the
            // task editor.
            Do("back", "tap Aufgaben", "tap Neu");
            Page<EditTaskScreen>();
            Do("back", "tap Rückruf Frau Meyer");
            Page<SingleTaskScreen>();
            Do("back", "tap Termine", "tap Thomas Schulz");
            Assert.Contains("Hot-Stone-Massage", Host.Screen());
            Page<SingleAppointmentScreen>();

            // Picking the other subsidiary reloads the day view with that subsidiary's
            // appointments.
            Do("back", "pick Auswahl Leopoldstraße");
            Assert.Contains("Aromaöl-Massage", Host.Screen());

            // Without Schedule.EditAppointments: no new items.
            Tap("Mitarbeiter/-in abmelden");
            // PIN 5678 belongs to a user without the right to edit appointments; "] Neu" would
            // match any numbered element whose text starts with Neu, toolbar included.
            screen = Do("type Passwort 5678", "tap Anmelden");
            Page<TabbedHomeScreen>();
            Assert.DoesNotContain("] Neu", screen);
        }

        [Fact]
        public void Job06_Calendar_WeekDayOpenNewAndBackToDayView()
        {
            var today = DateTime.Today;
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 gives the days since Monday: Wednesday
            // (3) gives 9 % 7 = 2 days back, Sunday (0) gives 6 days back to the Monday before.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            LoggedIn();
            var screen = Do("tap Terminplaner");
            Page<ScheduleScreen>();
            // The week view labels its columns with a weekday abbreviation and day.month, from
            // Monday to Sunday of the current week.
            Assert.Contains($"Mo {monday:dd.MM.}", screen);
            Assert.Contains($"So {monday.AddDays(6):dd.MM.}", screen);
            // The calendar cell shows the customer and the treatment on two lines, hence
            // Environment.NewLine between them.
            Assert.Contains("Julia Meyer" + Environment.NewLine + "Gesichtsbehandlung Classic", screen);
            // Each appointment in its employee's colour.
            var colours = Host.Invoke(() => ((ScheduleViewModel)Host.CurrentPage.BindingContext).Appointments
                .Where(a => a.Date == today).ToDictionary(a => a.Id, a => a.Color));
            // The colours are read from the view model on the host, keyed by appointment id;
            // appointments 1 and 2 must carry colours 1 and 2 of ColorService, and the NotEqual
            // check makes sure those two colours differ.
            Assert.Equal(ColorService.GetColorByIndex(1), colours[1]);
            Assert.Equal(ColorService.GetColorByIndex(2), colours[2]);
            Assert.NotEqual(colours[1], colours[2]);

            // An appointment tapped in the calendar opens the same single-appointment screen as
            // from the day view.
            Do("tap Thomas Schulz");
            Assert.Contains("Hot-Stone-Massage", Host.Screen());
            Page<SingleAppointmentScreen>();
            Do("back");

            // The day view shows the calendar's date (the week's first day); an empty cell opens a new appointment.
            screen = Do("tap TAG");
            // Day mode shows only the calendar's date, the week's Monday, so Tuesday's header must
            // be missing.
            Assert.Contains($"Mo {monday:dd.MM.}", screen);
            Assert.DoesNotContain($"Di {monday.AddDays(1):dd.MM.}", screen);
            // Tap needs the exact text, so "08:00" hits the empty time cell; the editor it opens
            // is preset to that cell's date and time.
            screen = Tap("08:00");
            Page<EditAppointmentScreen>();
            Assert.Contains($"Datum: {Day(monday)}", screen);
            Assert.Contains("Uhrzeit: 08:00", screen);
            Do("back", "tap WOCHE");

            // Another week, then back to the day view on the calendar's date.
            screen = Do($"date Datum {Day(today.AddDays(14))}");
            // Today plus 14 days falls in the week two weeks on, whose Monday is monday plus 14.
            Assert.Contains($"Mo {monday.AddDays(14):dd.MM.}", screen);
            // Back on the home screen, the day view takes the calendar's date, that week's Monday,
            // not the date typed in.
            screen = Do("tap Termine");
            Page<TabbedHomeScreen>();
            Assert.Contains($"Datum: {Day(monday.AddDays(14))}", screen);

            // Without Schedule.EditAppointments: no new appointments from the calendar.
            Tap("Mitarbeiter/-in abmelden");
            screen = Do("type Passwort 5678", "tap Anmelden", "tap Terminplaner");
            Assert.DoesNotContain("] Neu", screen);
            // Without the edit right, tapping an empty cell leaves the calendar open instead of
            // opening an editor.
            Tap("08:00");
            Page<ScheduleScreen>();
        }

        [Fact]
        public void Job07_ViewAppointment_DetailsEditCancelDeleteReadonly()
        {
            // Forty days ahead keeps these appointments apart from the seeded days; the arguments
            // are date, start, end, employee, cabin, customer and treatment.
            var date = DateTime.Today.AddDays(40);
            var repository = Repo();
            // Each of the three saved appointments is cancelled, deleted or removed behind the
            // app's back below, and all three are deleted again in finally, whatever the test
            // reached.
            var cancelled = SaveAppointment(repository, date, "10:00", "11:00", 1, 1, 2, 2);
            var deleted = SaveAppointment(repository, date, "12:00", "13:00", 2, 2, 3, 3);
            var gone = SaveAppointment(repository, date, "14:00", "15:00", 3, 1, 4, 3);
            try
            {
                LoggedIn();
                var screen = Do("tap Julia Meyer");
                // The first seeded appointment's details, with the time range rendered as separate
                // elements "09:00 | - | 10:00 Uhr".
                foreach (var text in new[] { "Gesichtsbehandlung Classic", "Augenbrauen färben", "Feuchtigkeitscreme", Day(DateTime.Today),
                             "09:00 | - | 10:00 Uhr", "Rüstzeit davor: | 10 min", "Anna Berger", "Kabine 1", "Bedampfer", "Empfindliche Haut" })
                    Assert.Contains(text, screen);
                // Bearbeiten opens the editor; two backs leave the editor and then the appointment
                // screen.
                Do("tap Bearbeiten");
                Shows(Title, "Termin bearbeiten");
                Do("back", "back");

                Do($"date Datum {Day(date)}", "tap Thomas Schulz");
                // Cancelling first asks for a reason in a choice dialog; choosing one returns to
                // the day view, where the cancelled appointment no longer appears.
                screen = Do("tap Stornieren");
                Assert.Contains("AUSWAHL: Grund der Stornierung", screen);
                screen = Do("answer Krankheit");
                Page<TabbedHomeScreen>();
                Assert.DoesNotContain("Thomas Schulz", screen);
                // A cancellation does not delete: the stored appointment is in the bin and keeps
                // the chosen reason.
                var stored = Run(() => repository.GetAppointment(cancelled));
                Assert.True(stored.IsInBin);
                Assert.Equal("Krankheit", stored.CancellationReason.Name);

                Do("tap Sabine Fischer");
                // Deleting asks for confirmation and then removes the appointment from the service
                // entirely.
                screen = Do("tap Löschen");
                Assert.Contains("Möchten Sie diesen Termin wirklich löschen?", screen);
                screen = Do("answer OK");
                Assert.DoesNotContain("Sabine Fischer", screen);
                Assert.DoesNotContain(Run(() => repository.GetAppointments(date)), a => a.Id == deleted);

                // Deleted elsewhere while open: cancelling and editing show the service's message, and the screen stays.
                Do("tap Michael Weber");
                // Deleting through the repository after the screen is open leaves the app holding
                // an appointment the service no longer has.
                Run(() => repository.DeleteAppointment(gone));
                // The first cancel dialog is dismissed with back, which must change nothing; the
                // second one is answered and hits the missing appointment.
                Do("tap Stornieren", "back");
                Shows(Do("tap Stornieren", "answer Krankheit"), "Der Termin wurde nicht gefunden.");
                Do("answer OK");
                Page<SingleAppointmentScreen>();
                Shows(Do("tap Bearbeiten"), "Der Termin wurde nicht gefunden.");
                // Back from the editor: the appointment screen reloads and says so once more.
                Shows(Do("answer OK", "back"), "Der Termin wurde nicht gefunden.");
                Do("answer OK");
                Page<SingleAppointmentScreen>();
                Do("back");

                // A read-only appointment offers no changes and answers them with an alert.
                screen = Do($"date Datum {Day(DateTime.Today)}", "tap Sabine Fischer");
                // Today's seeded appointment of this customer is already billed, so its screen is
                // read-only and offers no Bearbeiten.
                Assert.Contains("Bereits abgerechnet.", screen);
                Assert.DoesNotContain("Bearbeiten", screen);
                // With no delete button shown, the view model's command is run directly on the
                // host; the lambda returns 0 only because Host.Invoke needs a result, and "show"
                // then reads the alert it raised.
                Host.Invoke(() => { ((SingleAppointmentViewModel)Host.CurrentPage.BindingContext).DeleteAppointmentCommand.Execute(null); return 0; });
                Assert.Contains("Dieser Termin kann nicht geändert werden.", Do("show"));
            }
            finally
            {
                // Deleting the already deleted appointments again is harmless here; their results
                // are not checked.
                Run(() => repository.DeleteAppointment(cancelled));
                Run(() => repository.DeleteAppointment(deleted));
                Run(() => repository.DeleteAppointment(gone));
            }
        }

        [Fact]
        public void Job08_NewAndChangedAppointment()
        {
            var date = DateTime.Today.AddDays(41);
            // The time of day down to milliseconds makes the customer's last name unique per run,
            // for example 14:03:07.123 gives "Termin140307123".
            var lastName = $"Termin{DateTime.Now:HHmmssfff}";
            var repository = Repo();
            // This appointment books employee 2 from 10:00 to 11:00 on the day, so saving Paul
            // Neumann's later appointment collides with it.
            var booked = SaveAppointment(repository, date, "10:00", "11:00", 2, 1, 4, 1);
            try
            {
                LoggedIn();
                Do($"date Datum {Day(date)}", "tap Neu");
                Shows(Title, "Neuer Termin");
                // A new customer made here is chosen here.
                Do("tap NEU", "type Vorname Nina", $"type Nachname {lastName}", "tap Speichern");
                Shows(null, $"Kundenauswahl“: Nina {lastName}");

                // Choosing the 45-minute treatment sets the end from 09:00 to 09:45, and both
                // buffer fields show 5 minutes.
                Do("type Behandlungsauswahl Mani", "tap Maniküre");
                Shows(null, "Uhrzeit: 09:00 | [", "Uhrzeit: 09:45");
                Assert.Matches(@"davor \| \[\d+\] Feld: 5 \| min \| danach \| \[\d+\] Feld: 5", Host.Screen());
                // Additional treatments add to the duration, chosen on the search screen.
                Do("tap BEHANDLUNG HINZUFÜGEN");
                // Nth counts from 0, so this is the third element marked Symbol f054, the search
                // button of the added treatment row; the added treatment moves the end to 10:00.
                Do($"tap {Nth("Symbol f054", 2)}", "type Suche Augen", "tap Augenbrauen färben");
                Shows(null, "Augenbrauen färben", "Uhrzeit: 10:00");
                // The first element marked Symbol f00d removes the added treatment, and the end
                // falls back to 09:45.
                Do($"tap {Nth("Symbol f00d")}");
                Shows(null, "Uhrzeit: 09:45");
                Assert.DoesNotContain("Augenbrauen", Host.Screen());
                // Moving the start keeps the duration: 10:00 plus 45 minutes gives 10:45.
                Do("time Uhrzeit 10:00");
                Shows(null, "Uhrzeit: 10:45");

                // Saving is refused while neither a cabin nor an employee is chosen.
                Shows(Do("tap Speichern"), "Bitte wählen Sie eine Kabine oder eine Mitarbeiterin/einen Mitarbeiter aus.");
                Do("answer OK");
                // Nth("Uhrzeit", 1) is the second time field, the end; 10:00 to 10:03 lasts 3
                // minutes, under the 5-minute minimum.
                Do($"time {Nth("Uhrzeit", 1)} 10:03");
                Shows(Do("tap Speichern"), "Ein Termin muss mindestens 5 Minuten dauern.");
                Do("answer OK");
                Do($"time {Nth("Uhrzeit", 1)} 10:45");

                // Adds a second employee and removes it again with the second f00d element, so
                // only one employee is saved.
                Do("type Mitarbeiterauswahl Paul", "tap Paul Neumann", "tap MITARBEITER/-IN HINZUFÜGEN");
                Do($"type {Nth("Mitarbeiterauswahl", 1)} Lena", "tap Lena Schmidt");
                Do($"tap {Nth("Symbol f00d", 1)}");
                Assert.DoesNotContain("Lena", Host.Screen());
                Do("pick Kabinenauswahl Kabine 2", "type Textfeld Neu angelegt");
                // The employee is booked then: "Ignorieren" saves anyway.
                Shows(Do("tap Speichern"), "Paul Neumann hat zu dieser Zeit bereits einen Termin.");
                Shows(Do("answer Ignorieren"), $"10:00 / 10:45 | Nina {lastName} / Kabine 2 | Maniküre / Paul Neumann");

                // Changed and left with back: the question saves it.
                Do($"tap Nina {lastName}", "tap Bearbeiten", "type Textfeld Geändert");
                // Leaving the changed editor with back asks whether to save; "Ja" saves through
                // the same path, so the same booking collision comes up again.
                Shows(Do("back"), "Änderungen speichern?");
                Shows(Do("answer Ja"), "Paul Neumann hat zu dieser Zeit bereits einen Termin.");
                Shows(Do("answer Ignorieren"), "Geändert");
                Page<SingleAppointmentScreen>();
                // Single fails unless exactly one appointment besides the booked one exists on the
                // day.
                var saved = Run(() => repository.GetAppointments(date)).Single(a => a.Id != booked);
                // The saved appointment keeps the moved times, one employee (2), cabin 2 and the
                // changed memo.
                Assert.Equal(("10:00", "10:45", "Maniküre", 2, 2, "Geändert"),
                    (saved.StartTimeProxy, saved.EndTimeProxy, saved.MainTreatment.Name, saved.Employees.Single().Id, saved.Cabin.Id, saved.Memo));
                Assert.Equal($"Nina {lastName}", saved.Customer.Name);
                // The added treatment was removed before saving, so the saved list of extra
                // treatments is empty.
                Assert.Empty(saved.Treatments);
            }
            finally
            {
                // Cleans the whole day, the booked appointment included.
                foreach (var appointment in Run(() => repository.GetAppointments(date)))
                    Run(() => repository.DeleteAppointment(appointment.Id));
            }
        }

        [Fact]
        public void Job09_ViewTask_DoneSwitchEditDelete()
        {
            var date = DateTime.Today.AddDays(42);
            var name = $"Aufgabe{DateTime.Now:HHmmssfff}";
            var repository = Repo();
            // The first task belongs to employee 1 and customer 2; the second, to be removed
            // behind the app's back, has no customer.
            var id = SaveTask(repository, date, name, 1, 2);
            var goneName = $"Entfällt{DateTime.Now:HHmmssfff}";
            var gone = SaveTask(repository, date, goneName, 2);
            try
            {
                LoggedIn();
                var screen = Do($"date Datum {Day(date)}", "tap Aufgaben", $"tap {name}");
                Page<SingleTaskScreen>();
                // "Schalter: aus" is the done switch in its off state.
                Shows(screen, name, "Thomas Schulz", Day(date), "Anna Berger", "Schalter: aus");
                // The done switch saves at once.
                Do("toggle Schalter");
                // Toggling the done switch stores a completion date on the service without
                // pressing Save.
                Assert.NotNull(Run(() => repository.GetTask(id)).DateDone);
                Shows(Do($"tap {name}"), "Schalter: an");
                // Tap matches the exact text, so it does not hit longer texts that merely contain
                // Bearbeiten.
                Tap("Bearbeiten");
                Shows(Title, "Aufgabe bearbeiten");
                Do("back");

                // Deleting asks for confirmation; after OK the home screen no longer lists the
                // task.
                Shows(Do("tap Löschen"), "Möchten Sie diese Aufgabe wirklich löschen?");
                screen = Do("answer OK");
                Page<TabbedHomeScreen>();
                Assert.DoesNotContain(name, screen);
                // No dialog may remain open once the deletion has returned to the home screen.
                Assert.Empty(Host.Dialogs);
                Assert.DoesNotContain(Run(() => repository.GetTasks(date)), t => t.Id == id);

                // Deleted elsewhere while open: deleting and editing show the service's message, and the screen stays.
                Do($"tap {goneName}");
                // The task vanishes from the service while its screen is open, so delete and edit
                // must both fail with the service's message.
                Run(() => repository.DeleteTask(gone));
                Shows(Do("tap Löschen", "answer OK"), "Die Aufgabe wurde nicht gefunden.");
                Do("answer OK");
                Page<SingleTaskScreen>();
                Shows(Tap("Bearbeiten"), "Die Aufgabe wurde nicht gefunden.");
                // Back from the editor lands on the task screen, which stays open.
                Do("answer OK", "back");
                Page<SingleTaskScreen>();
            }
            finally
            {
                // Deletes both tasks again; results are ignored as they may already be gone.
                Run(() => repository.DeleteTask(id));
                Run(() => repository.DeleteTask(gone));
            }
        }

        [Fact]
        public void Job10_NewAndChangedTask()
        {
            var date = DateTime.Today.AddDays(43);
            var name = $"Aufgabe{DateTime.Now:HHmmssfff}";
            var repository = Repo();
            try
            {
                LoggedIn();
                Do($"date Datum {Day(date)}", "tap Aufgaben", "tap Neu");
                Shows(Title, "Neue Aufgabe");
                // Typing into the customer field offers matches to tap; the element marked Symbol
                // f054 then opens the full search, whose choice replaces the first one.
                Do($"type Aufgabenbeschreibung {name}", "type Kundenauswahl Wag", "tap Claudia Wagner");
                Shows(null, "Kundenauswahl“: Claudia Wagner");
                Do($"tap {Nth("Symbol f054")}", "type Suche Beck", "tap Alex Becker");
                Shows(null, "Kundenauswahl“: Alex Becker");
                // A customer created with NEU in the editor becomes the task's customer right
                // away.
                Do("tap NEU", "type Vorname Tom", $"type Nachname {name}", "tap Speichern");
                Shows(null, $"Kundenauswahl“: Tom {name}");

                // The employee field is addressed by its screen text "Feld:", quoted because of
                // the colon.
                Do("type \"Feld:\" Paul", "tap Paul Neumann");
                Shows(null, "Feld: Paul Neumann");
                Do($"tap {Nth("Symbol f00d")}");
                Assert.DoesNotContain("Paul Neumann", Host.Screen());
                // After the first choice is removed with f00d, the second f054 element opens the
                // employee search.
                Do($"tap {Nth("Symbol f054", 1)}", "type Suche Lena", "tap Lena Schmidt");
                // Moves the task to the next day and marks it done before saving.
                Do($"date Datum {Day(date.AddDays(1))}", "toggle Schalter", "type Textfeld Notiz", "tap Speichern");
                Page<TabbedHomeScreen>();
                var task = Run(() => repository.GetTasks(date.AddDays(1))).Single(t => t.Name == name);
                // Employee 3 is the employee chosen in the search; IsDone reflects the toggled
                // switch.
                Assert.Equal(($"Tom {name}", 3, "Notiz", true), (task.Customer.Name, task.Employee.Id, task.Memo, task.IsDone));

                // Changed and left with back: the question saves it.
                Do($"date Datum {Day(date.AddDays(1))}", $"tap {name}", "tap Bearbeiten", $"type Aufgabenbeschreibung {name}X");
                // Leaving the changed editor with back asks to save; "Ja" saves the new name and
                // returns to the task screen.
                Shows(Do("back"), "Änderungen speichern?");
                Do("answer Ja");
                Page<SingleTaskScreen>();
                Assert.Equal(name + "X", Run(() => repository.GetTask(task.Id)).Name);
            }
            finally
            {
                // Cleans all tasks of the day the task was moved to.
                foreach (var task in Run(() => repository.GetTasks(date.AddDays(1))))
                    Run(() => repository.DeleteTask(task.Id));
            }
        }

        [Fact]
        public void Job11_CustomerDetails_ByPrivilege()
        {
            LoggedIn();
            // The first tap opens the appointment, the second tap on the customer's name opens the
            // customer details.
            var screen = Do("tap Julia Meyer", "tap Julia Meyer");
            Page<CustomerDetailsScreen>();
            Shows(screen, "Julia | Meyer", "Lindenstraße 4", "10117 | Berlin", "0171 2345678", "julia.meyer@example.com",
                "Bevorzugt Termine am Vormittag.", "Feuchtigkeitscreme");
            Tap("Bearbeiten");
            Shows(null, "Feld „Vorname“: Julia");
            Do("back");
            Tap("Termine");
            Page<AppointmentHistoryScreen>();
            Do("back");
            Tap("Anamnese");
            Page<EditDiagnosisScreen>();
            Do("back");
            Tap("Fotos");
            Page<PhotoDocumentationScreen>();

            // Without Customers.ReadAddress and Customers.Edit: no address, no editing.
            Tap("Mitarbeiter/-in abmelden");
            // Logs in with PIN 5678, the user lacking the address and edit rights, and opens the
            // same customer.
            screen = Do("type Passwort 5678", "tap Anmelden", "tap Julia Meyer", "tap Julia Meyer");
            Shows(screen, "Julia | Meyer", "0171 2345678");
            Assert.DoesNotContain("Lindenstraße", screen);
            Assert.DoesNotContain("Bearbeiten", screen);
        }

        [Fact]
        public void Job12_ChangedCustomer_NameRequiredAndBackQuestion()
        {
            var name = $"Kunde{DateTime.Now:HHmmssfff}";
            var date = DateTime.Today.AddDays(44);
            var repository = Repo();
            // The new customer is linked to a task, so the app reaches the customer through the
            // task screen.
            var customer = Run(() => repository.SaveCustomer(new Customer { FirstName = "Eva", LastName = name })).Data;
            var task = SaveTask(repository, date, name, 1, customer.Id);
            try
            {
                LoggedIn();
                Do($"date Datum {Day(date)}", "tap Aufgaben", $"tap {name}", $"tap Eva {name}");
                Tap("Bearbeiten");
                Page<EditCustomerDetailsScreen>();
                // Typing without a value clears a field; with both names empty, saving is refused.
                Shows(Do("type Vorname", "type Nachname", "tap Speichern"), "Bitte geben Sie einen Vor- oder Nachnamen ein.");
                // Fills every field of the form before leaving it with back.
                Do("answer OK", "pick Anrede Herr", "type Vorname Max", $"type Nachname {name}", "type Anschrift Hafenweg 2",
                    "type PLZ 20095", "type Ort Hamburg", "type Telefon(mobil) 0170 111", "type Telefon(privat) 040 222",
                    "type E-Mail max@example.com", "type Textfeld Stammkunde");
                Shows(Do("back"), "Änderungen speichern?");
                var screen = Do("answer Ja");
                Page<CustomerDetailsScreen>();
                Shows(screen, $"Max | {name}", "Hafenweg 2", "20095 | Hamburg", "0170 111", "040 222", "max@example.com", "Stammkunde");
                var saved = Run(() => repository.GetCustomer(customer.Id));
                // The salutation "Herr" is stored as Gender 0.
                Assert.Equal((0, "Max", "Hafenweg 2", "Hamburg", "max@example.com"), (saved.Gender, saved.FirstName, saved.Address, saved.City, saved.EMailAddress));
            }
            finally
            {
                // Only the task is removed; the customer made above stays on the service.
                Run(() => repository.DeleteTask(task));
            }
        }

        [Fact]
        public void Job13_AppointmentHistory_OpensAnAppointment()
        {
            var today = DateTime.Today;
            LoggedIn();
            Do("tap Julia Meyer");
            var screen = Tap("Terminübersicht");
            Page<AppointmentHistoryScreen>();
            // History lines read date / start | - | end Uhr | treatment | employee / cabin;
            // entries from yesterday, today and a week on must appear.
            Shows(screen, "für Frau Julia Meyer", $"{Day(today.AddDays(-1))} / 14:00 | - | 14:45 Uhr | Maniküre | Lena Schmidt / Kabine 2",
                $"{Day(today)} / 09:00", $"{Day(today.AddDays(7))} / 09:00");
            // Tapping the date of the entry a week ahead opens that appointment.
            screen = Do($"tap {Day(today.AddDays(7))}");
            Page<SingleAppointmentScreen>();
            Shows(screen, "Paul Neumann", Day(today.AddDays(7)));
        }

        [Fact]
        public void Job14_Anamnesis_EditSaveAndReadOnly()
        {
            var repository = Repo();
            // The customer's current anamnesis answers are kept so finally can write them back
            // after the test changes them.
            var saved = Run(() => repository.GetDiagnosisResults(1));
            try
            {
                LoggedIn();
                Do("tap Julia Meyer", "tap Julia Meyer");
                Tap("Anamnese");
                // With the edit right every field shows, answered or not, together with a save
                // button.
                Shows(null, "Feld „Allergien“: Nickel, Duftstoffe", "Feld „Hauttyp“: Trocken, empfindlich", "Feld „Diabetes“: ", "<Speichern>");
                Do("type Medikamente Ibuprofen");
                Shows(Do("back"), "Änderungen speichern?");
                // "Nein" discards the change, which the reopened form confirms.
                Do("answer Nein");
                Page<CustomerDetailsScreen>();
                Tap("Anamnese");
                Assert.DoesNotContain("Ibuprofen", Host.Screen());
                Do("type Medikamente Ibuprofen", "tap Speichern");
                Page<CustomerDetailsScreen>();
                // The answer is saved for diagnosis field 2, the Medikamente field.
                Assert.Contains(Run(() => repository.GetDiagnosisResults(1)), r => r.Description == "Ibuprofen" && r.DiagnosisField.Id == 2);

                // Without Customers.Edit: only the answered fields, read-only.
                Tap("Mitarbeiter/-in abmelden");
                Do("type Passwort 5678", "tap Anmelden", "tap Julia Meyer", "tap Julia Meyer");
                var screen = Tap("Anamnese");
                // Without the edit right only answered fields appear, each marked inactive, and no
                // save button is shown.
                Shows(screen, "Feld „Medikamente“: Ibuprofen (inaktiv)", "Feld „Allergien“: Nickel, Duftstoffe (inaktiv)");
                Assert.DoesNotContain("Diabetes", screen);
                Assert.DoesNotContain("Speichern", screen);
            }
            finally
            {
                // Writes back the answers read before the test.
                Run(() => repository.SaveDiagnosisResults(saved));
            }
        }

        [Fact]
        public void Job15_PhotoDocumentation_TakeAndPick()
        {
            // The temporary file holds the picture that the host's photo command hands to both the
            // camera and the gallery.
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, Photo);
            var repository = Repo();
            // Ids present before the test; new images are found and cleaned up by their absence
            // from this list.
            var before = Run(() => repository.GetCustomerImages(1)).Select(i => i.Id).ToList();
            try
            {
                LoggedIn();
                Do("tap Julia Meyer", "tap Julia Meyer");
                Tap("Fotos");
                Shows(null, "Ausgangsbefund");
                // Each of the two buttons uploads one copy of the same picture.
                Do($"photo {file}", "tap Foto aufnehmen", "tap Aus Galerie hinzufügen");
                // Uploaded and listed, newest first.
                var photos = Host.Screen().Split('\n').Where(l => l.Contains("Bild: (Bilddaten)")).ToList();
                // Exactly two new rows are listed; the first carries today's date and the seeded
                // first-finding picture is last, so the list runs newest first.
                Assert.Equal(before.Count + 2, photos.Count);
                Assert.Contains(Day(DateTime.Today), photos[0]);
                Assert.Contains("Ausgangsbefund", photos.Last());
                // Two new images on the service hold exactly the bytes of the picture.
                Assert.Equal(2, Run(() => repository.GetCustomerImages(1)).Count(i => !before.Contains(i.Id) && i.ImageData.SequenceEqual(Photo)));
                Do($"tap {Nth("Bild:")}");
                Page<SinglePhotoScreen>();
            }
            finally
            {
                // "photo" without a file resets the host's picture source; Host may still be null
                // if LoggedIn failed.
                Host?.Do("photo");
                File.Delete(file);
                foreach (var image in Run(() => repository.GetCustomerImages(1)).Where(i => !before.Contains(i.Id)))
                    Run(() => repository.DeleteCustomerImage(image.Id));
            }
        }

        [Fact]
        public void Job16_SinglePhoto_RenameClearDelete()
        {
            var name = $"Foto{DateTime.Now:HHmmssfff}";
            var repository = Repo();
            // Saves an image with a unique description so the test can find and tap it in the
            // list.
            var id = Run(() => repository.SaveCustomerImage(new CustomerImage
                { Customer = new Customer { Id = 1 }, Date = DateTime.Now, ImageData = Photo, Description = name })).Data.Id;
            try
            {
                LoggedIn();
                Do("tap Julia Meyer", "tap Julia Meyer");
                Tap("Fotos");
                var screen = Do($"tap {name}");
                Page<SinglePhotoScreen>();
                Shows(screen, "Bild: (Bilddaten)", name);
                // Renaming opens a prompt; its answer is shown and saved on the service at once.
                Shows(Tap("Umbenennen"), "EINGABE: Foto umbenennen");
                Shows(Do("prompt Nach der Behandlung"), "Nach der Behandlung");
                Assert.Equal("Nach der Behandlung", Run(() => repository.GetCustomerImages(1)).Single(i => i.Id == id).Description);
                // Confirming the prompt with OK, without typing, removes the description, which is
                // then null on the service.
                Tap("Umbenennen");
                Assert.DoesNotContain("Nach der Behandlung", Do("answer OK"));
                Assert.Null(Run(() => repository.GetCustomerImages(1)).Single(i => i.Id == id).Description);
                // Deleting asks no question and returns to the photo list.
                Tap("Löschen");
                Page<PhotoDocumentationScreen>();
                Assert.DoesNotContain(Run(() => repository.GetCustomerImages(1)), i => i.Id == id);
            }
            finally
            {
                Run(() => repository.DeleteCustomerImage(id));
            }
        }

        [Fact]
        public void Job17_SearchScreens_NarrowAndReturnTheChoice()
        {
            LoggedIn();
            Do("tap Neu");
            // The first Symbol f054 element opens the customer search; lower-case "mey" still
            // finds the capitalised name and drops others.
            var screen = Do($"tap {Nth("Symbol f054")}", "type Suche mey");
            Shows(screen, "Julia Meyer");
            Assert.DoesNotContain("Thomas Schulz", screen);
            Do("tap Julia Meyer");
            Shows(null, "Kundenauswahl“: Julia Meyer");

            screen = Do($"tap {Nth("Symbol f054", 1)}", "type Suche stone");
            Shows(screen, "Hot-Stone-Massage");
            Assert.DoesNotContain("Maniküre", screen);
            Do("tap Hot-Stone-Massage");
            // Choosing this treatment sets the end to 10:15 from the 09:00 start.
            Shows(null, "Behandlungsauswahl“: Hot-Stone-Massage", "Uhrzeit: 10:15");

            screen = Do($"tap {Nth("Symbol f054", 2)}", "type Suche berg");
            Shows(screen, "Anna Berger");
            Assert.DoesNotContain("Paul Neumann", screen);
            Do("tap Anna Berger");
            Shows(null, "Mitarbeiterauswahl“: Anna Berger");
            // Leaving the editor with unsaved choices asks to save; "Nein" discards them and
            // returns home.
            Do("back", "answer Nein");
            Page<TabbedHomeScreen>();
        }

        [Fact]
        public void Job18_About_VersionAndLinks()
        {
            LoggedIn();
            var version = typeof(App).Assembly.GetName().Version;
            var screen = Tap("Über");
            Page<InfoScreen>();
            // The info screen shows major, minor and build of the App assembly.
            Shows(screen, $"Version {version.Major}.{version.Minor} (Build {version.Build})", "<E-Mail schreiben>", "<Webseite öffnen>");
            // Walks the page's scroll view and stack to its buttons and compares their commands
            // with the view model's, in order, so links are checked without opening mail or a
            // browser.
            var links = Host.Invoke(() => ((StackLayout)((ScrollView)((ContentPage)Host.CurrentPage).Content).Content).Children
                .OfType<Button>().Select(b => b.Command).ToList());
            var model = Host.Invoke(() => (InfoViewModel)Host.CurrentPage.BindingContext);
            Assert.Equal(new[] { model.MailToCommand, model.OpenUrlCommand }, links);
        }

        [Fact]
        public void Job19_ServiceError_ShowsItsMessage()
        {
            var date = DateTime.Today.AddDays(45);
            var repository = Repo();
            // The appointment is for customer 5 on a day of its own, forty-five days ahead.
            var id = SaveAppointment(repository, date, "10:00", "11:00", 1, 1, 5, 1);
            try
            {
                LoggedIn();
                Shows(Do($"date Datum {Day(date)}"), "Claudia Wagner");
            }
            finally
            {
                // The appointment is deleted while the day view still lists it; the tap after this
                // block must show the service's error message.
                Assert.True(Run(() => repository.DeleteAppointment(id)));
            }
            // Gone from the service meanwhile: its error answer shows.
            Shows(Do("tap Claudia Wagner"), "MELDUNG: Fehler", "Der Termin wurde nicht gefunden.");
        }

        [Fact]
        public void Job20_DeveloperScreens_ShowTheirContent()
        {
            // Opens the app without a login; the developer screens are set directly as the main
            // page.
            Open();
            // Replaces the main page on the host and returns the screen text of the new page.
            string Show(Func<Page> create)
            {
                Host.Invoke(() => Application.Current.MainPage = create());
                return Host.Screen();
            }

            Show(() => new TestScreen());
            // The test screen's stack must hold five children, and its background must match the
            // SpaOffWhite colour resource.
            Assert.Equal(5, Host.Invoke(() => ((StackLayout)((ScrollView)((TestScreen)Host.CurrentPage).Content).Content).Children.Count));
            Assert.Equal(Host.Invoke(() => (Color)Application.Current.Resources["SpaOffWhite"]), Host.Invoke(() => Host.CurrentPage.BackgroundColor));
            Shows(Show(() => new GridLayoutTest()), "9:00", "Erika Muster", "Pediküre");
            // The schedule test screen shows today's day.month and its 08:00 slot.
            Shows(Show(() => new SfScheduleTestScreen()), $"{DateTime.Today:dd.MM.}", "08:00");
            Shows(Show(() => new StackLabelTestScreen()), "• [1] Petra", "Angelique", "Dorothee", "Beate", "Olivia");
        }
    }
}
