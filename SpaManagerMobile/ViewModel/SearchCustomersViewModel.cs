using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    /// <summary>
    /// ViewModel for the customer search and selection
    /// Is meant to be used with the search bar and SfAutoComplete
    /// </summary>
    public class SearchCustomersViewModel : ScreenViewModel
    {
        private IList<Customer> _customers;
        private string _searchText;

        public ObservableCollection<Customer> Suggestions { get; }
        public Customer SelectedCustomer { get; set; }

        public SearchCustomersViewModel()
        {
            Suggestions = new ObservableCollection<Customer>();
        }

        /// <summary>
        /// Updates the suggestions when text changes
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (value == _searchText)
                {
                    return;
                }

                _searchText = value;
                FindSuggestions();
            }
        }

        /// <summary>
        /// Loads the entity list and populates the suggestions with it so the user can see anything at all
        /// </summary>
        public async Task LoadData()
        {
            if (this._customers != null)
            {
                return;
            }

            var customers = await ApplicationService.Repository.GetAllCustomers();

            // Order by last name, then by first name
            this._customers = customers
                .OrderBy(x => x.LastName)
                .ThenBy(x => x.FirstName)
                .ToList();
            FindSuggestions();
        }

        /// <summary>
        /// Populates the customer suggestions depending on the search terms
        /// </summary>
        private void FindSuggestions()
        {
            if (_customers == null)
            {
                return;
            }

            Suggestions.Clear();
            var suggestions = !string.IsNullOrEmpty(_searchText)
                ? _customers.Where(x => x.Name != null && x.Name.ToLower().Contains(_searchText.ToLower())).ToList()
                : _customers;
            foreach (var suggestion in suggestions)
            {
                Suggestions.Add(suggestion);
            }
        }
    }
}
