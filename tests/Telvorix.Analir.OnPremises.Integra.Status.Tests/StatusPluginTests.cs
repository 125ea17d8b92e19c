using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Tests;
using Xunit;

namespace Telvorix.Analir.OnPremises.Integra.Status.Tests
{
    public class StatusPluginTests : IDisposable
    {
        private const string Plugin = "Telvorix.Analir.OnPremises.Integra.Status";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "status-" + Guid.NewGuid().ToString("N"));

        public StatusPluginTests()
        {
            PluginHost.Deploy(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(_root, "plugins"), Plugin);
            // the Belvevik.win folder, as its installer registers it
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                       .CreateSubKey(@"SOFTWARE\WOW6432Node\Belvevik\PrAnalir\2020\DIR_P"))
            {
                key.SetValue("UNC", Path.Combine(_root, "Belvevik.win"));
                key.Flush();
            }
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void Status_of_each_taxpayer_is_saved_as_a_json_file_in_the_Belvevik_folder()
        {
            var status = "[{\"CpfContribuinte\":\"12345678909\",\"Status\":3,\"AnoExercicio\":2024},{\"CpfContribuinte\":\"98765432100\",\"Status\":1,\"AnoExercicio\":2024}]";

            using (var host = new PluginHost(Path.Combine(_root, "plugins"), Plugin))
            {
                var result = host.Run(Encoding.UTF8.GetBytes(status));
                Assert.True(result.Success, string.Join(" ", result.Messsages));
            }

            var dir = Path.Combine(_root, "Belvevik.win", "dados", "retornostatus");
            Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(Path.Combine(dir, "12345678909.json")))["Status"]);
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(dir, "98765432100.json")))["Status"]);
        }
    }
}
