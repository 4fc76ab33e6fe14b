/*
 * Treatment whose duration, set-up time, wrap-up time and price are each null when unset.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products
{
  public class Treatment : BaseItem
  {
    public int? Duration { get; set; }
    public int? SetUpTime { get; set; }
    public int? WrapUpTime { get; set; }
    public decimal? Price { get; set; }
  }
}
