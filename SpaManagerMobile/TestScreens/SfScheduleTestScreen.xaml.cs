/*
 * Code-behind for a test page whose content comes entirely from its compiled XAML; the constructor
 * only loads it.
 */
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App.TestScreens {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SfScheduleTestScreen : ContentPage {
        public SfScheduleTestScreen() {
            InitializeComponent();
        }
    }
}
