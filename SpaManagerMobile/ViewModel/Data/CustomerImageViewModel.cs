/*
 * Wraps a customer image for display, with its date and image bytes read-only and only the
 * description editable.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class CustomerImageViewModel : BaseItemViewModel<CustomerImage>
    {
        public CustomerImageViewModel(CustomerImage item) : base(item)
        { }

        public DateTime Date => DataItem.Date;

        public string Description
        {
            get => DataItem.Description;
            // Writes without raising PropertyChanged, so a bound view is not told of the change.
            set => DataItem.Description = value;
        }

        public byte[] ImageData => DataItem.ImageData;

        /// <summary>
        /// Link to the owning view model, set by the caller and not stored in the data item.
        /// </summary>
        public PhotoDocumentationViewModel ParentModel { get; set; }
    }
}
