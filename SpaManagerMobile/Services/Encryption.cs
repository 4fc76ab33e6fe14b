using System;
using System.Linq;
using System.Text;

namespace Net.Cysavo.SpaManager.Mobile.App.Services
{
    /// <summary>
    /// Reversible scrambling of the values kept in the application properties (saved login and PIN),
    /// so they are not stored as plain text.
    /// </summary>
    public static class Encryption
    {
        public static string Scramble(string value)
        {
            return value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value).Reverse().ToArray());
        }

        public static string Unscramble(string value)
        {
            return value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(value).Reverse().ToArray());
        }
    }
}
