/*
 * Wraps a Customer for an edit form. Each property reads from and writes to the copied data item
 * and raises PropertyChanged for itself, so the base class can detect edits through HasChanges.
 * Gender is held as a nullable number on the data item, while SelectedGender lets a picker bind to
 * a BaseItem whose Id becomes that number.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class CustomerViewModel : BaseItemViewModel<Customer>
    {
        /// <summary>
        /// Only the picker side keeps this value; the constructor does not derive it from Gender,
        /// so it starts as null.
        /// </summary>
        private BaseItem _selectedGender;

        public CustomerViewModel(Customer item) : base(item)
        { }

        /// <summary>
        /// Setting Gender directly leaves SelectedGender unchanged.
        /// </summary>
        public int? Gender
        {
            get => DataItem.Gender;
            set
            {
                DataItem.Gender = value;
                InvokePropertyChanged(nameof(Gender));
            }
        }

        public BaseItem SelectedGender
        {
            get => _selectedGender;
            set
            {
                _selectedGender = value;
                // Clearing the selection to null also sets Gender to null; otherwise the selected
                // item's Id is stored.
                Gender = _selectedGender?.Id;
                InvokePropertyChanged(nameof(SelectedGender));
            }
        }

        public string Salutation
        {
            get => DataItem.Salutation;
            set
            {
                DataItem.Salutation = value;
                InvokePropertyChanged(nameof(Salutation));
            }
        }

        public string FirstName
        {
            get => DataItem.FirstName;
            set {
                DataItem.FirstName = value;
                InvokePropertyChanged(nameof(FirstName));
            }
        }

        public string LastName
        {
            get => DataItem.LastName;
            set
            {
                DataItem.LastName = value;
                InvokePropertyChanged(nameof(LastName));
            }
        }

        public string Address
        {
            get => DataItem.Address;
            set
            {
                DataItem.Address = value;
                InvokePropertyChanged(nameof(Address));
            }
        }

        public string City
        {
            get => DataItem.City;
            set
            {
                DataItem.City = value;
                InvokePropertyChanged(nameof(City));
            }
        }

        public string CityCode
        {
            get => DataItem.CityCode;
            set
            {
                DataItem.CityCode = value;
                InvokePropertyChanged(nameof(CityCode));
            }
        }

        public string MobilePhoneNumber
        {
            get => DataItem.MobilePhoneNumber;
            set
            {
                DataItem.MobilePhoneNumber = value;
                InvokePropertyChanged(nameof(MobilePhoneNumber));
            }
        }

        public string PrivatePhoneNumber
        {
            get => DataItem.PrivatePhoneNumber;
            set
            {
                DataItem.PrivatePhoneNumber = value;
                InvokePropertyChanged(nameof(PrivatePhoneNumber));
            }
        }

        public string EMailAddress
        {
            get => DataItem.EMailAddress;
            set
            {
                DataItem.EMailAddress = value;
                InvokePropertyChanged(nameof(EMailAddress));
            }
        }

        /// <summary>
        /// This is the customer's own note, separate from the Memo on calendar items.
        /// </summary>
        public string Memo
        {
            get => DataItem.Memo;
            set
            {
                DataItem.Memo = value;
                InvokePropertyChanged(nameof(Memo));
            }
        }

        /// <summary>
        /// Preferred products are kept as one free-text string, not as a list of products.
        /// </summary>
        public string PreferredProducts
        {
            get => DataItem.PreferredProducts;
            set
            {
                DataItem.PreferredProducts = value;
                InvokePropertyChanged(nameof(PreferredProducts));
            }
        }
    }
}
