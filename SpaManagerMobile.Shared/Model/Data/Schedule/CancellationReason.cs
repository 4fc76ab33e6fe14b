namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule
{
  /// <summary>
  /// Information why appointment was cancelled.
  /// </summary>
  public class CancellationReason : BaseItem
  {
  }
}
