// Stand-in for the maker's central Integra servers (see IntegraWebServer.cs): starts them on this machine.
// Usage: mono IntegraWeb.exe [http://127.0.0.1:5080/] [azure storage connection string, default: UseDevelopmentStorage=true]
using System;
using System.Threading;

namespace IntegraWeb
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using (var server = new IntegraWebServer(args.Length > 1 ? args[1] : "UseDevelopmentStorage=true"))
            {
                server.Start(prefix);
                Console.WriteLine($"IntegraWeb stand-in listening on {prefix}");
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
