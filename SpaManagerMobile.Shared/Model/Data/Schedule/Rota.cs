/*
 * An employee's shift on one day, with optional lunch break times. ScheduledStart and ScheduledEnd
 * take the day from Date and only the time of day from StartTime and EndTime. For example, a
 * StartTime of 08:00 on any day gives Date at 08:00.
 */
using System;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class Rota : BaseItem
  {
    public Employee Employee { get; set; }

    public DateTime Date { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }

    public DateTime ScheduledStart
    {
      get
      {
        return Date.Add( StartTime.TimeOfDay );
      }
    }

    public DateTime ScheduledEnd
    {
      get
      {
        return Date.Add( EndTime.TimeOfDay );
      }
    }

    public DateTime? LunchBreakStart { get; set; }
    public DateTime? LunchBreakEnd { get; set; }
  }
}
