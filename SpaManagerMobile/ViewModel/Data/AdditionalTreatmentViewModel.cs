/*
 * Wraps an AdditionalTreatment data item for binding. Treatment and Quantity write straight
 * through to the item and also raise a change for Description, which is derived from both, so a
 * bound label refreshes whenever either value changes.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class AdditionalTreatmentViewModel : BaseDataViewModel<AdditionalTreatment>
    {
        #region Constructor

        public AdditionalTreatmentViewModel(AdditionalTreatment item) : base(item)
        {
        }

        #endregion

        #region Properties

        public Treatment Treatment
        {
            get => DataItem.Treatment;
            set
            {
                DataItem.Treatment = value;
                InvokePropertyChanged();
                InvokePropertyChanged("Description");
            }
        }

        public int? Quantity
        {
            get => DataItem.Quantity;
            set
            {
                DataItem.Quantity = value;
                InvokePropertyChanged();
                InvokePropertyChanged("Description");
            }
        }
        
        /// <summary>
        /// Returns null while no treatment is set. With Quantity 3 and a treatment named Massage it
        /// gives "3 x Massage". A null or 1 quantity gives the bare name, because the lifted
        /// comparison null &gt; 1 is false.
        /// </summary>
        public string Description
        {
            get
            {
                if (Treatment == null)
                {
                    return null;
                }

                return Quantity > 1
                    ? $"{Quantity} x {Treatment.Name}"
                    : Treatment.Name;
            }
        }

        #endregion
    }
}
