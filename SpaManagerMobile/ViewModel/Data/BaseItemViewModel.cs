/*
 * Adds Id and Name, with change notification, on top of the copied data item for any BaseItem
 * type.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class BaseItemViewModel<T> : BaseDataViewModel<T> where T:BaseItem,new()
    {
        public BaseItemViewModel(T item) : base(item)
        {
            // Id and Name are assigned directly here, so a null Name on the source is carried over
            // as well, which the base copy skips.
            if(DataItem == null)
                return;

            DataItem.Id = item.Id;
            DataItem.Name = item.Name;
        }

        public int Id
        {
            get => DataItem.Id;
            set
            {
                DataItem.Id = value;
                InvokePropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => DataItem.Name;
            set
            {
                DataItem.Name = value;
                InvokePropertyChanged(nameof(Name));
            }
        }
    }
}
