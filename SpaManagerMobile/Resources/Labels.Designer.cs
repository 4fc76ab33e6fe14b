using System.Globalization;
using System.Resources;

namespace Net.Cysavo.SpaManager.Mobile.App.Resources
{
    /// <summary>
    /// Strongly typed access to Labels.resx.
    /// </summary>
    public class Labels
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager(typeof(Labels).FullName, typeof(Labels).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AllEmployees => ResourceManager.GetString("AllEmployees", Culture);
        public static string Authorization => ResourceManager.GetString("Authorization", Culture);
        public static string Cancel => ResourceManager.GetString("Cancel", Culture);
        public static string Delete => ResourceManager.GetString("Delete", Culture);
        public static string Diverse => ResourceManager.GetString("Diverse", Culture);
        public static string Edit => ResourceManager.GetString("Edit", Culture);
        public static string Female => ResourceManager.GetString("Female", Culture);
        public static string Ignore => ResourceManager.GetString("Ignore", Culture);
        public static string Male => ResourceManager.GetString("Male", Culture);
        public static string No => ResourceManager.GetString("No", Culture);
        public static string Ok => ResourceManager.GetString("Ok", Culture);
        public static string SaveAppointment => ResourceManager.GetString("SaveAppointment", Culture);
        public static string SaveCustomer => ResourceManager.GetString("SaveCustomer", Culture);
        public static string View => ResourceManager.GetString("View", Culture);
        public static string Yes => ResourceManager.GetString("Yes", Culture);
    }
}
