/*
 * A picture tied to a customer and, where set, to an appointment. Date and ImageData are left out
 * of JSON and travel as DateProxy text in "yyyyMMdd HH:mm:ss" form and as Base64 text in
 * ImageProxy; ThumbnailData is not serialized at all.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts
{
  public class CustomerImage : BaseItem
  {
    public Customer Customer { get; set; }
    public Appointment Appointment { get; set; }

    [JsonIgnore]
    public DateTime Date { get; set; }
    public string DateProxy
    {
      get { return DateConverter.DateTimeToString( Date ); }
      // A null or empty string sets Date to the current local time instead of failing.
      set { Date = DateConverter.DateTimeFromString( value ) ?? DateTime.Now; }
    }

    [JsonIgnore]
    public byte[] ImageData { get; set; }
    public string ImageProxy
    {
      get { return ImageData == null ? null : Convert.ToBase64String( ImageData ); }
      set { ImageData = string.IsNullOrEmpty( value ) ? null : Convert.FromBase64String( value ); }
    }

    [JsonIgnore]
    public byte[] ThumbnailData { get; set; }

    public string Description { get; set; }
  }
}
