/*
 * Calendar task with a due type, an optional completion time and the name of whoever completed it.
 * DateDue maps onto the inherited Date: the year-1900 value reads back as null, and assigning null
 * stores that value, so a task without a due date still has a non-null Date. IsDone is true
 * exactly when DateDone is set.
 */
using System;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class Task : CalendarItem
  {
    [JsonIgnore]
    readonly DateTime _nulldate = new DateTime(1900, 1, 1);

    public int DueType { get; set; }

    public DateTime? DateDue
    {
      // Any time of day on a real date is kept; only an exact match with midnight of the year-1900
      // value reads as null.
      get { return Date == _nulldate ? null : (DateTime?) Date; }
      set {
        Date = value ?? _nulldate;
      }
    }

    public DateTime? DateDone { get; set; }
    public string DoneBy { get; set; }

    [JsonIgnore]
    public bool IsDone { get { return DateDone.HasValue; } }

    [JsonIgnore]
    public Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System.Subsidiary Subsidiary { get; set; }

    public bool UserCanEdit { get; set; }
    public bool UserCanDelete { get; set; }
  }
}
