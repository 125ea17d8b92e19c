/*
 * Repairs cpf attributes in the declaration XML files of a local data folder for exercise years up
 * to 2021. CorrigirXmlTagCpf reads the cpf from each file's copiaIdentificador element and writes
 * it into the identificadorDec and identificadorDeclaracao elements wherever they differ. A
 * changed file is saved and then passed to GerarArquivoConf, which writes a .bat file holding a
 * configured .jar path plus the XML path, and starts it. A marker file, SyncApplication.txt, is
 * created on the first qualifying run, so later runs against the same folder skip the repair.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telvorix.Analir.Sync.Class;

namespace AnalirSync.Class
{
    public static class ArquivoXml
    {
        /// <summary>
        /// Correção do CPF nas tags do xml, regerando o arquivo de configuração quando houver divergência
        /// </summary>
        /// <param name="pastaLocal"></param>
        public static void CorrigirXmlTagCpf(string pastaLocal, string anoExercicio)
        {
            // The year test runs first and && short-circuits, so for a year such as 2022 no marker
            // file is written and no folder is touched.
            if (Convert.ToInt32(anoExercicio) <= 2021 && NaoExisteArquivoDeControle(pastaLocal, "SyncApplication.txt"))
            {
                // Any folder whose path contains "transmitidas" is skipped; every other subfolder
                // is treated as one declaration.
                var pastasDosArquivos = Directory.GetDirectories(pastaLocal).Where(x => !x.Contains("transmitidas"));
                string cpf = string.Empty;
                foreach (var pasta in pastasDosArquivos)
                {
                    try
                    {
                        // Only the first XML file of each folder is read. A folder with none gives
                        // null, the Load call throws, and the catch logs the error before the loop
                        // moves on.
                        string arrWorkingFile = Directory.GetFiles(pasta, "*.xml").FirstOrDefault();
                        var xml = XElement.Load(arrWorkingFile);

                        // cpf is declared outside the loop, so if a later folder fails before this
                        // line runs, the catch logs the cpf left over from the previous folder.
                        cpf = xml.Descendants()?.Where(x => x.Name.LocalName == "copiaIdentificador")?.Attributes("cpf")?.FirstOrDefault()?.Value;

                        if (cpf != null && !string.IsNullOrEmpty(cpf))
                        {
                            bool arquivoCorrompido = false;

                            var campoCpfIdentificadorDecXml = xml.Descendants()?.Where(x => x.Name.LocalName == "identificadorDec")?.Attributes("cpf")?.FirstOrDefault()?.Value;
                            // A missing attribute reads as null, which also counts as a mismatch.
                            if (campoCpfIdentificadorDecXml != cpf)
                            {
                                arquivoCorrompido = true;

                                xml.Descendants()?.FirstOrDefault(x => x.Name.LocalName == "identificadorDec")?.Attributes("cpf")?.FirstOrDefault()?.SetValue(cpf);
                            }

                            var campoCpfIdentificadorDeclaracaoXml = xml.Descendants()?.Where(x => x.Name.LocalName == "identificadorDeclaracao")?.Attributes("cpf")?.FirstOrDefault()?.Value;
                            if (campoCpfIdentificadorDeclaracaoXml != cpf)
                            {
                                arquivoCorrompido = true;

                                xml.Descendants()?.FirstOrDefault(x => x.Name.LocalName == "identificadorDeclaracao")?.Attributes("cpf")?.FirstOrDefault()?.SetValue(cpf);
                            }

                            if (arquivoCorrompido)
                            {
                                // Saving must come before GerarArquivoConf so that the generated
                                // batch file points at the corrected XML.
                                xml.Save(arrWorkingFile);
                                // Dots and dashes are stripped first, e.g. 123.456.789-01 becomes
                                // 12345678901.
                                GerarArquivoConf(arrWorkingFile, pastaLocal, cpf.Replace(".", string.Empty).Replace("-", string.Empty), anoExercicio);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.CriarLog(ex, cpf);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the marker is absent, and creates the marker as a side effect, so
        /// the repair branch runs once per folder until the marker is removed.
        /// </summary>
        private static bool NaoExisteArquivoDeControle(string pastaLocal, string nomeArquivoCorrecao)
        {
            if(!File.Exists(Path.Combine(pastaLocal, nomeArquivoCorrecao)))
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(pastaLocal, nomeArquivoCorrecao), true))
                {
                    sw.WriteLine($"metodo executado em {DateTime.Now}");
                }

                return true;
            }

            return false;
        }

        private static void GerarArquivoConf(string itemXml, string pathArquivo, string cpf, string anoExercicio)
        {
            try
            {
                // The .bat name is the XML file name with .xml replaced, e.g. decl.xml becomes
                // decl.bat. It carries no directory, so it is created and started relative to the
                // current working directory.
                var arquivoConf = new FileInfo(itemXml).Name.Replace(".xml", ".bat");
                var Path_Combine_Xml = Path.Combine(pathArquivo, cpf);

                CriaArquivoBat(arquivoConf, itemXml, anoExercicio.ToString());
                // The .bat is deleted only if the started process has already exited when
                // HasExited is read; otherwise the file stays on disk.
                var p = Process.Start(arquivoConf);
                if (p.HasExited)
                {
                    File.Delete(arquivoConf);
                }
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }

        private static void CriaArquivoBat(string pathBatConf, string pathArchiveXml, string ano)
        {
            try
            {
                StreamWriter sw;
                // CreateText overwrites an existing .bat of the same name.
                sw = File.CreateText(pathBatConf);
                sw.WriteLine(ConteudoBath(pathArchiveXml, ano));
                sw.Close();
                sw.Dispose();
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }

        private static string ConteudoBath(string pathCombineXml, string ano)
        {
            // Builds one command line: the configured base path, the year folder and the jar name,
            // followed by the XML path in quotes, e.g. base\2021\Analirv10.jar "D:\dados\x\x.xml".
            var valor = $"{Path.Combine(ConfigurationSettings.AppSettings["pathArquivoConfiguracaoGeral"], ano, "Analirv10.jar")} \"{pathCombineXml}\"";
            return valor;

        }
    }
}
