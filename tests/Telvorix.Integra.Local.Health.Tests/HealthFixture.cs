using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using IntegraWeb;
using Microsoft.Win32;

namespace Telvorix.Integra.Local.Health.Tests
{
    /// <summary>
    /// The stand-ins Health meets, on the ports of this project's App.config: stubs/IntegraWeb (adm /sastoken into azurite,
    /// started by stubs/azurite/ci-setup.sh) and a CouchDB stand-in of its own (stubs/couchdb/server.js, installed by its
    /// ci-setup.sh), since the purge drops databases that other tests use. Writes the machine's registry key first.
    /// </summary>
    public sealed class HealthFixture : IDisposable
    {
        /// <summary>
        /// Port 6422 must match the CouchDB address in this project's App.config.
        /// </summary>
        public static readonly Uri CouchDb = new Uri("http://127.0.0.1:6422/");
        private readonly IntegraWebServer _web = new IntegraWebServer();
        private readonly Process _couchDb;

        public HealthFixture()
        {
            // Health's key lives in the 32-bit registry view, as the test reads it too;
            // CreateSubKey opens an existing key, so repeated runs leave it as it is.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.CreateSubKey(@"SOFTWARE\Telvorix.Integra.Local"))
                key.CreateSubKey("Installations").Dispose();

            _web.Start("http://127.0.0.1:6421/");

            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "couchdb", "server.js")))
                dir = dir.Parent;
            _couchDb = Process.Start(new ProcessStartInfo("node", $"server.js {CouchDb.Port}")
            {
                WorkingDirectory = Path.Combine(dir.FullName, "stubs", "couchdb"),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            using (var client = new HttpClient())
            {
                // Up to 100 tries, 100 ms apart: about 10 s plus request time.
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        // .Result wraps a refused connection in AggregateException, caught so the
                        // loop retries.
                        if (client.GetAsync(CouchDb).Result.StatusCode == HttpStatusCode.OK)
                            return;
                    }
                    catch (AggregateException)
                    {
                    }
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("O CouchDB de teste não respondeu.");
        }

        public void Dispose()
        {
            _web.Dispose();
            _couchDb.Kill();
            // Waiting for exit frees port 6422 before another fixture starts.
            _couchDb.WaitForExit();
        }
    }
}
