/*
 * Wraps an Appointment for editing: the base constructor copies the item, and this class then
 * builds observable lists of employees, additional treatments, included products and devices from
 * it. Start time, end time and duration are kept in step with one another. The duration is
 * recomputed from the main treatment and the additional treatments whenever either changes. Unless
 * the appointment is read-only, any change to the four lists marks the view model as changed.
 * PrepareReturn writes the lists back onto the data item, so ReturnDataItem is what yields an
 * appointment that includes edits to them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Device = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources.Device;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class AppointmentViewModel : CalendarItemViewModel<Appointment>
    {
        /// <summary>
        /// Set by OnCollectionChanged and never cleared in this class, so once a list has changed,
        /// HasChanges stays true for this instance.
        /// </summary>
        private bool _collectionsChanged;
        private bool _showAddedTime;
        private bool _isReadonly;

        public ObservableCollection<Employee> Employees { get; }

        public ObservableCollection<AdditionalTreatmentViewModel> AdditionalTreatments { get; }

        public ObservableCollection<IncludedProductViewModel> IncludedProducts { get; }

        public ObservableCollection<Device> Devices { get; }

        public AppointmentViewModel(Appointment item)
            : base(item)
        {
            // With no item the base leaves DataItem unset and every list here stays null, which is
            // why the Has… list properties test for null.
            if(item == null)
                return;

            // Comparisons on the nullable minutes are false for null, so the added-time section
            // shows only when set-up or wrap-up is at least one minute.
            if( item.WrapUpTime > 0 || item.SetUpTime > 0 )
            {
                ShowAddedTime = true;
            }

            Employees = new ObservableCollection<Employee>();
            // The primary employee goes first, and any entry of Employees that compares equal to
            // it with == is skipped so it is not listed twice.
            if( item.Employee != null )
            {
                Employees.Add(item.Employee);
            }
            if( item.Employees != null )
            {
                foreach( var emp in item.Employees )
                {
                    if( emp == item.Employee )
                        continue;

                    Employees.Add(emp);
                }
            }

            if( item.Treatments == null )
            {
                AdditionalTreatments = new ObservableCollection<AdditionalTreatmentViewModel>();
            }
            else
            {
                AdditionalTreatments = new ObservableCollection<AdditionalTreatmentViewModel>(item.Treatments.Select(x => new AdditionalTreatmentViewModel(x)));
            }
            // Adding or removing a treatment row changes the total, so the duration is recomputed;
            // this handler is attached even for read-only appointments.
            AdditionalTreatments.CollectionChanged += (obj, e) => { CalculateDuration(); };
            // Picking a different treatment in an existing row also changes the total;
            // CalculateDuration attaches this same handler to rows added later.
            foreach( var treatment in AdditionalTreatments )
                treatment.PropertyChanged += OnAdditionalTreatmentPropertyChanged;

            if( item.Products == null )
            {
                IncludedProducts = new ObservableCollection<IncludedProductViewModel>();
            }
            else
            {
                IncludedProducts = new ObservableCollection<IncludedProductViewModel>(item.Products.Select(x => new IncludedProductViewModel(x)));
            }

            if( item.Devices == null )
            {
                Devices = new ObservableCollection<Device>();
            }
            else
            {
                Devices = new ObservableCollection<Device>(item.Devices);
            }

            // Read-only appointments get no list change tracking, so their HasChanges reflects
            // only the copied properties.
            if( IsReadonly )
                return;

            Employees.CollectionChanged += OnCollectionChanged;
            AdditionalTreatments.CollectionChanged += OnCollectionChanged;
            IncludedProducts.CollectionChanged += OnCollectionChanged;
            Devices.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _collectionsChanged = true;
        }

        /// <summary>
        /// True if any copied property differs from the constructor snapshot, or if any of the four
        /// lists raised CollectionChanged.
        /// </summary>
        public override bool HasChanges => base.HasChanges || _collectionsChanged;

        public CancellationReason CancellationReason
        {
            get => DataItem.CancellationReason;
            set
            {
                DataItem.CancellationReason = value;
                // Setting a reason moves the appointment to the bin, and setting it back to null
                // takes it out again.
                DataItem.IsInBin = CancellationReason != null;
            }
        }

        public string Name
        {
            get => DataItem.Name;
            set => DataItem.Name = value;
        }

        public bool ShowAddedTime
        {
            get => _showAddedTime;
            set
            {
                _showAddedTime = value;
                InvokePropertyChanged(nameof(ShowAddedTime));
            }
        }

        public bool HasSetUpTime => SetUpTime > 0;

        public bool HasWrapUpTime => WrapUpTime > 0;

        public bool HasAdditionalTreatments => AdditionalTreatments != null && AdditionalTreatments.Count > 0;
        public bool HasIncludedProducts => IncludedProducts != null && IncludedProducts.Count > 0;
        public bool HasDevices => Devices != null && Devices.Count > 0;

        public TimeSpan? StartTime
        {
            get => DataItem.StartTime?.TimeOfDay;
            set
            {                
                // Only the time of day matters, so it is stored on a fixed base date. The end is
                // then moved to keep the duration: start 10:00 with a 45-minute duration gives end
                // 10:45.
                DataItem.StartTime = value == null ? (DateTime?)null : new DateTime(1900, 1, 1).Add(value.Value);
                if( StartTime != null )
                {
                    EndTime = StartTime.Value.Add(new TimeSpan(0, Duration, 0));
                }
                InvokePropertyChanged(nameof(StartTime));
            }
        }
        public TimeSpan? EndTime
        {
            get => DataItem.EndTime?.TimeOfDay;
            set
            {
                DataItem.EndTime = value == null ? (DateTime?)null : new DateTime(1900, 1, 1).Add(value.Value);
                // The duration is derived from the gap and truncated to whole minutes: start 10:00
                // and end 11:15 give 75. That Duration set recomputes the same end and stops at
                // its equality check.
                if(StartTime != null && EndTime != null )
                {
                    Duration = (int)(EndTime.Value - StartTime.Value).TotalMinutes;
                }
                InvokePropertyChanged(nameof(EndTime));
            }
        }
        public int Duration
        {
            get => DataItem.Duration;
            set
            {
                // This check ends the loop between Duration and EndTime, which would otherwise
                // keep setting each other.
                if (DataItem.Duration == value)
                    return;

                DataItem.Duration = value;
                if (StartTime != null)
                {
                    EndTime = StartTime.Value.Add(new TimeSpan(0, value, 0));
                }
            }
        }
        public int? SetUpTime
        {
            get => DataItem.SetUpTime;
            set
            {
                DataItem.SetUpTime = value;
                InvokePropertyChanged(nameof(SetUpTime));
                // HasSetUpTime depends on this value, so its binding is notified too; WrapUpTime
                // does the same for HasWrapUpTime.
                InvokePropertyChanged(nameof(HasSetUpTime));
            }
        }
        public int? WrapUpTime
        {
            get => DataItem.WrapUpTime;
            set
            {
                DataItem.WrapUpTime = value;
                InvokePropertyChanged(nameof(WrapUpTime));
                InvokePropertyChanged(nameof(HasWrapUpTime));
            }
        }

        public Treatment MainTreatment
        {
            get => DataItem.MainTreatment;
            set
            {
                // Reselecting the same treatment returns here, so set-up, wrap-up and duration are
                // not reset.
                if( Equals(value, DataItem.MainTreatment) )
                    return;

                DataItem.MainTreatment = value;
                if( value != null )
                {
                    // Set-up and wrap-up come from the chosen treatment, and they are assigned
                    // before ShowAddedTime reads the Has… properties built on them.
                    SetUpTime = value.SetUpTime;
                    WrapUpTime = value.WrapUpTime;
                    ShowAddedTime = HasSetUpTime || HasWrapUpTime;
                }
                else
                {
                    SetUpTime = null;
                    WrapUpTime = null;
                    ShowAddedTime = false;
                }
                CalculateDuration();
                InvokePropertyChanged(nameof(MainTreatment));
            }
        }

        private void CalculateDuration()
        {
            // Sums the positive durations of the main treatment and of each additional row that
            // has a treatment. A 60-minute main treatment, one 30-minute extra and one empty row
            // give 90.
            var total = 0;
            if( MainTreatment != null && MainTreatment.Duration > 0 )
            {
                total += MainTreatment.Duration.Value;
            }

            foreach( var treatment in AdditionalTreatments )
            {
                if( treatment.Treatment != null && treatment.Treatment.Duration > 0 )
                {
                    total += treatment.Treatment.Duration.Value;
                }

                // Removing before adding leaves each row with the handler exactly once, including
                // rows added after construction.
                treatment.PropertyChanged -= OnAdditionalTreatmentPropertyChanged;
                treatment.PropertyChanged += OnAdditionalTreatmentPropertyChanged;
            }

            // With no positive durations at all, the appointment falls back to five minutes
            // instead of zero.
            if(total == 0)
            {
                total = 5;
            }

            Duration = total;
        }

        private void OnAdditionalTreatmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if( e.PropertyName == nameof(AdditionalTreatmentViewModel.Treatment) )
            {
                CalculateDuration();
            }
        }

        protected override void PrepareReturn()
        {
            base.PrepareReturn();
            DataItem.Employees = Employees;
            // Rows with no treatment selected are dropped, and each kept row goes through its own
            // ReturnDataItem.
            DataItem.Treatments = AdditionalTreatments
                .Where(x => x.Treatment != null)
                .Select(x => x.ReturnDataItem())
                .ToList();
            DataItem.Products = IncludedProducts.Select(x => x.ReturnDataItem()).ToList();
            DataItem.Devices = Devices;
        }

        /// <summary>
        /// Kept only on the view model; it is not among the data item's copied properties.
        /// </summary>
        public Color Color { get; set; }

        public DateTime? ScheduledStart
        {
            get
            {
                var date = Date;
                // Without a start time the slot begins at Date itself.
                var start = StartTime ?? TimeSpan.Zero;
                return date.Add(start);
            }
        }

        public DateTime? ScheduledEnd
        {
            get
            {
                var date = Date;
                // Without an end time the slot runs to Date plus 23:59:59.
                var end = EndTime ?? new TimeSpan(23, 59, 59);
                return date.Add(end);
            }
        }

        /// <summary>
        /// Unary minus on a null set-up gives null, which ?? turns into zero. A start of 10:00 with
        /// 15 minutes of set-up gives 09:45, and WrapUpEnd extends the end the same way.
        /// </summary>
        public DateTime? SetUpStart => ScheduledStart?.AddMinutes(-SetUpTime ?? 0);
        public DateTime? WrapUpEnd => ScheduledEnd?.AddMinutes(WrapUpTime ?? 0);

        public bool IsReadonly => DataItem.IsReadonly;

        public void Ignore(string exceptionType)
        {
            DataItem.Ignore(exceptionType);
        }
    }
}
