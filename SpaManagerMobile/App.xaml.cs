/*
 * Starts the Xamarin.Forms app: registers the Syncfusion license, loads XAML, picks the first
 * page, then initializes the application service.
 */
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Net.Cysavo.SpaManager.Mobile.App.Services;

namespace Net.Cysavo.SpaManager.Mobile.App {
    public partial class App : Application {
        public App() {
            // Registration must precede creating any Syncfusion control.
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();
            // Shows the welcome screen when no current page is returned; this runs before OnStart
            // calls Initialize.
            MainPage = ApplicationService.GetCurrentPage() ?? new WelcomeScreen();
        }

        protected override void OnStart() {
            ApplicationService.Initialize();
        }

        protected override void OnSleep() {
        }

        protected override void OnResume() {
        }
    }
}
