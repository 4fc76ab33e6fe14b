/*
 * Common base for the data objects: an integer Id, a name, a short type label, a list of ignored
 * exception names, and equality based on identity. Two items are equal when they are the same
 * reference, or when they share a runtime type and the same nonzero Id. GetHashCode mixes those
 * same two values, so equal items hash alike and can serve as dictionary keys. ServiceResult<T>
 * wraps a service reply with a success flag, a message, an exception type name and the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Schedule;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data
{
  public class BaseItem
  {
    public int Id { get; set; }

    public virtual string Name { get; set; }

    [JsonIgnore]
    public string ClassName
    {
      get
      {
        var type = GetType();
        if( type.Namespace == null )
          return type.Name;

        // For a class Customer in a namespace ending in Contacts, this yields "Contacts.Customer".
        string technicalClassName = type.Namespace.Split( '.' ).Last() + "." + type.Name;
        return technicalClassName;
      }
    }

    /// <summary>
    /// IsIgnored compares entries with Type.Name, the short name without namespace, so a name
    /// passed to Ignore must use that form to match.
    /// </summary>
    public IList<string> IgnoredExceptions { get; set; }

    /// <summary>
    /// Ignores all future validation errors for given error/exception.
    /// </summary>
    public void Ignore( string exceptionType )
    {
      if( IgnoredExceptions == null )
      {
        IgnoredExceptions = new List<string>();
      }

      IgnoredExceptions.Add( exceptionType );
    }

    public bool IsIgnored<T>()
    {
      return IsIgnored( typeof( T ) );
    }

    public bool IsIgnored( Type type )
    {
      return IgnoredExceptions != null && IgnoredExceptions.Contains( type.Name );
    }

    public static bool operator ==(BaseItem b1, BaseItem b2)
    {
      // A null left operand is handled here without a call on it; the static Equals(null, b2) is
      // true only when b2 is also null.
      return (!ReferenceEquals(b1, null) ? b1.Equals(b2) : Equals(null, b2));
    }

    public static bool operator !=(BaseItem b1, BaseItem b2)
    {
      return (!ReferenceEquals(b1, null) ? !b1.Equals(b2) : !Equals(null, b2));
    }

    public override bool Equals(Object obj)
    {
      if( ReferenceEquals( this, obj ) )
        return true;
      // An Id of 0 never matches another instance, so two separate items that both have Id 0 are
      // unequal even when all their values agree.
      if( Id == 0 || ReferenceEquals( null, obj ) || ( !( obj is BaseItem ) ) )
        return false;

      var other = (BaseItem)obj;
      return ( GetType() == obj.GetType() ) && Id == other.Id;
    }

    public override int GetHashCode()
    {
      // Example: Id 2 gives 794, which is XORed with the type's hash; the same Id on two different
      // types gives different hashes.
      return Id*397 ^ GetType().GetHashCode();
    }
  }

  public class ServiceResult<T>
  {
    public bool Success { get; set; }
    public string Message { get; set; }
    public string ExceptionType { get; set; }
    public T Data { get; set; }
  }

}
