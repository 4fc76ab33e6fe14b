/*
 * Converts between DateTime values and the fixed text forms used in JSON: "HH:mm" for times,
 * "yyyyMMdd" for dates and "yyyyMMdd HH:mm:ss" for both. Formatting and parsing use the invariant
 * culture, so the text doesn't change with device settings. Null or empty input maps to null in
 * both directions, while text in any other form makes ParseExact throw a FormatException.
 */
using System;
using System.Globalization;
using System.Net.Http;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model
{
  public class DateConverter
  {

    public static string TimeToString( DateTime? dateTime )
    {
      if( dateTime == null )
        return null;
      return string.Format( CultureInfo.InvariantCulture, "{0:HH:mm}", dateTime );
    }

    public static DateTime? TimeFromString( string timeString )
    {
      if( string.IsNullOrEmpty( timeString ) )
        return null;
      // When only a time is given, ParseExact fills in today's date, so the next step rebases the
      // time onto a fixed day.
      var time = DateTime.ParseExact( timeString, "HH:mm", CultureInfo.InvariantCulture );
      // Example: "14:05" becomes 14:05 on 1 January 1900, so every parsed time carries the same
      // day no matter when it was parsed.
      var result = new DateTime( 1900, 1, 1 ).Add( time.TimeOfDay );
      return result;
    }

    public static string DateToString( DateTime? dateTime )
    {
      if( dateTime == null )
        return null;
      return string.Format( CultureInfo.InvariantCulture, "{0:yyyyMMdd}", dateTime );
    }

    public static DateTime? DateFromString( string dateString )
    {
      if( string.IsNullOrEmpty( dateString ) )
        return null;
      // Yields midnight of the given day, with the DateTime Kind left unspecified.
      var date = DateTime.ParseExact( dateString, "yyyyMMdd", CultureInfo.InvariantCulture );
      return date;
    }

    public static string DateTimeToString(DateTime? dateTime)
    {
      if( dateTime == null )
        return null;
      return string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd HH:mm:ss}", dateTime);
    }

    public static DateTime? DateTimeFromString(string dateTimeString)
    {
      if( string.IsNullOrEmpty( dateTimeString ) )
        return null;
      // Seconds are required; text such as "20000101 10:00" without them throws instead of
      // parsing.
      var date = DateTime.ParseExact(dateTimeString, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
      return date;
    }

  }
}
