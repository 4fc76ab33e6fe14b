/*
 * Shows one customer's photo documentation page, binding it to a view model that reloads its data
 * each time the page appears.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using System;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public partial class PhotoDocumentationScreen : SpaPage
    {
        private readonly PhotoDocumentationViewModel _model;

        public PhotoDocumentationScreen(int customerId)
        {
            _model = new PhotoDocumentationViewModel(customerId);
            // Set before InitializeComponent so XAML bindings resolve against this model as the
            // page is built.
            BindingContext = _model;

            InitializeComponent();
        }

        private async void ScreenAppears(object sender, EventArgs e)
        {
            // Runs on every appearance, not just the first.
            await _model.LoadData();
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
        }
    }
}
