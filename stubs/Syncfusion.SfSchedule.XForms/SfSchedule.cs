// Stand-in for Syncfusion's SfSchedule (Xamarin.Forms): a day/week agenda made of plain Xamarin.Forms views,
// with only the members the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    /// <summary>
    /// Only the day and week views exist in this stub, while Syncfusion's enum also offers
    /// work-week, month and timeline views.
    /// </summary>
    public enum ScheduleView
    {
        DayView,
        WeekView
    }

    // Property names read by reflection from the DataSource items; unset names fall back to StartTime, EndTime, Subject, Color.
    public class ScheduleAppointmentMapping
    {
        public string SubjectMapping { get; set; }
        public string ColorMapping { get; set; }
        public string StartTimeMapping { get; set; }
        public string EndTimeMapping { get; set; }
    }

    public class HeaderStyle
    {
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; }
    }

    public class ViewHeaderStyle
    {
        public Color DayTextColor { get; set; } = Color.Default;
        public Color CurrentDayTextColor { get; set; } = Color.Default;
        public Color DateTextColor { get; set; } = Color.Default;
        public Color CurrentDateTextColor { get; set; } = Color.Default;
        public double DayFontSize { get; set; }
        public double DateFontSize { get; set; }
    }

    public class SelectionStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public double BorderThickness { get; set; }
        public double BorderCornerRadius { get; set; }
    }

    public class WeekLabelSettings
    {
        public string TimeFormat { get; set; } = "HH:mm";
    }

    public class DayLabelSettings
    {
        public string TimeFormat { get; set; } = "HH:mm";
    }

    // StartHour/EndHour default to 8-20 here (free cells are listed one per hour, so a whole day would be long).
    public class ViewSettings
    {
        public double StartHour { get; set; } = 8;
        public double EndHour { get; set; } = 20;
        /// <summary>
        /// The colors and stroke widths here are not applied in this stub; only StartHour, EndHour
        /// and the label settings' TimeFormat shape the output, while Syncfusion's control paints
        /// its time slots and lines with them.
        /// </summary>
        public Color NonWorkingHoursTimeSlotColor { get; set; } = Color.Default;
        public Color NonWorkingHoursTimeSlotBorderColor { get; set; } = Color.Default;
        public double TimeSlotBorderStrokeWidth { get; set; }
        public double VerticalLineStrokeWidth { get; set; }
        public Color VerticalLineColor { get; set; } = Color.Default;
    }

    public class WeekViewSettings : ViewSettings
    {
        public WeekLabelSettings WeekLabelSettings { get; set; } = new WeekLabelSettings();
    }

    public class DayViewSettings : ViewSettings
    {
        public DayLabelSettings DayLabelSettings { get; set; } = new DayLabelSettings();
    }

    public class AppointmentLoadedEventArgs : EventArgs
    {
        public object appointment { get; set; }
        public View view { get; set; }
    }

    public class CellTappedEventArgs : EventArgs
    {
        public object Appointment { get; set; }
        public DateTime Datetime { get; set; }
    }

    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public List<DateTime> visibleDates { get; set; }
    }

    // Views: ContentView -> ScrollView -> StackLayout with, for each visible day, a header Label ("Mo 14.12."),
    // one view per appointment of that day (the OnAppointmentLoadedEvent handler's view, else a Label) and a horizontal
    // StackLayout of free hour cells ("08:00"). Appointment views and free cells carry a TapGestureRecognizer command.
    public class SfSchedule : ContentView
    {
        /// <summary>
        /// Day names and the "dd.MM." date are fixed German text here, and the Locale property is
        /// stored but never read, whereas Syncfusion's control localizes its headers by Locale.
        /// </summary>
        private static readonly string[] DayNames = { "So", "Mo", "Di", "Mi", "Do", "Fr", "Sa" };

        public static readonly BindableProperty ScheduleViewProperty = BindableProperty.Create(nameof(ScheduleView),
            typeof(ScheduleView), typeof(SfSchedule), ScheduleView.DayView,
            propertyChanged: (b, o, n) => ((SfSchedule)b).UpdateVisibleDates());

        public static readonly BindableProperty MoveToDateProperty = BindableProperty.Create(nameof(MoveToDate),
            typeof(DateTime?), typeof(SfSchedule), null,
            propertyChanged: (b, o, n) => ((SfSchedule)b).UpdateVisibleDates());

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource),
            typeof(IEnumerable), typeof(SfSchedule), null,
            propertyChanged: (b, o, n) => ((SfSchedule)b).OnDataSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty VisibleDatesChangedCommandProperty = BindableProperty.Create(nameof(VisibleDatesChangedCommand),
            typeof(ICommand), typeof(SfSchedule), null,
            propertyChanged: (b, o, n) => ((SfSchedule)b).RaiseVisibleDatesChanged());

        public static readonly BindableProperty CellTappedCommandProperty = BindableProperty.Create(nameof(CellTappedCommand),
            typeof(ICommand), typeof(SfSchedule), null);

        private List<DateTime> _visibleDates;
        private int _firstDayOfWeek = 1;
        private ScheduleAppointmentMapping _appointmentMapping;
        private WeekViewSettings _weekViewSettings = new WeekViewSettings();
        private DayViewSettings _dayViewSettings = new DayViewSettings();

        public SfSchedule()
        {
            SyncfusionLicenseProvider.CheckLicense();
            UpdateVisibleDates();
        }

        public event EventHandler<AppointmentLoadedEventArgs> OnAppointmentLoadedEvent;

        public ScheduleView ScheduleView
        {
            get => (ScheduleView)GetValue(ScheduleViewProperty);
            set => SetValue(ScheduleViewProperty, value);
        }

        public DateTime? MoveToDate
        {
            get => (DateTime?)GetValue(MoveToDateProperty);
            set => SetValue(MoveToDateProperty, value);
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public ICommand VisibleDatesChangedCommand
        {
            get => (ICommand)GetValue(VisibleDatesChangedCommandProperty);
            set => SetValue(VisibleDatesChangedCommandProperty, value);
        }

        public ICommand CellTappedCommand
        {
            get => (ICommand)GetValue(CellTappedCommandProperty);
            set => SetValue(CellTappedCommandProperty, value);
        }

        // 1 = Sunday ... 7 = Saturday.
        public int FirstDayOfWeek
        {
            get => _firstDayOfWeek;
            set { _firstDayOfWeek = value; UpdateVisibleDates(); }
        }

        /// <summary>
        /// TimeInterval, TimeIntervalHeight, AllowAppointmentDrag, HeaderHeight, ViewHeaderHeight,
        /// HeaderStyle and SelectionStyle are only stored in this stub and change nothing drawn,
        /// unlike in Syncfusion's control; free cells stay one hour long whatever TimeInterval is,
        /// and appointments cannot be dragged.
        /// </summary>
        public double TimeInterval { get; set; }
        public double TimeIntervalHeight { get; set; }
        public string Locale { get; set; }
        public bool AllowAppointmentDrag { get; set; }
        public double HeaderHeight { get; set; }
        public double ViewHeaderHeight { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        /// <summary>
        /// Of ViewHeaderStyle only DayTextColor, CurrentDayTextColor and DayFontSize reach the
        /// header, because day name and date share one Label here; the date colors and DateFontSize
        /// are ignored, unlike in Syncfusion's control.
        /// </summary>
        public ViewHeaderStyle ViewHeaderStyle { get; set; }
        public SelectionStyle SelectionStyle { get; set; }

        public ScheduleAppointmentMapping AppointmentMapping
        {
            get => _appointmentMapping;
            set { _appointmentMapping = value; Render(); }
        }

        public WeekViewSettings WeekViewSettings
        {
            get => _weekViewSettings;
            set { _weekViewSettings = value; Render(); }
        }

        public DayViewSettings DayViewSettings
        {
            get => _dayViewSettings;
            set { _dayViewSettings = value; Render(); }
        }

        private void UpdateVisibleDates()
        {
            var date = (MoveToDate ?? DateTime.Today).Date;
            var dates = new List<DateTime> { date };
            if (ScheduleView == ScheduleView.WeekView)
            {
                var firstDay = (FirstDayOfWeek >= 1 && FirstDayOfWeek <= 7 ? FirstDayOfWeek : 1) - 1;
                var start = date.AddDays(-(((int)date.DayOfWeek - firstDay + 7) % 7));
                dates = Enumerable.Range(0, 7).Select(i => start.AddDays(i)).ToList();
            }
            if (_visibleDates != null && _visibleDates.SequenceEqual(dates))
                return;
            _visibleDates = dates;
            Render();
            RaiseVisibleDatesChanged();
        }

        private void RaiseVisibleDatesChanged()
        {
            var args = new VisibleDatesChangedEventArgs { visibleDates = new List<DateTime>(_visibleDates) };
            if (VisibleDatesChangedCommand?.CanExecute(args) == true)
                VisibleDatesChangedCommand.Execute(args);
        }

        private void OnDataSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null)
                oldSource.CollectionChanged -= OnCollectionChanged;
            if (newSource != null)
                newSource.CollectionChanged += OnCollectionChanged;
            Render();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Render();

        private void Render()
        {
            if (_visibleDates == null)
                return;
            var week = ScheduleView == ScheduleView.WeekView;
            var settings = week ? (ViewSettings)WeekViewSettings : DayViewSettings;
            var startHour = (int)Math.Floor(settings?.StartHour ?? 8);
            var endHour = (int)Math.Ceiling(settings?.EndHour ?? 20);
            var timeFormat = (week ? WeekViewSettings?.WeekLabelSettings?.TimeFormat : DayViewSettings?.DayLabelSettings?.TimeFormat) ?? "HH:mm";
            var mapping = AppointmentMapping ?? new ScheduleAppointmentMapping();

            var items = (DataSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(x => x != null)
                .Select(x => new
                {
                    Item = x,
                    Start = ReadProperty(x, mapping.StartTimeMapping, "StartTime") as DateTime?,
                    End = ReadProperty(x, mapping.EndTimeMapping, "EndTime") as DateTime?
                })
                .Where(x => x.Start != null)
                .OrderBy(x => x.Start)
                .ToList();

            var root = new StackLayout { Spacing = 2 };
            foreach (var day in _visibleDates)
            {
                var isToday = day == DateTime.Today;
                var header = new Label { Text = DayNames[(int)day.DayOfWeek] + " " + day.ToString("dd.MM.", CultureInfo.InvariantCulture) };
                if (ViewHeaderStyle != null)
                {
                    header.TextColor = isToday ? ViewHeaderStyle.CurrentDayTextColor : ViewHeaderStyle.DayTextColor;
                    if (ViewHeaderStyle.DayFontSize > 0)
                        header.FontSize = ViewHeaderStyle.DayFontSize;
                }
                root.Children.Add(header);

                var dayItems = items.Where(x => x.Start.Value.Date == day).ToList();
                foreach (var x in dayItems)
                {
                    var args = new AppointmentLoadedEventArgs { appointment = x.Item };
                    OnAppointmentLoadedEvent?.Invoke(this, args);
                    var view = args.view ?? new Label
                    {
                        Text = $"{x.Start:HH:mm}-{x.End ?? x.Start:HH:mm} {ReadProperty(x.Item, mapping.SubjectMapping, "Subject")}",
                        BackgroundColor = ReadProperty(x.Item, mapping.ColorMapping, "Color") as Color? ?? Color.Default
                    };
                    AddTap(view, x.Item, x.Start.Value);
                    root.Children.Add(view);
                }

                var freeCells = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
                for (var hour = startHour; hour < endHour; hour++)
                {
                    var slotStart = day.AddHours(hour);
                    var slotEnd = slotStart.AddHours(1);
                    if (dayItems.Any(x => x.Start < slotEnd && (x.End > slotStart || x.Start >= slotStart)))
                        continue;
                    var cell = new Label { Text = slotStart.ToString(timeFormat, CultureInfo.InvariantCulture), FontSize = 10 };
                    AddTap(cell, null, slotStart);
                    freeCells.Children.Add(cell);
                }
                if (freeCells.Children.Count > 0)
                    root.Children.Add(freeCells);
            }
            Content = new ScrollView { Content = root };
        }

        private void AddTap(View view, object appointment, DateTime dateTime)
        {
            view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    var args = new CellTappedEventArgs { Appointment = appointment, Datetime = dateTime };
                    if (CellTappedCommand?.CanExecute(args) == true)
                        CellTappedCommand.Execute(args);
                })
            });
        }

        private static object ReadProperty(object item, string name, string defaultName)
        {
            return item.GetType().GetProperty(string.IsNullOrEmpty(name) ? defaultName : name)?.GetValue(item);
        }
    }
}
