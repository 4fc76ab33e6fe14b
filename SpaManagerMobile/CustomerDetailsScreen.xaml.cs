/*
 * Customer details page that creates its own view model for a customer id and loads the data when
 * it first appears.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class CustomerDetailsScreen : SpaPage
    {
        private readonly CustomerDetailsViewModel _model;

        public CustomerDetailsScreen (int customerId)
        {         
            // The binding context is set before InitializeComponent, so bindings resolve against
            // the model as soon as they are created.
            _model = new CustomerDetailsViewModel(customerId);
            BindingContext = _model;         

            InitializeComponent();
        }

        async void ScreenAppears(object sender, EventArgs e)
        {
            // Data loads only while no customer is held, so returning to the page keeps the loaded
            // data.
            if (_model.Customer == null)
            {
                await _model.LoadData();
            }
        }

        private async void Refresh()
        {
            // Reloads the data unconditionally.
            await _model.LoadData();
        }

    }
}
