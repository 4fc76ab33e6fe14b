/*
 * Each constructor builds a SingleTaskViewModel from an id, a date or id 0, and the appearing
 * handler loads its data before binding it to the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Net.Cysavo.SpaManager.Mobile.App.ViewModel;

namespace Net.Cysavo.SpaManager.Mobile.App {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class EditTaskScreen : SpaPage
    {
        private readonly SingleTaskViewModel _model;

        public EditTaskScreen() {
            InitializeComponent ();
            _model = new SingleTaskViewModel(0);
        }
        public EditTaskScreen(DateTime date) {
            InitializeComponent();
            _model = new SingleTaskViewModel(date);
        }
        public EditTaskScreen(int taskId) {
            InitializeComponent();
            _model = new SingleTaskViewModel(taskId);
        }

        private async void ScreenAppears(object sender, EventArgs e) {
            // Returns early once Task is set, so later appearances neither reload nor rebind.
            if (_model.Task != null) return;

            await _model.LoadData();
            // Set only after loading completes, so bindings first see the loaded data.
            BindingContext = _model;
        }	
    }
}
