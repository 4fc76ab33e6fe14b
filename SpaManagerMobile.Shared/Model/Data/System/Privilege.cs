namespace Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System
{
  public class Privilege : BaseItem
  {
    public string GroupName { get; set; }
    public string FullName { get { return GroupName + "." + Name; } }
    public bool HasScope { get; set; }
  }

  /// <summary>
  /// Special privileges in the system.
  /// </summary>
  public class Privileges
  {
    /// <summary>
    /// Ability to change customer data.
    /// </summary>
    public const string EditCustomers = "Customers.Edit";

    /// <summary>
    /// Ability to read address based customer fields
    /// </summary>
    public const string ReadCustomerAddress = "Customers.ReadAddress";

    /// <summary>
    /// Ability to create new appointments and modify existing.
    /// </summary>
    public const string EditAppointments = "Schedule.EditAppointments";

    /// <summary>
    /// Ability to view and modify appointment memos.
    /// </summary>
    public const string EditAppointmentMemos = "Schedule.EditMemos";
  }

}
