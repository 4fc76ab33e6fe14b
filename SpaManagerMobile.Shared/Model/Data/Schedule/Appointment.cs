/*
 * Calendar appointment that adds to CalendarItem a start and end time of day, a main treatment,
 * lists of treatments, products, employees and devices, status flags and user permissions. Start
 * and end times travel in JSON as "HH:mm" proxies while the inherited Date carries the day.
 * ScheduledStart and ScheduledEnd combine the two and widen the span by the set-up and wrap-up
 * minutes. The Without* properties report whether a link is missing, and their setters discard any
 * value assigned.
 */
using System;
using System.Collections.Generic;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Products;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Newtonsoft.Json;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class Appointment : CalendarItem
  {
    private string _name;

    [JsonIgnore]
    public DateTime? StartTime { get; set; }

    public string StartTimeProxy
    {
      get { return DateConverter.TimeToString( StartTime ); }
      // Parsed times are placed on a fixed day in 1900, and only their TimeOfDay is used when the
      // schedule is computed.
      set { StartTime = DateConverter. TimeFromString( value ); }
    }

    [JsonIgnore]
    public DateTime? EndTime { get; set; }

    public string EndTimeProxy
    {
      get
      {
        if( EndTime == null )
          return null;
        return string.Format( "{0:HH:mm}", EndTime );
      }
      set { EndTime = DateConverter.TimeFromString( value ); }
    }

    public int Duration { get; set; }
    public int? SetUpTime { get; set; }
    public int? WrapUpTime { get; set; }

    public override string Name
    {
      get
      {
        // The main treatment's name takes priority; the stored _name shows only when there is no
        // main treatment, so a value just assigned to Name may not be the one read back.
        return MainTreatment?.Name ?? _name;
      }
      set
      {
        _name = value;
      }
    }

    /// <summary>
    /// Never null, despite the nullable type. With StartTime 09:30 and SetUpTime 15, the result is
    /// Date at 09:15; without a StartTime, it is midnight of Date.
    /// </summary>
    public DateTime? ScheduledStart
    {
      get
      {
        var result = Date;
        if( StartTime == null ) return Date;
        result = result.Add( StartTime.Value.TimeOfDay );
        if( SetUpTime.HasValue )
          result = result.AddMinutes( -SetUpTime.Value );
        return result;
      }
    }

    /// <summary>
    /// Without an EndTime, the appointment runs to 23:59 of its Date; with EndTime 11:00 and
    /// WrapUpTime 10, the result is Date at 11:10.
    /// </summary>
    public DateTime? ScheduledEnd
    {
      get
      {
        var result = Date;
        if( EndTime == null )
        {
          var date = Date;
          date = date.AddDays( 1 );
          return date.AddMinutes( -1 );
        }
        result = result.Add( EndTime.Value.TimeOfDay );
        if( WrapUpTime.HasValue )
          result = result.AddMinutes( WrapUpTime.Value );
        return result;
      }
    }

    public Treatment MainTreatment { get; set; }

    public IList<AdditionalTreatment> Treatments { get; set; }
    public IList<AppointmentProduct> Products { get; set; }

    public IList<Employee> Employees { get; set; }
    public IList<Device> Devices { get; set; }

    public bool IsReadonly { get; set; }

    public bool IsInTray { get; set; }
    public bool IsInBin { get; set; }

    [JsonIgnore]
    public Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System.Subsidiary Subsidiary { get; set; }
    [JsonIgnore]
    public Status Status { get; set; }

    public CancellationReason CancellationReason { get; set; }

    [JsonIgnore]
    public bool WithoutCustomer { get { return Customer == null; } set { } }
    [JsonIgnore]
    public bool WithoutTreatment { get { return MainTreatment == null; } set { } }
    [JsonIgnore]
    public bool WithoutCabin { get { return Cabin == null; } set { } }
    [JsonIgnore]
    public bool WithoutEmployee { get { return Employee == null; } set { } }

    public bool UserCanEdit { get; set; }
    public bool UserCanEditMemo { get; set; }
    public bool UserCanDelete { get; set; }
  }


  /// <summary>
  /// Employee subtype carrying a back link to its appointment, kept out of JSON.
  /// </summary>
  public class AppointmentEmployee : Employee
  {
    [JsonIgnore]
    public Appointment Appointment { get; set; }
  }

  public class AppointmentDevice : Device
  {
    [JsonIgnore]
    public Appointment Appointment { get; set; }
  }

  /// <summary>
  /// Not a BaseItem, so it has no Id, and two instances are equal only when they are the same
  /// reference.
  /// </summary>
  public class AppointmentProduct
  {
    public RetailProduct Product { get; set; }
    public int? Quantity { get; set; }
  }
}
