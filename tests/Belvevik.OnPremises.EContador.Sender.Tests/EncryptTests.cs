/*
 * Runs the encryption program's entry point on a temporary executable's .config. It checks that
 * four settings are rewritten as hex while DSN is kept. It then reads the four back through
 * ConfigurationCryptography in a separate AppDomain loaded with that file. The temp folder is
 * deleted in finally, whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography;
using Belvevik.OnPremises.EContador.Encrypt.Helpers;
using Xunit;

namespace Belvevik.OnPremises.EContador.Sender.Tests
{
    public class EncryptTests
    {
        private static readonly string[] Keys = { "ContasTokenClientId", "ContasTokenClientSecret", "UserPervasive", "PasswordPervasive" };

        [Fact]
        public void EncryptRewritesTheFourSettings_AndConfigurationCryptographyReadsThemBack()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"encrypt-{Guid.NewGuid():N}")).FullName;
            var exe = Path.Combine(dir, "Programa.exe");
            File.WriteAllText(exe, "");
            // DSN is included so the test can check that a setting outside the four keys is left
            // as written.
            File.WriteAllText(exe + ".config", "<configuration><appSettings><add key=\"DSN\" value=\"BELVEVIKECONT\" />" +
                string.Concat(Keys.Select(k => $"<add key=\"{k}\" value=\"valor de {k}\" />")) + "</appSettings></configuration>");
            try
            {
                // The outer array is Invoke's argument list; the inner string[] is the single args
                // parameter.
                typeof(ParamEncrypt).Assembly.EntryPoint.Invoke(null, new object[] { new[] { exe } });

                var written = XDocument.Load(exe + ".config").Descendants("add").ToDictionary(a => (string) a.Attribute("key"), a => (string) a.Attribute("value"));
                Assert.Equal("BELVEVIKECONT", written["DSN"]);
                // Each rewritten value must be one or more blocks of 32 uppercase hex characters.
                Assert.All(Keys, k => Assert.Matches("^([0-9A-F]{32})+$", written[k]));
                var domain = AppDomain.CreateDomain("config", null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = exe + ".config"
                });
                // ConfigurationManager in the new domain reads the rewritten file. ReadBack stores
                // each decrypted value as domain data, which GetData then fetches here.
                domain.DoCallBack(ReadBack);
                Assert.All(Keys, k => Assert.Equal($"valor de {k}", domain.GetData(k)));
                AppDomain.Unload(domain);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void ReadBack()
        {
            foreach (var key in Keys)
                AppDomain.CurrentDomain.SetData(key, new ConfigurationCryptography().GetConfigCriptografado(key));
        }
    }
}
