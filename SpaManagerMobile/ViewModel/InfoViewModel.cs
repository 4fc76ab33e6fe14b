/*
 * Backs an info screen: it shows the build version of the assembly that holds the view model's
 * runtime type, and offers two commands that pass fixed mail and web links to the platform
 * launcher.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class InfoViewModel : ScreenViewModel
    {
        public InfoViewModel()
        {
            MailToCommand = new Command(MailTo);
            OpenUrlCommand = new Command(OpenUrl);
        }

        public string VersionTitle
        {
            get
            {
                // GetType() returns the runtime type, so a subclass defined in another assembly
                // would report that assembly's version.
                var assembly = GetType().GetTypeInfo().Assembly;
                var assemblyName = new AssemblyName(assembly.FullName);
                var version = assemblyName.Version;
                // Only major, minor and build appear in the title; the revision is left out.
                return $"Version {version.Major}.{version.Minor} (Build {version.Build})";
            }
        }

        public ICommand MailToCommand { get; }
        public ICommand OpenUrlCommand { get; }

        public void MailTo()
        {
            Launcher.TryOpenAsync("mailto:info@vendor.example");
        }

        public void OpenUrl()
        {
            Launcher.TryOpenAsync("https://vendor.example");
        }
    }
}
