/*
 * Device with only the inherited Id and Name; KnownType lets data-contract serialization accept an
 * AppointmentDevice wherever a Device is declared.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using System.Runtime.Serialization;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources
{
  [KnownType(typeof(AppointmentDevice))]
  public class Device : BaseItem
  {
  }
}
