/*
 * Customer record with name, contact and address fields, a memo, preferred products and a nullable
 * numeric Gender, plus three flags saying whether the current user may edit this customer, read
 * it, or read its address.
 */
using System;

namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts
{
  public class Customer : BaseItem
  {
    public int? Gender { get; set; }
    public string Salutation { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Address { get; set; }
    public string CityCode { get; set; }
    public string City { get; set; }
    public string MobilePhoneNumber { get; set; }
    public string PrivatePhoneNumber { get; set; }
    public string EMailAddress { get; set; }
    public string Memo { get; set; }
    public string PreferredProducts { get; set; }
    public Boolean UserCanEdit { get; set; }
    public Boolean UserCanRead { get; set; }
    public Boolean UserCanReadAddress { get; set; }
  }
}
