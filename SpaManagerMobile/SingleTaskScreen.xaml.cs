/*
 * Shows one task, chosen by id, through a view model used as the binding context; data loads when
 * the screen first appears, and Refresh reloads it.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleTaskScreen : SpaPage
    {
        private readonly SingleTaskViewModel _model;

        public SingleTaskScreen(int taskId)
        {
            _model = new SingleTaskViewModel(taskId) {SaveOnDone = true};
            BindingContext = _model;
            InitializeComponent();
        }

        private async void ScreenAppears(object sender, EventArgs e)
        {
            // A task that is already loaded is kept when the screen reappears, so only Refresh
            // fetches it again.
            if(_model.Task != null) return;

            await _model.LoadData();
        }

        private async void Refresh()
        {
            await _model.LoadData();
        }
    }
}
