/*
 * A plain string key and value pair; it is not a BaseItem, so it has no Id and no equality by
 * identity.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System
{
  public class Setting
  {
    public string Key { get; set; }
    public string Value { get; set; }
  }
}
