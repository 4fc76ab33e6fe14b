using System;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Events
{
  /// <summary>
  /// A service error: either a message of the client itself or the error body the service sent.
  /// </summary>
  public class ServiceErrorEventArgs : EventArgs
  {
    public ServiceErrorEventArgs( string message )
    {
      Message = message;
    }

    public string Message { get; set; }
    public string ExceptionType { get; set; }
    public string ExceptionMessage { get; set; }
  }
}
