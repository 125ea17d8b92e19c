// Stand-in for the eContador API + Keycloak (see EContadorWebServer.cs): starts it on this machine.
// Usage: mono EContadorWeb.exe [http://127.0.0.1:5091/]
using System;
using System.Threading;

namespace EContadorWeb
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5091/";
            using (var server = new EContadorWebServer())
            {
                server.Start(prefix);
                Console.WriteLine($"EContadorWeb stand-in listening on {prefix}");
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
