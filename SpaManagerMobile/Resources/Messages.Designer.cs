using System.Globalization;
using System.Resources;

namespace Net.Cysavo.SpaManager.Mobile.App.Resources
{
    /// <summary>
    /// Strongly typed access to Messages.resx.
    /// </summary>
    public class Messages
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager(typeof(Messages).FullName, typeof(Messages).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AccessDenied => ResourceManager.GetString("AccessDenied", Culture);
        public static string AppointmentIsReadonly => ResourceManager.GetString("AppointmentIsReadonly", Culture);
        public static string CabinOrEmployeeRequired => ResourceManager.GetString("CabinOrEmployeeRequired", Culture);
        public static string ConfirmAppointmentDelete => ResourceManager.GetString("ConfirmAppointmentDelete", Culture);
        public static string ConfirmTaskDelete => ResourceManager.GetString("ConfirmTaskDelete", Culture);
        public static string CustomerConflict => ResourceManager.GetString("CustomerConflict", Culture);
        public static string CustomerNameMissing => ResourceManager.GetString("CustomerNameMissing", Culture);
        public static string DateAndTimeRequired => ResourceManager.GetString("DateAndTimeRequired", Culture);
        public static string ErrorTitle => ResourceManager.GetString("ErrorTitle", Culture);
        public static string InvalidLoginMessage => ResourceManager.GetString("InvalidLoginMessage", Culture);
        public static string InvalidLoginMode => ResourceManager.GetString("InvalidLoginMode", Culture);
        public static string InvalidLoginTitle => ResourceManager.GetString("InvalidLoginTitle", Culture);
        public static string InvalidPinMessage => ResourceManager.GetString("InvalidPinMessage", Culture);
        public static string InvalidPinTitle => ResourceManager.GetString("InvalidPinTitle", Culture);
        public static string MinimumDuration => ResourceManager.GetString("MinimumDuration", Culture);
        public static string SaveChanges => ResourceManager.GetString("SaveChanges", Culture);
        public static string SelectCancellationReason => ResourceManager.GetString("SelectCancellationReason", Culture);
        public static string TaskIsReadonly => ResourceManager.GetString("TaskIsReadonly", Culture);
    }
}
