/*
 * Builds an editable list of anamnesis answers for one customer by pairing each field of the
 * layout group named Anamnesis with the customer's stored result, or a blank one, and saves the
 * whole list back through the repository. LoadData fills Results, which the back command checks
 * for changes. Save stamps every item with the customer id, sends them all in one call and closes
 * the page only on success.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using DiagnosisResult = Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts.DiagnosisResult;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class DiagnosisViewModel : ScreenViewModel
    {
        /// <summary>
        /// Owner of every result that is loaded and saved; Save copies it onto each item.
        /// </summary>
        private int _customerId;

        public ObservableCollection<DiagnosisResultViewModel> Results { get; set; }
        public ICommand SaveCommand { get; }

        public ICommand BackButtonCommand { get; }

        public DiagnosisViewModel(int customerId)
        {
            _customerId = customerId;

            SaveCommand = new Command(async () => await Save());
            BackButtonCommand = new Command(OnBackButtonClicked);

            Results = new ObservableCollection<DiagnosisResultViewModel>();
        }

        public async Task LoadData()
        {
            var layout = await Services.ApplicationService.Repository.GetDiagnosisLayout();
            var results = await Services.ApplicationService.Repository.GetDiagnosisResults(_customerId) ?? new List<DiagnosisResult>();

            // Only the group named Anamnesis is used; without it, Results stays empty.
            var group = layout.FirstOrDefault(x => x.Name == "Anamnesis");

            if (group == null)
                return;

            foreach (var field in group.Fields)
            {
                // A field with no stored result gets a blank DiagnosisResult, so it can still be
                // answered.
                var result = results.FirstOrDefault(x => x.DiagnosisField == field) ?? new DiagnosisResult();

                // When CanEditCustomers is false, fields with no description are skipped, so
                // read-only users see only answered fields.
                if (!CanEditCustomers && string.IsNullOrEmpty(result.Description))
                    continue;

                // Links blank results to their field; for a stored result it sets the same field
                // again.
                result.DiagnosisField = field;
                Results.Add(new DiagnosisResultViewModel(result));
            }
        }

        public string Title => "Anamnese";

        public async void OnBackButtonClicked()
        {
            if (!Results.Any(x => x.HasChanges))
            {
                Services.ApplicationService.CloseCurrentPage();
                return;
            }

            var answer = await Application.Current.MainPage.DisplayActionSheet(Messages.SaveChanges,
                Labels.Cancel, null, Labels.Yes, Labels.No);

            // Choosing Cancel matches neither branch and leaves the page open.
            if (answer == Labels.Yes)
            {
                await Save();
                return;
            }
            if (answer == Labels.No)
            {
                Services.ApplicationService.CloseCurrentPage();
            }
        }

        private async Task Save()
        {
            var repository = Services.ApplicationService.Repository;
            // Every result is sent, whether or not it changed.
            var data = Results.Select(x => x.ReturnDataItem()).ToList();

            foreach (var item in data)
            {
                // Only the Id is set; this object links each result to its customer.
                item.Customer = new Shared.Model.Data.Contacts.Customer()
                {
                    Id = _customerId
                };
            }

            var result = await repository.SaveDiagnosisResults(data);

            // On failure the message is shown and the page stays open with its edits.
            if (!result.Success)
            {
                await Services.ApplicationService.Alert(Labels.SaveCustomer, result.Message);
                return;
            }

            Services.ApplicationService.CloseCurrentPage();
        }
    }
}
