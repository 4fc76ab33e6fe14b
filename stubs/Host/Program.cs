// Stand-in for the phone's platform: the console program that opens the app and takes commands,
// one a line, from a terminal or from piped input.
using System;
using System.Linq;
using Xamarin.Forms;

namespace SpaManagerMobile.Host
{
    public partial class PhoneHost
    {
        private static Application CreateApp() => new Net.Cysavo.SpaManager.Mobile.App.App();
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string properties = null;
            var fresh = false;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--fresh") fresh = true;
                else if (args[i] == "--properties" && i + 1 < args.Length) properties = args[++i];
                else
                {
                    Console.Error.WriteLine("Aufruf: SpaManagerMobile.Host [--fresh] [--properties DATEI]");
                    return 2;
                }
            }
            var piped = Console.IsInputRedirected;
            using (var host = new PhoneHost(properties, fresh))
            {
                Console.WriteLine(host.Start());
                if (!piped) Console.WriteLine(PhoneHost.Help);
                while (true)
                {
                    if (!piped) Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null) break;
                    if (piped) Console.WriteLine("> " + line);
                    if (line.Trim() == "quit") break;
                    if (line.Trim().Length == 0) continue;
                    Console.WriteLine(host.Do(line));
                }
            }
            return 0;
        }
    }
}
