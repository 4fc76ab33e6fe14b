/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML, then binds it to a fresh
 * PasswordViewModel.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordScreen : ContentPage
    {
        public PasswordScreen()
        {
            InitializeComponent();

            // Each page instance gets its own view model.
            BindingContext = new PasswordViewModel();
        }
    }
}
