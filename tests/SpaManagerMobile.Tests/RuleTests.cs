/*
 * Checks, one unit at a time and without the remote service, the rules the app relies on: the
 * static item cache, conversion of dates and times to and from strings, item equality by type and
 * id, copying and comparing diagnosis results, string scrambling, appointment and task view
 * models, value converters, two custom controls and the employee filter. Most tests call the code
 * directly. Tests that touch Xamarin.Forms controls go through OnPhone. OnPhone creates a
 * PhoneHost on a new temporary file and runs the test body through host.Invoke. The cache test
 * shares process-wide static state, so it clears all caches at both its start and its end. The
 * aliases make Device mean the resource model, not the Xamarin.Forms type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Net.Cysavo.SpaManager.Mobile.App.Controls;
using Net.Cysavo.SpaManager.Mobile.App.Converters;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;
using Net.Cysavo.SpaManager.Mobile.Shared.Caching;
using Net.Cysavo.SpaManager.Mobile.Shared.Model;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using SpaManagerMobile.Host;
using Xamarin.Forms;
using Xunit;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;
using Device = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources.Device;

namespace SpaManagerMobile.Tests
{
    /// <summary>The rules the jobs rest on, part by part, without the service.</summary>
    public class RuleTests
    {
        /// <summary>
        /// CacheProvider is static, so the test first empties every cache. Until something is
        /// stored for a type, GetItemCache returns null, not an empty list.
        /// </summary>
        [Fact]
        public void CacheProvider_UpdateReplaceRemoveClear()
        {
            CacheProvider.ClearAllCaches();
            Assert.Null(CacheProvider.GetItemCache<Cabin>());
            CacheProvider.UpdateCache(new List<Cabin> { new Cabin { Id = 1, Name = "A" }, new Cabin { Id = 2, Name = "B" } });
            // Update replaces the cached cabin with the equal id 1 instead of adding a third one.
            // The Device goes into its own per-type cache, so the cabins stay at A2 and B.
            CacheProvider.Update(new Cabin { Id = 1, Name = "A2" });
            CacheProvider.Update(new Device { Id = 1, Name = "Gerät" });
            Assert.Equal(new[] { "A2", "B" }, CacheProvider.GetItemCache<Cabin>().Select(c => c.Name).OrderBy(n => n));

            CacheProvider.Remove(new Cabin { Id = 2 });
            // Removing an id that is not cached, here 9, raises nothing and leaves the cache as it
            // was.
            CacheProvider.Remove(new Cabin { Id = 9 });
            Assert.Equal("A2", Assert.Single(CacheProvider.GetItemCache<Cabin>()).Name);

            CacheProvider.ClearCache<Cabin>();
            Assert.Null(CacheProvider.GetItemCache<Cabin>());
            // ClearCache drops only the cabin cache. Removing from it afterwards does not throw,
            // and the device cache still holds its one item.
            CacheProvider.Remove(new Cabin { Id = 1 });
            Assert.Single(CacheProvider.GetItemCache<Device>());
            CacheProvider.ClearAllCaches();
            Assert.Null(CacheProvider.GetItemCache<Device>());
        }

        [Fact]
        public void DateConverter_RoundTrips()
        {
            // A leap day with a single-digit hour, minute and second checks zero padding in every
            // format.
            var moment = new DateTime(2024, 2, 29, 7, 5, 9);
            Assert.Equal("07:05", DateConverter.TimeToString(moment));
            // Parsed times carry the base date 1 January 1900, and the time format drops seconds.
            Assert.Equal(new DateTime(1900, 1, 1, 7, 5, 0), DateConverter.TimeFromString("07:05"));
            Assert.Equal("20240229", DateConverter.DateToString(moment));
            Assert.Equal(moment.Date, DateConverter.DateFromString("20240229"));
            Assert.Equal("20240229 07:05:09", DateConverter.DateTimeToString(moment));
            Assert.Equal(moment, DateConverter.DateTimeFromString(DateConverter.DateTimeToString(moment)));
            // The ?? chain passes only if all three formatters turn null into null. The next line
            // checks the same for parsing empty or null strings.
            Assert.Null(DateConverter.TimeToString(null) ?? DateConverter.DateToString(null) ?? DateConverter.DateTimeToString(null));
            Assert.Null(DateConverter.TimeFromString("") ?? DateConverter.DateFromString(null) ?? DateConverter.DateTimeFromString(""));
            // The models carry dates and times through these strings.
            var appointment = new Appointment { DateProxy = "20240229", StartTimeProxy = "07:05", EndTimeProxy = "08:00" };
            Assert.Equal(("20240229", "07:05", "08:00"), (appointment.DateProxy, appointment.StartTimeProxy, appointment.EndTimeProxy));
            // The booked block: set-up time before the start, wrap-up time after the end.
            appointment.SetUpTime = 10;
            appointment.WrapUpTime = 5;
            // Worked case: the start 07:05 is minute 425, minus 10 set-up minutes gives 415
            // (06:55). The end 08:00 is minute 480, plus 5 wrap-up minutes gives 485 (08:05). Both
            // moments take their date from DateProxy.
            Assert.Equal((moment.Date.AddMinutes(415), moment.Date.AddMinutes(485)), (appointment.ScheduledStart, appointment.ScheduledEnd));
            // A task without a date string falls back to the same 1900 base date that the time
            // parser uses.
            Assert.Equal(new DateTime(1900, 1, 1), new ScheduleTask { DateProxy = null }.Date);
        }

        [Fact]
        public void BaseItem_Equality()
        {
            var cabin = new Cabin { Id = 3 };
            // Equality rests on type and id only, so a different name does not matter.
            Assert.True(cabin.Equals(new Cabin { Id = 3, Name = "other name" }));
            // The == operator and the hash code agree with Equals.
            Assert.True(cabin == new Cabin { Id = 3 });
            Assert.Equal(cabin.GetHashCode(), new Cabin { Id = 3 }.GetHashCode());
            Assert.False(cabin.Equals(new Cabin { Id = 4 }));
            Assert.True(cabin != new Cabin { Id = 4 });
            // Another type with the same id is another item.
            Assert.False(cabin.Equals(new Device { Id = 3 }));
            // Comparing with an object that is not an item, such as a string, gives false.
            Assert.False(cabin.Equals("3"));
            // Unsaved items (id 0) equal only themselves.
            var unsaved = new Cabin();
            Assert.False(unsaved.Equals(new Cabin()));
            Assert.True(unsaved.Equals(unsaved));
            // The operators take null on either side without throwing, and two nulls are equal.
            Cabin none = null;
            Assert.True(none == null);
            Assert.False(none == cabin);
            Assert.False(cabin == none);
            Assert.True(cabin != none);
            Assert.False(none != null);
        }

        [Fact]
        public void DiagnosisResult_IsSameAsIsEmptyClone()
        {
            // A result that holds only an id and a customer counts as empty, because neither is an
            // answer. Clone copies the answers but leaves Id at 0 and Customer null.
            var empty = new DiagnosisResult { Id = 7, Customer = new Customer { Id = 1 } };
            Assert.True(empty.IsEmpty());
            var clone = empty.Clone();
            Assert.True(clone.IsSameAs(empty));
            Assert.Equal(0, clone.Id);
            Assert.Null(clone.Customer);
            // Every answer part counts: it is copied, compared and makes the result non-empty.
            var parts = typeof(DiagnosisResult).GetProperties()
                .Where(p => p.DeclaringType == typeof(DiagnosisResult) && p.PropertyType != typeof(Customer) && p.PropertyType != typeof(DiagnosisField));
            // Reflection picks the properties that DiagnosisResult declares itself, except the
            // customer and field references. The count of 13 fails as soon as that set changes,
            // which makes the loop below cover any new part.
            Assert.Equal(13, parts.Count());
            foreach (var part in parts)
            {
                var answered = new DiagnosisResult();
                // Each part gets a non-default value of its type: true for bool, 2 for int, and
                // otherwise the string x. A property of any other type would make SetValue throw.
                part.SetValue(answered, part.PropertyType == typeof(bool) ? true : part.PropertyType == typeof(int) ? (object)2 : "x");
                Assert.False(answered.IsEmpty(), part.Name);
                // The comparison is checked in both directions, and a clone must equal its source.
                // So each part has to be handled alike in IsEmpty, IsSameAs and Clone.
                Assert.False(answered.IsSameAs(empty), part.Name);
                Assert.False(empty.IsSameAs(answered), part.Name);
                Assert.True(answered.Clone().IsSameAs(answered), part.Name);
            }

            // A checkbox field is answered by any text.
            var checkbox = new DiagnosisResultViewModel(new DiagnosisResult { DiagnosisField = new DiagnosisField { FieldType = DiagnosisFieldType.Checkbox } });
            checkbox.Description = "ja";
            Assert.True(checkbox.GetDataItem().IsChecked && checkbox.IsSet && checkbox.HasChanges);
            // Empty text clears both the data item's checked flag and IsSet.
            checkbox.Description = "";
            Assert.False(checkbox.GetDataItem().IsChecked || checkbox.IsSet);
        }

        [Fact]
        public void Encryption_RoundTrip()
        {
            // The values cover an ASCII host string, non-ASCII text and the empty string. Only
            // non-empty values must differ after scrambling.
            foreach (var value in new[] { "demo@localhost:7443", "Grüße 1234", "" })
            {
                var scrambled = Encryption.Scramble(value);
                Assert.True(value.Length == 0 || scrambled != value);
                Assert.Equal(value, Encryption.Unscramble(scrambled));
            }
            // Null goes through the round trip as null.
            Assert.Null(Encryption.Unscramble(Encryption.Scramble(null)));
        }

        /// <summary>
        /// Builds a 15-minute appointment from 09:00 to 09:15 with no employees and one additional
        /// treatment per given duration. Each treatment's id is 10 plus its duration, or 10 for
        /// null, so equal durations give equal ids.
        /// </summary>
        private static AppointmentViewModel Appointment(params int?[] additionalDurations) => new AppointmentViewModel(new Appointment
        {
            StartTime = new DateTime(1900, 1, 1, 9, 0, 0), EndTime = new DateTime(1900, 1, 1, 9, 15, 0), Duration = 15,
            Employees = new List<Employee>(),
            Treatments = additionalDurations.Select(d => new AdditionalTreatment { Treatment = new Treatment { Id = 10 + (d ?? 0), Duration = d } }).ToList()
        });

        [Fact]
        public void AppointmentViewModel_DurationFollowsTreatmentsAndTimes()
        {
            // A loaded additional treatment, changed: the duration follows.
            var loaded = Appointment(15);
            // Replacing the treatment of an entry loaded with the appointment recomputes the
            // duration. With no main treatment, the 20 minutes replace the 15.
            loaded.AdditionalTreatments[0].Treatment = new Treatment { Id = 2, Duration = 20 };
            Assert.Equal(20, loaded.Duration);

            var appointment = Appointment(15);
            // The main 60 minutes plus the loaded additional 15 give 75, so the end moves from
            // 09:00 to 10:15. Set-up and wrap-up come from the main treatment and turn
            // ShowAddedTime on.
            appointment.MainTreatment = new Treatment { Id = 1, Duration = 60, SetUpTime = 10, WrapUpTime = 5 };
            Assert.Equal((75, new TimeSpan(10, 15, 0)), (appointment.Duration, appointment.EndTime.Value));
            Assert.Equal((10, 5, true), (appointment.SetUpTime, appointment.WrapUpTime, appointment.ShowAddedTime));

            // Additional treatments: added, changed and removed ones count.
            var added = new AdditionalTreatmentViewModel(new AdditionalTreatment());
            appointment.AdditionalTreatments.Add(added);
            // The treatment is set only after the entry is in the collection, so the view model
            // must follow changes inside its entries: 75 + 30 = 105.
            added.Treatment = new Treatment { Id = 2, Duration = 30 };
            Assert.Equal(105, appointment.Duration);
            // Removing the loaded 15-minute entry leaves 60 + 30 = 90, which ends at 10:30.
            appointment.AdditionalTreatments.RemoveAt(0);
            Assert.Equal((90, new TimeSpan(10, 30, 0)), (appointment.Duration, appointment.EndTime.Value));

            // Without any treatment duration: at least 5 minutes.
            appointment.AdditionalTreatments.Clear();
            // A main treatment without a duration and no additional ones give the 5-minute floor.
            // Without set-up or wrap-up, the added time is hidden.
            appointment.MainTreatment = new Treatment { Id = 3 };
            Assert.Equal((5, false), (appointment.Duration, appointment.ShowAddedTime));

            // The end follows start and duration; a new end sets the duration.
            appointment.StartTime = new TimeSpan(14, 0, 0);
            Assert.Equal(new TimeSpan(14, 5, 0), appointment.EndTime);
            // A new end derives the duration from the difference, 14:50 − 14:00 = 50. A new
            // duration then moves the end back to 14:20.
            appointment.EndTime = new TimeSpan(14, 50, 0);
            Assert.Equal(50, appointment.Duration);
            appointment.Duration = 20;
            Assert.Equal(new TimeSpan(14, 20, 0), appointment.EndTime);
        }

        [Fact]
        public void AppointmentViewModel_ChangeTracking()
        {
            var appointment = Appointment(15);
            Assert.False(appointment.HasChanges);
            appointment.Memo = "neu";
            Assert.True(appointment.HasChanges);
            // PreserveState takes the current values as the new baseline, so HasChanges stays
            // false until the next edit.
            appointment.PreserveState();
            Assert.False(appointment.HasChanges);
            // Changes to the employee collection count as well, and ReturnDataItem writes them
            // back to the model.
            appointment.Employees.Add(new Employee { Id = 1 });
            Assert.True(appointment.HasChanges);
            Assert.Equal(1, appointment.ReturnDataItem().Employees.Single().Id);

            // The list of additional treatments returns only chosen ones; a read-only appointment tracks no lists.
            appointment.AdditionalTreatments.Add(new AdditionalTreatmentViewModel(new AdditionalTreatment()));
            Assert.Single(appointment.ReturnDataItem().Treatments);
            // Products and devices return as the lists hold them.
            appointment.IncludedProducts.Add(new IncludedProductViewModel(new AppointmentProduct { Quantity = 2 }));
            appointment.Devices.Add(new Device { Id = 4 });
            // Quantity is nullable, hence .Value. Each call to ReturnDataItem builds the lists
            // again from the view model.
            Assert.Equal((2, 4), (appointment.ReturnDataItem().Products.Single().Quantity.Value, appointment.ReturnDataItem().Devices.Single().Id));
            var readOnly = new AppointmentViewModel(new Appointment { IsReadonly = true });
            readOnly.Devices.Add(new Device { Id = 1 });
            // For a read-only appointment, adding a device leaves HasChanges false.
            Assert.False(readOnly.HasChanges);
        }

        [Fact]
        public void TaskViewModel_DoneKeepsItsFirstDate()
        {
            var done = new DateTime(2024, 5, 1, 8, 0, 0);
            var task = new TaskViewModel(new ScheduleTask { Id = 5, DateDone = done });
            Assert.True(task.IsDone);
            // Unticking clears DateDone and counts as a change.
            task.IsDone = false;
            Assert.Null(task.DateDone);
            Assert.True(task.HasChanges);
            // Ticking again restores the loaded date, not the current time. The task is then back
            // in its loaded state and shows no changes.
            task.IsDone = true;
            Assert.Equal(done, task.DateDone);
            Assert.False(task.HasChanges);

            var open = new TaskViewModel(new ScheduleTask { Id = 6 });
            open.IsDone = true;
            // A task that was never done gets the current time, checked within the minute before
            // the assertion.
            Assert.InRange(open.DateDone.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
            open.DateDue = null;
            // Without a due date, the task's Date falls back to 1 January 1900.
            Assert.Equal(new DateTime(1900, 1, 1), open.Date);
        }

        [Fact]
        public async System.Threading.Tasks.Task Converters()
        {
            var culture = CultureInfo.InvariantCulture;
            var grid = new GridLengthConverter { TrueLength = new GridLength(2, GridUnitType.Star) };
            Assert.Equal(new GridLength(2, GridUnitType.Star), grid.Convert(true, null, null, culture));
            // GridLengthConverter gives zero width for anything but true, null included.
            Assert.Equal(new GridLength(0), grid.Convert(false, null, null, culture));
            Assert.Equal(new GridLength(0), grid.Convert(null, null, null, culture));
            var opacity = new OpacityConverter { OpacityValue = .4m };
            // The decimal OpacityValue comes back as a double, compared to 6 decimal places. False
            // gives full opacity 1.
            Assert.Equal(.4, (double)opacity.Convert(true, null, null, culture), 6);
            Assert.Equal(1d, opacity.Convert(false, null, null, culture));
            var text = new BooleanToStringConverter { TrueString = "ja", FalseString = "nein" };
            // Null maps to the false string, just like false.
            Assert.Equal(("ja", "nein", "nein"), (text.Convert(true, null, null, culture), text.Convert(false, null, null, culture), text.Convert(null, null, null, culture)));
            Assert.Equal(false, new BooleanInversionConverter().Convert(true, null, null, culture));
            var and = new MultipleAndConverter();
            Assert.Equal(true, and.Convert(new object[] { true, true }, null, null, culture));
            Assert.Equal(false, and.Convert(new object[] { true, false }, null, null, culture));
            // MultipleAndConverter treats a null input as false.
            Assert.Equal(false, and.Convert(new object[] { true, null }, null, null, culture));
            var underline = new UnderlineConverter();
            Assert.Equal(TextDecorations.Underline, underline.Convert(true, null, null, culture));
            Assert.Equal(TextDecorations.None, underline.Convert(false, null, null, culture));
            var image = new ImageConverter();
            Assert.Null(image.Convert(null, null, null, culture));
            // ImageConverter wraps the bytes in a StreamImageSource. Opening it with a default
            // cancellation token must yield all three bytes.
            var stream = await ((StreamImageSource)image.Convert(new byte[] { 1, 2, 3 }, null, null, culture)).Stream(default);
            Assert.Equal(3, stream.Length);
        }

        /// <summary>Runs the controls on the phone host's main thread (no app needed).</summary>
        private static void OnPhone(Action<PhoneHost> test)
        {
            // Each call gets its own temporary file path for the host, opened with fresh: true.
            // The file is deleted after the host is disposed.
            var path = Path.GetTempFileName();
            using (var host = new PhoneHost(path, fresh: true)) test(host);
            File.Delete(path);
        }

        [Fact]
        public void ControlStack_FollowsItsCollection()
        {
            // The whole test runs in one host.Invoke. That call takes a function, hence the return
            // 0 at the end.
            OnPhone(host => host.Invoke(() =>
            {
                var items = new ObservableCollection<string> { "a", "b" };
                var stack = new ControlStack { ItemsSource = items };
                // Reads the label texts of the stack's children in order. Without a template, each
                // item becomes a plain label showing its string.
                string Texts() => string.Join(",", stack.Children.Select(c => ((Label)c).Text));
                Assert.Equal("a,b", Texts());
                // Setting a template rebuilds the existing children through it.
                stack.ItemTemplate = new DataTemplate(() => { var l = new Label(); l.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "<{0}>")); return l; });
                Assert.Equal("<a>,<b>", Texts());
                items.Insert(1, "x");
                items.Add("y");
                // Inserts and appends create children at the matching positions.
                Assert.Equal("<a>,<x>,<b>,<y>", Texts());
                items.RemoveAt(0);
                // Removing by index drops that child, and replacing an item by index rebuilds its
                // child.
                items[0] = "z";
                Assert.Equal("<z>,<b>,<y>", Texts());
                items.Clear();
                Assert.Equal("", Texts());
                // A new source replaces the old one, which is no longer followed.
                var other = new ObservableCollection<string> { "n" };
                stack.ItemsSource = other;
                items.Add("old");
                other.Add("m");
                Assert.Equal("<n>,<m>", Texts());
                return 0;
            }));
        }

        [Fact]
        public void BindableToolbarItem_LeavesAndRejoinsTheToolbar()
        {
            OnPhone(host =>
            {
                var page = new ContentPage();
                ToolbarItem a = new ToolbarItem { Text = "a" }, c = new ToolbarItem { Text = "c" };
                var b = new BindableToolbarItem { Text = "b" };
                var hidden = new BindableToolbarItem { Text = "h", IsVisible = false };
                string Items() => host.Invoke(() => string.Join(",", page.ToolbarItems.Select(t => t.Text)));
                // All four items are added in one call and read in a separate one. By the time of
                // the read, the one added while hidden is already gone.
                host.Invoke(() => { page.ToolbarItems.Add(a); page.ToolbarItems.Add(b); page.ToolbarItems.Add(c); page.ToolbarItems.Add(hidden); return 0; });
                // Added while hidden: it leaves once the page has taken it.
                Assert.Equal("a,b,c", Items());
                host.Invoke(() => b.IsVisible = false);
                // Hiding b removes it from the page's list.
                Assert.Equal("a,c", Items());
                host.Invoke(() => b.IsVisible = true);
                // Shown again, b returns between a and c, where it was before.
                Assert.Equal("a,b,c", Items());
                host.Invoke(() => hidden.IsVisible = true);
                // h was never on the toolbar while visible, and it joins after c.
                Assert.Equal("a,b,c,h", Items());
                // Its followers gone: it rejoins at the end.
                host.Invoke(() => { b.IsVisible = false; page.ToolbarItems.Remove(c); page.ToolbarItems.Remove(hidden); page.ToolbarItems.Add(new ToolbarItem { Text = "d" }); b.IsVisible = true; return 0; });
                // d joins after a, then b rejoins last, because the items that followed it are
                // gone.
                Assert.Equal("a,d,b", Items());
            });
        }

        /// <summary>
        /// HomeViewModel subclass that fills AllAppointments straight from models. Shown runs
        /// ApplyFilter and returns the visible appointment ids as a comma-separated list.
        /// </summary>
        private class Home : HomeViewModel
        {
            public Home(IEnumerable<Appointment> appointments) : base(DateTime.Today) =>
                AllAppointments = appointments.Select(a => new AppointmentViewModel(a)).ToList();
            /// <summary>
            /// ApplyFilter runs before Appointments is read, because the test changes
            /// SelectedEmployee between calls.
            /// </summary>
            public string Shown() { ApplyFilter(); return string.Join(",", Appointments.Select(a => a.Id)); }
        }

        [Fact]
        public void EmployeeFilter_DayViewAndCalendar()
        {
            OnPhone(host => host.Invoke(() =>
            {
                new Xamarin.Forms.Application();
                Employee anna = new Employee { Id = 1, Name = "Anna" }, lena = new Employee { Id = 3, Name = "Lena" };
                var appointments = new[]
                {
                    new Appointment { Id = 1, Employee = anna, Employees = new List<Employee> { anna } },
                    new Appointment { Id = 2, Employee = anna, Employees = new List<Employee> { anna, lena } },
                    new Appointment { Id = 3, Cabin = new Cabin { Id = 1 } },
                    new Appointment { Id = 4, Employee = lena, Employees = new List<Employee> { lena }, IsInBin = true },
                    new Appointment { Id = 5, Employee = lena, Employees = new List<Employee> { lena }, IsInTray = true }
                };
                var tasks = new[] { new ScheduleTask { Id = 6, Employee = lena }, new ScheduleTask { Id = 7 } };
                // The calendar gets only appointments 1 and 2. The day view gets all five plus
                // both tasks and is tied to home, whose SelectedEmployee drives both filters.
                var home = new Home(appointments.Take(2));
                var day = new CarouselViewModel(DateTime.Today, appointments, tasks, home);
                string Day() => string.Join(",", day.Appointments.Select(a => a.Id).Concat(day.Tasks.Select(t => t.Id)));

                // Day view: the bin and the tray never; the employee's own items and those without an employee.
                Assert.Equal("1,2,3,6,7", Day());
                home.SelectedEmployee = lena;
                // For Lena, the day view keeps 3 and 7, which have no employee, and task 6, which
                // is hers. Appointment 2 drops out because its Employee is Anna, even though Lena
                // is in its Employees. Appointments 4 and 5 stay out as bin and tray.
                Assert.Equal("3,6,7", Day());
                home.SelectedEmployee = null;
                Assert.Equal("1,2,3,6,7", Day());
                // A day whose items could not be loaded shows none of the previous day's.
                day.UpdateFrom(new CarouselViewModel(DateTime.Today.AddDays(1), null, null, home));
                Assert.Equal("", Day());
                // Calendar: an appointment shows for each of its employees.
                Assert.Equal("1,2", home.Shown());
                home.SelectedEmployee = lena;
                // The calendar matches against the Employees list, so appointment 2 shows for Lena
                // although its Employee is Anna.
                Assert.Equal("2", home.Shown());
                return 0;
            }));
        }
    }
}
