// Stand-in for the Syncfusion licensing library: only what the app and the stand-in controls call.
// There is no key scheme here, so no key is ever valid; the controls keep working but report once that they are unlicensed.
using System;
using System.Threading;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static int _reported;

        public static void RegisterLicense(string key)
        {
            RegisteredKey = key;
        }

        internal static string RegisteredKey { get; private set; }

        // No key passes: this stand-in knows no valid key.
        internal static bool IsLicensed => false;

        // Called by every control when it is created; writes the notice only for the first one.
        internal static void CheckLicense()
        {
            if (IsLicensed || Interlocked.Exchange(ref _reported, 1) == 1)
                return;
            Console.Error.WriteLine("Syncfusion-Steuerelemente: keine gültige Lizenz registriert.");
        }
    }
}
