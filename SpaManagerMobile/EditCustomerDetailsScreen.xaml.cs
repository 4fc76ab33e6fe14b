/*
 * Edits customer details: each constructor builds a CustomerDetailsViewModel, with id 0 or a given
 * customer id, and it is loaded and bound the first time the page appears.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditCustomerDetailsScreen : SpaPage
	{
		private readonly CustomerDetailsViewModel _model;

		public EditCustomerDetailsScreen()
		{
			_model = new CustomerDetailsViewModel(0);

			InitializeComponent();
		}

		public EditCustomerDetailsScreen(Action<Customer> returnCustomer)
		{
			_model = new CustomerDetailsViewModel(0) { ReturnCustomer = returnCustomer };

			InitializeComponent();
		}

		public EditCustomerDetailsScreen(int customerId)
		{
			InitializeComponent();

			_model = new CustomerDetailsViewModel(customerId);
		}

		private async void ScreenAppears(object sender, EventArgs e)
		{
			// A non-null Customer means data was already loaded, so a later appearance skips
			// reloading and rebinding.
			if (_model.Customer != null)
			{
				return;
			}

			await _model.LoadData();

			// Binding is set only after loading finishes, so the page binds to loaded data.
			BindingContext = _model;
		}
	}
}
