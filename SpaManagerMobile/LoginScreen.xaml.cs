/*
 * Builds the login page from its compiled XAML and binds the page to a new login view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginScreen : ContentPage
    {
        public LoginScreen()
        {
            InitializeComponent();
            // Each page instance creates its own view model as the source for its XAML bindings.
            BindingContext = new LoginViewModel();
      }
    }
}
