/*
 * Loads the employee list from the repository once, keeps it sorted by name, and copies the
 * entries matching the current search text into Suggestions for the bound control. LoadData fills
 * the cache and then runs the filter. Setting SearchText reruns the filter, but nothing is shown
 * until LoadData has finished.
 */
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    /// <summary>
    /// ViewModel for the employee search and selection
    /// Is meant to be used with a search bar and SfAutoComplete
    /// </summary>
    public class SearchEmployeesViewModel : ScreenViewModel
    {
        private IList<Employee> _employees;
        private string _searchText;

        public ObservableCollection<Employee> Suggestions { get; }
        public Employee SelectedEmployee { get; set; }

        public SearchEmployeesViewModel()
        {
            Suggestions = new ObservableCollection<Employee>();
        }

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

        public async Task LoadData()
        {
            // A list that is already loaded is kept, so later calls do not query the repository
            // again.
            if (this._employees != null)
            {
                return;
            }

            var employees = await ApplicationService.Repository.GetEmployees();
            this._employees = employees.OrderBy(x => x.Name).ToList();
            FindSuggestions();
        }

        private void FindSuggestions()
        {
            if (_employees == null)
            {
                return;
            }

            Suggestions.Clear();
            // Matching ignores case and finds the text anywhere in the name, e.g. "ann" matches
            // "Anna" and "Joanne"; an empty or null text shows every employee.
            var suggestions = !string.IsNullOrEmpty(_searchText)
                ? _employees.Where(x => x.Name != null && x.Name.ToLower().Contains(_searchText.ToLower())).ToList()
                : _employees;
            foreach (var suggestion in suggestions)
            {
                Suggestions.Add(suggestion);
            }
        }
    }
}
