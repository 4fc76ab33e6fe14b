/*
 * Status referenced by Appointment, carrying only the inherited Id and Name.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  public class Status : BaseItem
  {
  }
}
