/*
 * Declares the callback signature for subscribers notified of service errors.
 */
namespace Net.Cysavo.SpaManager.Mobile.Shared.Events
{
  public delegate void ServiceErrorEventHandler(object sender, ServiceErrorEventArgs args);
}
