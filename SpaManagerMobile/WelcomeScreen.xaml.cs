/*
 * Xamarin.Forms welcome page whose compiled XAML layout binds to its own InfoViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelcomeScreen : ContentPage
	{
		public WelcomeScreen()
		{
			InitializeComponent();
			// Each new page creates a fresh view model, so no instances share binding state.
			BindingContext = new Net.Cysavo.SpaManager.Mobile.App.ViewModel.InfoViewModel();
		}
	}
}
