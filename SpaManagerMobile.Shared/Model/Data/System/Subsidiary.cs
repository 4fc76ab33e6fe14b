/*
 * Branch location whose DisplayName joins its parts as "CityCode City, Address"; a null part
 * simply adds nothing between the separators.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System
{
  public class Subsidiary : BaseItem
  {
    public string Address { get; set; }
    public string CityCode { get; set; }
    public string City { get; set; }

    public string DisplayName { get { return CityCode + " " + City + ", " + Address; } }
  }
}
