/*
 * Base for dated schedule entries, linking an employee, cabin, customer and memo to one day. Date
 * is left out of JSON and exchanged through DateProxy as "yyyyMMdd" text. A new item starts on
 * today's date, and an empty proxy sets Date to the year-1900 value that Task reads as having no
 * due date.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class CalendarItem : BaseItem
  {
    public CalendarItem()
    {
      Date = DateTime.Today;
    }

    [JsonIgnore]
    public DateTime Date { get; set; }

    public string DateProxy
    {
      get { return DateConverter.DateToString( Date ); }
      // ParseExact throws on text that isn't exactly eight digits in the yyyyMMdd form; only null
      // or empty text falls back to the year-1900 value.
      set { Date = DateConverter.DateFromString( value ) ?? new DateTime(1900, 1, 1); }
    }

    public Employee Employee { get; set; }
    public Cabin Cabin { get; set; }
    public Customer Customer { get; set; }
    public string Memo { get; set; }
  }
}
