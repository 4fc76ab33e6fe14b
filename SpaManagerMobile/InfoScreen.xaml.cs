/*
 * Builds the info page from its XAML layout, then binds it to a new InfoViewModel.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public partial class InfoScreen : ContentPage
    {
        public InfoScreen()
        {
            this.InitializeComponent();

            // Each page instance gets its own view model, which its XAML bindings read from.
            this.BindingContext = new InfoViewModel();
        }
    }
}
