/*
 * An extra treatment on an appointment, with an optional quantity. The Appointment back link is
 * left out of JSON, so serializing an appointment's Treatments never leads back to the
 * appointment.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class AdditionalTreatment : BaseItem
  {
    [JsonIgnore]
    public Appointment Appointment { get; set; }
    public Treatment Treatment { get; set; }
    public int? Quantity { get; set; }
  }
}
