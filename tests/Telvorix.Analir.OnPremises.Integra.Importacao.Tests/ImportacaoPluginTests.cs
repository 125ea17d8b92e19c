using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Xunit;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Tests
{
    /// <summary>The import job, through the Receiver's plug-in host, into an IRPF folder made for the test.</summary>
    public class ImportacaoPluginTests : IDisposable
    {
        private const string Plugin = "Telvorix.Analir.OnPremises.Integra.Importacao";
        private const string Cpf = "12345678909";
        private const string Secao = "classe/rendPJ/colecaoRendPJTitular";
        private static readonly XNamespace Ns = "http://www.receita.fazenda.gov.br/declaracao";
        private static readonly string BuildDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "importacao-" + Guid.NewGuid().ToString("N"));
        private readonly string _pluginDir;

        public ImportacaoPluginTests()
        {
            _pluginDir = Path.Combine(_root, "plugins");
            PluginHost.Deploy(BuildDir, _pluginDir, Plugin);
            // where the IRPF 2024 installer says the program is (Windows form: its folder after a backslash)
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                       .CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\1993-5415-4207-7595"))
            {
                key.SetValue("InstallLocation", Path.Combine(_root, "irpf") + @"\IRPF2024");
                key.Flush();
            }
        }

        public void Dispose() => Directory.Delete(_root, true);

        private static byte[] Payload(string cpf, string protocolo) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new IntegradorReceitaXmlModel
        {
            CpfContribuinte = cpf,
            AnoExercicio = 2024,
            NomeContribuinte = "MARIA DA SILVA",
            NoRaizItem = { Secao },
            Referencia = { [Secao] = new List<string> { "NIFontePagadora" } },
            XmlItem = "<classe><rendPJ><colecaoRendPJTitular><item NIFontePagadora=\"11111111000191\" nomeFontePagadora=\"GRANDE EMPRESA SA\" " +
                      "rendRecebidoPJ=\"50000,00\" contribuicaoPrevOficial=\"5000,00\" impostoRetidoFonte=\"7000,00\" decimoTerceiro=\"4000,00\" " +
                      "IRRFDecimoTerceiro=\"300,00\" /></colecaoRendPJTitular></rendPJ></classe>",
            ProtocoloDocumento = protocolo
        }));

        [Fact]
        public void Import_merges_the_section_into_the_declaration_recomputes_its_totals_and_answers_status_14()
        {
            var cpfDir = Path.Combine(_root, "irpf", "IRPF2024", "aplicacao", "dados", Cpf);
            Directory.CreateDirectory(cpfDir);
            var xml = Path.Combine(cpfDir, Cpf + "-0000000000.xml");
            File.Copy(Path.Combine(BuildDir, "Declaracao.xml"), xml);
            var documento = Guid.NewGuid().ToString();

            using (var host = new PluginHost(_pluginDir, Plugin))
            {
                var result = host.Run(Payload(Cpf, "IRPF.2024." + documento));

                Assert.True(result.Success, string.Join(" ", result.Messsages));
                var retorno = JObject.Parse(Encoding.UTF8.GetString(result.ServerUpdatePayload.Data));
                Assert.True((bool)retorno["Success"]);
                Assert.Equal(14, (int)retorno["StatusWorkFlow"]);
                Assert.Equal(documento, (string)retorno["DocumentoGuid"]);
            }

            var doc = XElement.Load(xml);
            var titular = doc.Descendants(Ns + "colecaoRendPJTitular").Single();
            Assert.Equal(new[] { "22222222000191", "11111111000191" }, titular.Elements(Ns + "item").Select(i => i.Attribute("NIFontePagadora").Value));
            Assert.Equal("59000,00", titular.Attribute("totaisRendRecebidoPJ").Value);
            Assert.Equal("5900,00", titular.Attribute("totaisContribuicaoPrevOficial").Value);
            Assert.Equal("123.456.789-09", doc.Element(Ns + "identificadorDec").Attribute("cpf").Value);
            Assert.Equal("MARIA DA SILVA", doc.Element(Ns + "identificadorDeclaracao").Attribute("nome").Value);
            Assert.Single(XElement.Load(Path.ChangeExtension(xml, ".bkp")).Descendants(Ns + "colecaoRendPJTitular").Single().Elements());
            // the jar runs apart from the plug-in and writes the .conf beside the XML
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.ChangeExtension(xml, ".conf")), 30000));
        }

        [Fact]
        public void Import_for_a_taxpayer_without_a_declaration_gives_the_error_result()
        {
            using (var host = new PluginHost(_pluginDir, Plugin))
            {
                var result = host.Run(Payload("98765432100", "IRPF.2024." + Guid.NewGuid()));

                Assert.False(result.Success);
                Assert.Equal(new[] { "Erro na integração" }, result.Messsages);
                Assert.Null(result.ServerUpdatePayload);
            }
        }
    }
}
