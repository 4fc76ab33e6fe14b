/*
 * Retail product data whose content unit travels in JSON as a bare name string.
 */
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
    public string ContentUnitName { get { return ContentUnit?.Name; } set { ContentUnit = value == null ? null : new ContentUnit { Name = value }; } }
    public decimal? Price { get; set; }
  }
}
