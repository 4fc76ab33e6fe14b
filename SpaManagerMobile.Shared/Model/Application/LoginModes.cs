/*
 * Defines three login modes; None, being zero, is the default.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Application
{
  public enum LoginModes
  {
    None,
    Pin,
    All
  }
}
