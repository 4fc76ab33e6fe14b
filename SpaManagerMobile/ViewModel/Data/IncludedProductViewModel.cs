/*
 * Wraps a product included in an appointment and builds a one-line description of it from
 * quantity, name and contents.
 */
using System.ComponentModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class IncludedProductViewModel : BaseDataViewModel<AppointmentProduct>
    {
        public IncludedProductViewModel(AppointmentProduct item) : base(item)
        { }

        public RetailProduct Product
        {
            get => DataItem.Product;
            set => DataItem.Product = value;
        }

        public int? Quantity
        {
            get => DataItem.Quantity;
            set => DataItem.Quantity = value;
        }

        public string Description
        {
            get
            {
                if(Product == null)
                {
                    return null;
                }

                // The quantity prefix appears only above one; a null quantity compares as false
                // and shows the name alone.
                string desc = Quantity > 1 ? $"{Quantity} x {Product.Name}" : Product.Name;

                // Quantity 2 of Serum with contents 50, unit ml and factor 3 gives "2 x Serum 3 x
                // 50ml"; without positive contents the dosage part is left out.
                if(Product.Contents > 0)
                {
                    var dosage = $"{Product.Contents}{Product.ContentUnitName}";
                    if(Product.ContentFactor > 0)
                    {
                        dosage = $"{Product.ContentFactor} x {dosage}";
                    }
                    return desc + " " + dosage;
                }

                return desc;
            }
        }
    }
}
