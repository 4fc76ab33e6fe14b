// Stand-in for the salon's web service (which can't be had here): the salons and the data each
// keeps in memory, loaded from seed.json with days counted from the day the service starts.
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Application;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScheduleTask = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule.Task;

namespace SalonService
{
    public class Salon
    {
        public static readonly string[] AllPrivileges =
        {
            Privileges.EditCustomers, Privileges.ReadCustomerAddress, Privileges.EditAppointments, Privileges.EditAppointmentMemos
        };

        public string Catalog { get; set; }
        public string Password { get; set; }
        public LoginModes LoginMode { get; set; }
        public List<SalonUser> Users { get; set; }

        [JsonIgnore]
        public SalonStore Store { get; set; }

        public static List<Salon> Load(string path)
        {
            var root = JObject.Parse(File.ReadAllText(path));
            var salons = root["Salons"].ToObject<List<Salon>>();
            foreach (var salon in salons)
            {
                // Each salon gets its own copy of the data, so changes in one never show in another.
                salon.Store = SalonStore.Load((JObject)root["Data"], DateTime.Today);
                foreach (var user in salon.Users)
                {
                    user.User.Employee = SalonStore.Find(salon.Store.Branches.Values.SelectMany(x => x.Employees), user.User.Employee);
                    user.User.Privileges = user.Privileges.Select(x => new Privilege
                    {
                        Id = Array.IndexOf(AllPrivileges, x) + 1,
                        GroupName = x.Split('.')[0],
                        Name = x.Split('.')[1]
                    }).ToList();
                }
            }
            return salons;
        }
    }

    public class SalonUser
    {
        public string Pin { get; set; }
        public User User { get; set; }
        public List<string> Privileges { get; set; }
    }

    /// <summary>
    /// The lookups of one subsidiary.
    /// </summary>
    public class Branch
    {
        public List<Employee> Employees { get; set; }
        public List<Cabin> Cabins { get; set; }
        public List<Device> Devices { get; set; }
        public List<Treatment> Treatments { get; set; }
        public List<RetailProduct> RetailProducts { get; set; }
    }

    public class SalonStore
    {
        private int _lastId = 1000;

        public List<Subsidiary> Subsidiaries { get; } = new List<Subsidiary>();
        public Dictionary<int, Branch> Branches { get; } = new Dictionary<int, Branch>();
        public List<Customer> Customers { get; set; }
        public List<CancellationReason> CancellationReasons { get; set; }
        public List<DiagnosisGroup> DiagnosisLayout { get; set; }
        public List<DiagnosisResult> DiagnosisResults { get; set; }
        public List<CustomerImage> CustomerImages { get; } = new List<CustomerImage>();
        public List<Appointment> Appointments { get; } = new List<Appointment>();
        public List<ScheduleTask> Tasks { get; } = new List<ScheduleTask>();

        /// <summary>
        /// Ids of new items of any kind come from one counter above all seed ids, so an id is
        /// never given twice.
        /// </summary>
        public int NewId() => ++_lastId;

        public static T Find<T>(IEnumerable<T> items, T item) where T : BaseItem
        {
            return item is null ? null : items.FirstOrDefault(x => x.Id == item.Id);
        }

        public static SalonStore Load(JObject data, DateTime today)
        {
            var store = new SalonStore
            {
                Customers = data["Customers"].ToObject<List<Customer>>(),
                CancellationReasons = data["CancellationReasons"].ToObject<List<CancellationReason>>(),
                DiagnosisLayout = data["DiagnosisLayout"].ToObject<List<DiagnosisGroup>>(),
                DiagnosisResults = data["DiagnosisResults"].ToObject<List<DiagnosisResult>>()
            };
            foreach (var customer in store.Customers)
                customer.Name = $"{customer.FirstName} {customer.LastName}".Trim();
            foreach (var result in store.DiagnosisResults)
                result.Customer = Find(store.Customers, result.Customer);

            foreach (JObject item in data["Subsidiaries"])
            {
                var subsidiary = item.ToObject<Subsidiary>();
                var branch = item.ToObject<Branch>();
                store.Subsidiaries.Add(subsidiary);
                store.Branches[subsidiary.Id] = branch;
                branch.Cabins.ForEach(x => x.Subsidiary = subsidiary);

                foreach (JObject entry in item["Appointments"])
                {
                    var appointment = entry.ToObject<Appointment>();
                    appointment.Date = today.AddDays((int)entry["Day"]);
                    store.Resolve(appointment, subsidiary.Id);
                    store.Appointments.Add(appointment);
                }
                foreach (JObject entry in item["Tasks"])
                {
                    var task = entry.ToObject<ScheduleTask>();
                    task.Date = today.AddDays((int)entry["Day"]);
                    if (entry["DoneDay"] != null)
                        task.DateDone = today.AddDays((int)entry["DoneDay"]).AddHours(17);
                    store.Resolve(task, subsidiary.Id);
                    store.Tasks.Add(task);
                }
            }

            foreach (JObject entry in data["CustomerImages"])
            {
                var image = entry.ToObject<CustomerImage>();
                image.Date = today.AddDays((int)entry["Day"]).AddHours(10);
                image.Customer = Find(store.Customers, image.Customer);
                store.CustomerImages.Add(image);
            }
            return store;
        }

        /// <summary>
        /// Points the references of an appointment to the stored items (dropping unknown ones) and
        /// fills what can be derived.
        /// </summary>
        public void Resolve(Appointment appointment, int subsidiaryId)
        {
            var branch = Branches[subsidiaryId];
            var employees = new List<Employee>();
            foreach (var employee in new[] { appointment.Employee }.Concat(appointment.Employees ?? new List<Employee>()))
            {
                var found = Find(branch.Employees, employee);
                if (found is not null && !employees.Contains(found))
                    employees.Add(found);
            }
            appointment.Employees = employees;
            appointment.Employee = employees.FirstOrDefault();
            appointment.Cabin = Find(branch.Cabins, appointment.Cabin);
            appointment.Customer = Find(Customers, appointment.Customer);
            appointment.MainTreatment = Find(branch.Treatments, appointment.MainTreatment);
            appointment.Devices = (appointment.Devices ?? new List<Device>()).Select(x => Find(branch.Devices, x)).Where(x => x is not null).Distinct().ToList();
            appointment.Treatments = (appointment.Treatments ?? new List<AdditionalTreatment>()).Where(x => Find(branch.Treatments, x?.Treatment) is not null).ToList();
            foreach (var treatment in appointment.Treatments)
            {
                treatment.Treatment = Find(branch.Treatments, treatment.Treatment);
                if (treatment.Id == 0)
                    treatment.Id = NewId();
            }
            appointment.Products = (appointment.Products ?? new List<AppointmentProduct>()).Where(x => Find(branch.RetailProducts, x?.Product) is not null).ToList();
            foreach (var product in appointment.Products)
                product.Product = Find(branch.RetailProducts, product.Product);
            appointment.CancellationReason = Find(CancellationReasons, appointment.CancellationReason);
            appointment.Subsidiary = Subsidiaries.First(x => x.Id == subsidiaryId);
            appointment.SetUpTime ??= appointment.MainTreatment?.SetUpTime;
            appointment.WrapUpTime ??= appointment.MainTreatment?.WrapUpTime;
            if (appointment.Duration == 0 && appointment.StartTime != null && appointment.EndTime != null)
                appointment.Duration = (int)(appointment.EndTime.Value - appointment.StartTime.Value).TotalMinutes;
            appointment.IgnoredExceptions = null;
        }

        public void Resolve(ScheduleTask task, int subsidiaryId)
        {
            task.Employee = Find(Branches[subsidiaryId].Employees, task.Employee);
            task.Cabin = Find(Branches[subsidiaryId].Cabins, task.Cabin);
            task.Customer = Find(Customers, task.Customer);
            task.Subsidiary = Subsidiaries.First(x => x.Id == subsidiaryId);
            task.IgnoredExceptions = null;
        }
    }
}
