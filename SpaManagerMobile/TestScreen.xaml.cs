/*
 * A Xamarin.Forms page whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestScreen : ContentPage
    {
        public TestScreen()
        {
            // Loads the XAML layout; named elements exist only after this.
            InitializeComponent();
        }
    }
}
