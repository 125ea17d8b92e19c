/*
 * Runs Processo, which synchronises declaration folders between a per-year server tree and a local
 * tree, against files built in a throwaway root. The constructor makes the root the current
 * directory and writes Analir/2021/Geral.xml naming the server root and the local folder.
 * Declaracao writes one declaration per CPF folder, with an optional .conf marker and a back-dated
 * write time. Dispose restores the directory and deletes the root. Constructing Processo runs the
 * sync: with true, newer declarations are copied both ways; with false, declarations go from
 * server to local only.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telvorix.Analir.Sync.Class;
using Xunit;

namespace Telvorix.Analir.Sync.Tests
{
    // Processo is created as AnalirSync.Main creates it; App.config's paths are relative, so each test runs in its own temp folder
    // (the hard-coded C:\Arquivos de Programas RFB\IRPF{ano}\transmitidas falls under it too, through MONO_IOMAP=all).
    public class ProcessoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own root.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "analirsync-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore it, since the tests change the process-wide current
        /// directory.
        /// </summary>
        private readonly string cwd = Environment.CurrentDirectory;
        private string Servidor(string ano) => Path.Combine(root, "servidor", ano);
        private string Local => Path.Combine(root, "local");
        private string Transmitidas(string ano) => Path.Combine(root, "C:", "Arquivos de Programas RFB", "IRPF" + ano, "transmitidas");

        public ProcessoTests()
        {
            // Only a 2021 configuration folder is written, and the 2022 test runs with it as well.
            Directory.CreateDirectory(Path.Combine(root, "Analir", "2021"));
            // This is set before Processo is constructed so its relative paths land under root.
            Environment.CurrentDirectory = root;
            // The server setting is the root of the year folders, which Processo extends by year,
            // as Servidor(ano) mirrors.
            new XElement("Geral",
                new XElement("CompartilharXML", new XAttribute("LocalArmazenamentoDeclaracao", Path.Combine(root, "servidor"))),
                new XElement("Escritorio", new XAttribute("CaminhoDeclaracoesXML", Local))).Save(Path.Combine(root, "Analir", "2021", "Geral.xml"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd;
            Directory.Delete(root, true);
        }

        /// <summary>
        /// cpf goes on copiaIdentificador and cpfTags on the two identifier elements, so a test can
        /// make them disagree.
        /// </summary>
        private static string Declaracao(string pasta, string nome, string cpf, string cpfTags, string conf = null, int diasAtras = 0)
        {
            Directory.CreateDirectory(pasta);
            var xml = Path.Combine(pasta, nome + ".xml");
            new XElement("classe",
                new XElement("copiaIdentificador", new XAttribute("cpf", cpf), new XAttribute("declaracaoRetificadora", "0")),
                new XElement("identificadorDec", new XAttribute("cpf", cpfTags)),
                new XElement("identificadorDeclaracao", new XAttribute("cpf", cpfTags))).Save(xml);
            // Back-dating decides which side is newer: diasAtras 2 makes that copy two days older.
            File.SetLastWriteTime(xml, DateTime.Now.AddDays(-diasAtras));
            // The .conf text is a marker the tests read back to see whose copy won.
            if (conf != null) File.WriteAllText(Path.Combine(pasta, nome + ".conf"), conf);
            return xml;
        }

        private string LogText()
        {
            var pasta = Path.Combine(root, "Analir", "Log");
            // Joins all .txt files under Analir/Log; an absent folder gives an empty string, so
            // DoesNotContain still passes.
            return Directory.Exists(pasta) ? string.Concat(Directory.GetFiles(pasta, "*.txt", SearchOption.AllDirectories).Select(File.ReadAllText)) : "";
        }

        [Fact]
        public void True_SyncsNewerFilesBothWaysPerCpfFolder_AndTheTransmitted()
        {
            // The server copy is two days old (velho) and the local one is new (novo), so with
            // true the server ends with novo and an identical xml.
            Declaracao(Path.Combine(Servidor("2022"), "11111111111"), "11111111111-0000000000", "111.111.111-11", "111.111.111-11", "velho", diasAtras: 2);
            Declaracao(Path.Combine(Local, "11111111111"), "11111111111-0000000000", "111.111.111-11", "111.111.111-11", "novo");
            Declaracao(Path.Combine(Servidor("2022"), "22222222222"), "22222222222-0000000000", "222.222.222-22", "222.222.222-22", "s2");
            Declaracao(Path.Combine(Local, "33333333333"), "33333333333-0000000000", "333.333.333-33", "333.333.333-33", "l3");
            // These files exist on both sides with the same names; the test only requires that the
            // log holds no error for them.
            foreach (var lado in new[] { Servidor("2022"), Local })
            {
                Declaracao(Path.Combine(lado, "44444444444"), "44444444444-1234567890", "444.444.444-44", "444.444.444-44", "c1");
                Declaracao(Path.Combine(lado, "44444444444"), "44444444444-1234567891", "444.444.444-44", "444.444.444-44", "c2");
            }
            // Each side's transmitidas holds a .DEC the other lacks, and both files end up on both
            // sides.
            Directory.CreateDirectory(Transmitidas("2022"));
            File.WriteAllText(Path.Combine(Transmitidas("2022"), "local.DEC"), "l");
            Directory.CreateDirectory(Path.Combine(Servidor("2022"), "transmitidas"));
            File.WriteAllText(Path.Combine(Servidor("2022"), "transmitidas", "servidor.DEC"), "s");

            new Processo(true, "2022");

            Assert.Equal("novo", File.ReadAllText(Path.Combine(Servidor("2022"), "11111111111", "11111111111-0000000000.conf")));
            Assert.Equal(File.ReadAllText(Path.Combine(Local, "11111111111", "11111111111-0000000000.xml")),
                File.ReadAllText(Path.Combine(Servidor("2022"), "11111111111", "11111111111-0000000000.xml")));
            Assert.Equal("s2", File.ReadAllText(Path.Combine(Local, "22222222222", "22222222222-0000000000.conf")));
            Assert.Equal("l3", File.ReadAllText(Path.Combine(Servidor("2022"), "33333333333", "33333333333-0000000000.conf")));
            Assert.True(File.Exists(Path.Combine(Servidor("2022"), "transmitidas", "local.DEC")));
            Assert.True(File.Exists(Path.Combine(Transmitidas("2022"), "servidor.DEC")));
            // The server list names the uploaded folder 33333333333.
            Assert.Contains("33333333333", File.ReadAllLines(Path.Combine(Servidor("2022"), "ListaArquivosServidor.txt")));
            Assert.DoesNotContain("Erro", LogText());
        }

        [Fact]
        public void False_CopiesServerToLocalOnly_AndCorrectsTheCpfTags()
        {
            // With false, the newer local copy does not go up, so the server keeps velho.
            Declaracao(Path.Combine(Servidor("2021"), "11111111111"), "11111111111-0000000000", "111.111.111-11", "111.111.111-11", "velho", diasAtras: 2);
            Declaracao(Path.Combine(Local, "11111111111"), "11111111111-0000000000", "111.111.111-11", "111.111.111-11", "novo");
            // The identifier tags say 999.999.999-99 while copiaIdentificador says 222.222.222-22;
            // after the copy, both tags carry 222.222.222-22.
            Declaracao(Path.Combine(Servidor("2021"), "22222222222"), "22222222222-0000000000", "222.222.222-22", "999.999.999-99", "s2");
            Declaracao(Path.Combine(Local, "33333333333"), "33333333333-0000000000", "333.333.333-33", "333.333.333-33", "l3");

            new Processo(false, "2021");

            Assert.Equal("velho", File.ReadAllText(Path.Combine(Servidor("2021"), "11111111111", "11111111111-0000000000.conf")));
            Assert.False(Directory.Exists(Path.Combine(Servidor("2021"), "33333333333")));
            var corrigido = XElement.Load(Path.Combine(Local, "22222222222", "22222222222-0000000000.xml"));
            Assert.Equal("222.222.222-22", corrigido.Element("identificadorDec").Attribute("cpf").Value);
            Assert.Equal("222.222.222-22", corrigido.Element("identificadorDeclaracao").Attribute("cpf").Value);
            // The local side also gets SyncApplication.txt.
            Assert.True(File.Exists(Path.Combine(Local, "SyncApplication.txt")));
        }

        [Fact]
        public void TransmittedFilesInASubfolder_AreCopiedAndTheSyncGoesOn()
        {
            Directory.CreateDirectory(Transmitidas("2021"));
            File.WriteAllText(Path.Combine(Transmitidas("2021"), "local.DEC"), "l");
            // The server's .DEC sits in the subfolder antigas and arrives flat in the local
            // transmitidas. The local .DEC still goes up although the flag is false.
            Directory.CreateDirectory(Path.Combine(Servidor("2021"), "transmitidas", "antigas"));
            File.WriteAllText(Path.Combine(Servidor("2021"), "transmitidas", "antigas", "servidor.DEC"), "s");

            new Processo(false, "2021");

            Assert.Equal("s", File.ReadAllText(Path.Combine(Transmitidas("2021"), "servidor.DEC")));
            Assert.True(File.Exists(Path.Combine(Servidor("2021"), "transmitidas", "local.DEC")));
            Assert.DoesNotContain("Erro", LogText());
        }

        [Fact]
        public void YearOutside2018To2035_IsRefused()
        {
            // Neither run does anything: 2017 in the constructor creates no local folder and no
            // server list, and Iniciar with 2036 returns false.
            Declaracao(Path.Combine(Servidor("2017"), "22222222222"), "22222222222-0000000000", "222.222.222-22", "222.222.222-22");

            Assert.False(new Processo(true, "2017").Iniciar(true, "2036"));

            Assert.False(Directory.Exists(Local));
            Assert.False(File.Exists(Path.Combine(Servidor("2017"), "ListaArquivosServidor.txt")));
        }
    }
}
