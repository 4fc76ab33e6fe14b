/*
 * Three near-identical pages let the user pick a customer, an employee or a treatment and hand
 * that choice back to whoever opened the page. Each page builds its own search view model as
 * binding context and loads its data from an event handler. When the selection changes, it passes
 * the view model's selected item to the caller's callback and then closes itself through
 * ApplicationService. The callback is fixed at construction, so one page instance serves one
 * picking request.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Plugin.Media.Abstractions;
using Net.Cysavo.SpaManager.Mobile.Shared;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public partial class SearchCustomersScreen : ContentPage
    {
        readonly SearchCustomersViewModel _model;
        readonly Action<Customer> _returnCustomer;

        /// <summary>
        /// The view model is created after InitializeComponent and only then set as the binding
        /// context.
        /// </summary>
        public SearchCustomersScreen(Action<Customer> returnCustomer)
        {
            InitializeComponent();

            _returnCustomer = returnCustomer;
            _model = new SearchCustomersViewModel();
            BindingContext = _model;
        }

        /// <summary>
        /// LoadData is awaited inside an async void handler, so any exception it throws goes to the
        /// handler's context, not to a caller.
        /// </summary>
        async void InitializeModel(object sender, EventArgs e)
            => await _model.LoadData();

        void ReturnCustomer(object sender, SelectedItemChangedEventArgs e)
        {
            // The callback runs before the page closes, so the caller gets the value while this
            // page is still current.
            _returnCustomer(_model.SelectedCustomer);
            ApplicationService.CloseCurrentPage();
        }
    }

    public partial class SearchEmployeesScreen : ContentPage
    {
        readonly SearchEmployeesViewModel _model;
        readonly Action<Employee> _returnEmployee;

        public SearchEmployeesScreen(Action<Employee> returnEmployee)
        {
            InitializeComponent();

            _returnEmployee = returnEmployee;
            _model = new SearchEmployeesViewModel();
            BindingContext = _model;
        }

        async void InitializeModel(object sender, EventArgs e)
            => await _model.LoadData();

        void ReturnEmployee(object sender, SelectedItemChangedEventArgs e)
        {
            // The employee is taken from the view model's SelectedEmployee, not from the event
            // arguments.
            _returnEmployee(_model.SelectedEmployee);
            ApplicationService.CloseCurrentPage();
        }
    }

    public partial class SearchTreatmentsScreen : ContentPage
    {
        readonly SearchTreatmentsViewModel _model;
        readonly Action<Treatment> _returnTreatment;

        public SearchTreatmentsScreen(Action<Treatment> returnTreatment)
        {
            InitializeComponent();

            _returnTreatment = returnTreatment;
            _model = new SearchTreatmentsViewModel();
            BindingContext = _model;
        }

        async void InitializeModel(object sender, EventArgs e)
            => await _model.LoadData();

        void ReturnTreatment(object sender, SelectedItemChangedEventArgs e)
        {
            // Same order as the other pages: return the treatment first, then close.
            _returnTreatment(_model.SelectedTreatment);
            ApplicationService.CloseCurrentPage();
        }
    }
}
