/*
 * Keeps a list of treatments, loaded once from the repository and sorted by name, and mirrors the
 * ones whose name contains the search text into Suggestions. LoadData must run first. Before it,
 * FindSuggestions returns at once, so text typed earlier only takes effect when LoadData calls the
 * filter at its end.
 */
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    /// <summary>
    /// ViewModel for the treatment search and selection
    /// Is meant to be used with a search bar and SfAutoComplete
    /// </summary>
    public class SearchTreatmentsViewModel : ScreenViewModel
    {
        private IList<Treatment> _treatments;
        private string _searchText;

        public ObservableCollection<Treatment> Suggestions { get; }
        public Treatment SelectedTreatment { get; set; }

        public SearchTreatmentsViewModel()
        {
            Suggestions = new ObservableCollection<Treatment>();
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Setting the same text again skips rebuilding Suggestions.
                if (value == _searchText)
                {
                    return;
                }

                _searchText = value;
                FindSuggestions();
            }
        }

        public async Task LoadData()
        {
            if (this._treatments != null)
            {
                return;
            }

            var treatments = await ApplicationService.Repository.GetTreatments();
            // The list is sorted once here, so every filtered result keeps name order without
            // sorting again.
            this._treatments = treatments.OrderBy(x => x.Name).ToList();
            FindSuggestions();
        }

        private void FindSuggestions()
        {
            if (_treatments == null)
            {
                return;
            }

            Suggestions.Clear();
            // Treatments with a null name never match a non-empty search, and empty text shows the
            // whole list; e.g. the text "MASS" keeps "Massage" because both sides are lower-cased.
            var suggestions = !string.IsNullOrEmpty(_searchText)
                ? _treatments.Where(x => x.Name != null && x.Name.ToLower().Contains(_searchText.ToLower())).ToList()
                : _treatments;
            foreach (var suggestion in suggestions)
            {
                Suggestions.Add(suggestion);
            }
        }
    }
}
