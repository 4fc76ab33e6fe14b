/*
 * Cabin resource whose Subsidiary link is kept out of JSON serialization.
 */
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources
{
  public class Cabin : BaseItem
  {
    [JsonIgnore]
    public Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System.Subsidiary Subsidiary { get; set; }
  }
}
