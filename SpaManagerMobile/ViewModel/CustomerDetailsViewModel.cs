/*
 * Loads one customer, or a blank record for a new one, into an editable CustomerViewModel, offers
 * a fixed gender list, and saves or discards edits through the repository. LoadData must run
 * before the back and save commands, because both read Customer, which stays null until LoadData
 * sets it. Saving checks the name, stores the record, passes the saved customer to ReturnCustomer,
 * raises the shared changed flag and closes the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class CustomerDetailsViewModel : ScreenViewModel
    {
        /// <summary>
        /// Zero marks a new customer, and LoadData fetches only ids above zero; this value also
        /// picks the title.
        /// </summary>
        private readonly int _customerId;
        private CustomerViewModel _customer;

        public ObservableCollection<BaseItem> Genders { get; set; }

        public ICommand SaveCommand { get; }

        public ICommand RefreshCommand { get; }

        public ICommand BackButtonCommand { get; }

        /// <summary>
        /// Optional callback that receives the customer returned by a successful save, before the
        /// page closes.
        /// </summary>
        public Action<Customer> ReturnCustomer { get; set; }

        public CustomerDetailsViewModel(int customerId = 0)
        {
            _customerId = customerId;

            SaveCommand = new Command(async () => await Save());
            RefreshCommand = new Command(async () =>
            {
                await LoadData();
            });

            BackButtonCommand = new Command(OnBackButtonClicked);
        }

        public CustomerViewModel Customer
        {
            get => _customer;
            private set
            {
                _customer = value;
                InvokePropertyChanged("Customer");
                // Title is raised with Customer so the heading refreshes once LoadData has run.
                InvokePropertyChanged("Title");
            }
        }

        public bool CanEdit => Services.ApplicationService.CanEditCustomers;

        public bool CanReadAddress => Services.ApplicationService.CanReadCustomerAddresses;

        public async Task LoadData()
        {
            var data = new Customer();

            if (_customerId > 0)
            {
                data = await Services.ApplicationService.Repository.GetCustomer(_customerId);
            }

            // Gender ids 0 to 2 are the values matched against Customer.Gender below, so a
            // customer with Gender 1 gets the second entry selected.
            Genders = new ObservableCollection<BaseItem>()
            {
                new BaseItem(){Id = 0, Name = Resources.Labels.Male},
                new BaseItem(){Id = 1, Name = Resources.Labels.Female},
                new BaseItem(){Id = 2, Name = Resources.Labels.Diverse}
            };
            InvokePropertyChanged(nameof(Genders));

            Customer = new CustomerViewModel(data);

            // With no stored gender, SelectedGender is left unset; a stored gender outside 0 to 2
            // makes FirstOrDefault return null.
            if (!Customer.Gender.HasValue)
                return;

            Customer.SelectedGender = Genders.FirstOrDefault(x => x.Id == Customer.Gender);
        }

        public string Title
        {
            get
            {
                if (_customerId == 0)
                {
                    return "Neuer Kunde/Neue Kundin";
                }

                return "Kunde/Kundin bearbeiten";
            }
        }

        /// <summary>
        /// Declared async void so it can back a Command; when nothing has changed, the page closes
        /// without asking.
        /// </summary>
        public async void OnBackButtonClicked()
        {
            if (!Customer.HasChanges)
            {
                Services.ApplicationService.CloseCurrentPage();
                return;
            }

            var answer = await Application.Current.MainPage.DisplayActionSheet(Resources.Messages.SaveChanges,
                Resources.Labels.Cancel, null, Resources.Labels.Yes, Resources.Labels.No);

            // Choosing Cancel matches neither branch, so the page stays open and the edits are
            // kept.
            if (answer == Resources.Labels.Yes)
            {
                // Save closes the page itself only on success, so a rejected or failed save leaves
                // the page open.
                await Save();
                return;
            }
            if (answer == Resources.Labels.No)
            {
                Services.ApplicationService.CloseCurrentPage();
            }
        }

        private async Task Save()
        {
            // A customer needs at least a first or a last name; if both are empty, the method
            // stops before any repository call.
            if (string.IsNullOrEmpty(Customer.FirstName) && string.IsNullOrEmpty(Customer.LastName))
            {
                await Application.Current.MainPage.DisplayAlert(Resources.Labels.SaveCustomer,
                    Resources.Messages.CustomerNameMissing, Resources.Labels.Ok);
                return;
            }

            var repository = Services.ApplicationService.Repository;

            var result = await repository.SaveCustomer(Customer.ReturnDataItem());

            // A null result ends the save without a message and leaves the page open.
            if (result == null)
                return;

            if (!result.Success)
            {
                await Services.ApplicationService.Alert(Resources.Labels.SaveCustomer, result.Message);
                return;
            }

            // The callback gets the record the repository returned, not the local view model.
            ReturnCustomer?.Invoke(result.Data);

            // Sets the shared changed flag before the page closes.
            Services.ApplicationService.DataHasChanged = true;
            Services.ApplicationService.CloseCurrentPage();
        }
    }
}
