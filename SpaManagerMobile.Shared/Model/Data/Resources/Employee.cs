/*
 * Employee with an ordering index; KnownType lets data-contract serialization accept an
 * AppointmentEmployee wherever an Employee is declared.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System.Runtime.Serialization;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources
{
  [KnownType(typeof(AppointmentEmployee))]
  public class Employee : BaseItem
  {
    public int OrderIndex { get; set; }
  }
}
