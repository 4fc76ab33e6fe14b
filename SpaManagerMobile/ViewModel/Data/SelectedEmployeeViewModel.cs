/*
 * Wraps an employee so a picker can bind to, and replace, the whole Employee object.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class SelectedEmployeeViewModel : BaseItemViewModel<Employee>
    {
        public SelectedEmployeeViewModel(Employee item) : base(item)
        {
        }

        public Employee Employee
        {
            get => DataItem;
            set
            {
                // Replacing the item does not refresh the PreserveState snapshot, and no
                // notification is raised for Id or Name.
                DataItem = value;
                InvokePropertyChanged(nameof(Employee));
            }
        }
    }
}
