using Net.Cysavo.SpaManager.Mobile.Shared.Events;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Services
{
  public static class TranslationService
  {
    /// <summary>
    /// The text shown to the user for a service error: the service's message, else the message of
    /// its exception, else a general one.
    /// </summary>
    public static string GetErrorMessage( ServiceErrorEventArgs error )
    {
      if( !string.IsNullOrEmpty( error.Message ) )
        return error.Message;
      if( !string.IsNullOrEmpty( error.ExceptionMessage ) )
        return error.ExceptionMessage;
      return "Unbekannter Fehler.";
    }
  }
}
