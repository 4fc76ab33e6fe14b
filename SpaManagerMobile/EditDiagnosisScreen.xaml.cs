/*
 * Page for one customer's diagnosis: it creates a DiagnosisViewModel for the given customer ID,
 * uses it as the binding source, and asks it to load data when the appear handler runs.
 */
using Net.Cysavo.SpaManager.Mobile.App.Controls;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditDiagnosisScreen : SpaPage
    {
        private readonly DiagnosisViewModel _model;

        public EditDiagnosisScreen(int customerId)
        {
            this._model = new DiagnosisViewModel(customerId);
            // The binding context is set before InitializeComponent, so the XAML bindings already
            // find the model when they are created.
            this.BindingContext = _model;

            InitializeComponent();
        }

        private async void ScreenAppears(object sender, System.EventArgs e)
        {
            // Reloads each time the handler fires.
            await _model.LoadData();
        }
    }
}
