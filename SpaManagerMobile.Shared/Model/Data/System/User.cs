/*
 * A user linked to an employee and a list of privileges. UserPrivilege pairs one privilege with an
 * integer scope and, unlike User, is not a BaseItem.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using System.Collections.Generic;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System
{
  public class User : BaseItem
  {
    public Employee Employee { get; set; }
    public IList<Privilege> Privileges { get; set; }
  }

  public class UserPrivilege
  {
    public Privilege Privilege { get; set; }
    public int Scope { get; set; }
  }
}
