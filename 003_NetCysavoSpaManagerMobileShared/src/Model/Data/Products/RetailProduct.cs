using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products
{
  public class RetailProduct : BaseItem
  {
    public decimal? ContentFactor { get; set; }
    public decimal? Contents { get; set; }
    [JsonIgnore]
    public ContentUnit ContentUnit { get; set; }
    [JsonProperty("ContentUnit")]
    public string ContentUnitName { get { return ContentUnit?.Name; } }
    public decimal? Price { get; set; }
  }
}
