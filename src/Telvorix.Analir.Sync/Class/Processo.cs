/*
 * Runs a synchronization for one year and is exposed to COM through IProcesso. Iniciar checks the
 * year against a fixed list and loads the general configuration XML through LerArquivoGeral. It
 * reads the server and local declaration roots from that XML, adds the year to each, and calls
 * ArquivoServidor.AtualizarArquivos in one or both directions. It then syncs transmitted files and
 * corrects XML tags. Constructing a Processo immediately runs Iniciar, and RemapeamentoArquivos
 * separately moves files from folders directly under a server root into year subfolders, with
 * FileCopy creating the targets.
 */
using AnalirSync.Class;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace Telvorix.Analir.Sync.Class
{
    /// <summary>
    /// AutoDual exposes the class's own public members, such as LerArquivoGeral and
    /// RemapeamentoArquivos, to COM clients alongside IProcesso.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("282E7351-5785-44E0-A569-8EA2CEAEC81B")]
    public class Processo : IProcesso
    {

        /// <summary>
        /// Accepted years run from 2018 through 2035, as exact strings.
        /// </summary>
        const string anoValidacao = "2018,2019,2020,2021,2022,2023,2024,2025,2026,2027,2028,2029,2030,2031,2032,2033,2034,2035";

        /// <summary>
        /// Constructing the object runs Iniciar with the same arguments and drops its boolean
        /// result, so a failure shows only in the log, if at all.
        /// </summary>
        public Processo(bool tipoProcesso, string ano)
        {
            Iniciar(tipoProcesso, ano);
        }

        /// <summary>
        /// From the lasted version of configuration system are replaced by date year, instead of a fixed year.
        /// and fixed year definitively is in App.Config y deicated proposal.
        /// Because of that in this version was added fixed value 2021 in the routes of the conf files.
        /// </summary>
        /// <param name="tipoProcesso"></param>
        /// <param name="ano"></param>
        /// <returns></returns>
        public bool Iniciar(bool tipoProcesso, string ano)
        {
            // An unlisted year returns false before any file access or logging.
            if (!ValidarAno(ano)) { return false; }
            try
            {
                // Ler o arquivo geral e armazena a pasta selecionada
                XElement arquivoGeral = LerArquivoGeral(ano);

                // variaveis retiradas do arquivo conf

                var pathServidor = arquivoGeral.Descendants()
                    .Where(x => x.Name.LocalName == "CompartilharXML").FirstOrDefault()
                    .Attributes()
                    .Where(x => x.Name.LocalName == "LocalArmazenamentoDeclaracao")
                    .FirstOrDefault().Value;

                // Both attribute lookups throw when the element or attribute is absent, or when
                // LerArquivoGeral returned null. The catch below logs that and returns false.
                var pathLocal = arquivoGeral.Descendants()
                    .Where(x => x.Name.LocalName == "Escritorio").FirstOrDefault()
                    .Attributes()
                    .Where(x => x.Name.LocalName == "CaminhoDeclaracoesXML")
                    .FirstOrDefault().Value;

                // Verifica se a pasta transmitida existe
                var enderecoPathTransmitida = ArquivoLocal.ObterEnderecoLocalTransmitidas(ano);

                // The server root gains the year as a subfolder, e.g. \\srv\decl with 2022 becomes
                // \\srv\decl\2022. The local root gets its year through
                // ArquivoLocal.ObterEnderecoLocal.
                pathServidor = Path.Combine(pathServidor, ano);
                pathLocal = ArquivoLocal.ObterEnderecoLocal(pathLocal, ano);

                // Verificar pasta existe na origem
                if (!Directory.Exists(pathLocal))
                {
                    Directory.CreateDirectory(pathLocal);
                }

                // When true, the first call copies newer local files into server folders and the
                // second copies newer server files into local folders. The listing is written
                // before and after both passes. When false, only the server-to-local pass runs.
                if (tipoProcesso)
                {
                    ArquivoServidor.CriarListaArquivosDoServidor(pathServidor);
                    ArquivoServidor.AtualizarArquivos(pathServidor, pathLocal);
                    ArquivoServidor.AtualizarArquivos(pathLocal, pathServidor);
                    ArquivoServidor.CriarListaArquivosDoServidor(pathServidor);
                }
                else
                {
                    ArquivoServidor.AtualizarArquivos(pathLocal, pathServidor);
                }

                // Runs after either branch, so transmitted files are synced for both process
                // types.
                Arquivo.SincronizarArquivosTransmitidos(pathServidor, enderecoPathTransmitida);

                ArquivoXml.CorrigirXmlTagCpf(pathLocal, ano);

                return true;
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
                return false;
            }


        }

        /// <summary>
        /// Exact, case-sensitive match: "2024" passes, while "2036", " 2024" and null fail.
        /// </summary>
        private bool ValidarAno(string ano)
        {
            string[] anosValidacao = anoValidacao.Split(',');
            return anosValidacao.Contains(ano) == true ? true : false;
        }

        public XElement LerArquivoGeral(string ano)
        {
            try
            {
                string urlArquivo = string.Empty;
                // The path is the configured root, then the year, then the configured file name.
                urlArquivo = Path.Combine(ConfigurationManager.AppSettings["pathArquivoConfiguracaoGeral"], ano, ConfigurationManager.AppSettings["combineArquivoConfiguracaoGeral"]);
                if (String.IsNullOrEmpty(urlArquivo))
                {
                    throw new ArgumentException("Arquivo de configuração não encontrado");
                }

                // Years after 2020 share the 2021 configuration: every occurrence of the year text
                // in the path is replaced, e.g. …\2023\geral.xml becomes …\2021\geral.xml.
                // int.Parse succeeds for any ano accepted by ValidarAno.
                if (int.Parse(ano) > 2020)
                {
                    urlArquivo = urlArquivo.Replace(ano, "2021");
                }

                XElement root = XElement.Load(urlArquivo);
                return root;
            }
            catch (FileLoadException ex)
            {
                // Only FileLoadException becomes a null result. A missing file or malformed XML
                // throws to the caller, which in Iniciar ends in its catch with false.
                Log.CriarLog(ex, null);
                return null;
            }
        }

        /// <summary>
        /// Creates pathServidor\ano, then, for each eligible subfolder, moves its XML files and
        /// their .conf or bkp companions into a same-named subfolder under a year folder.
        /// </summary>
        public Task<bool> RemapeamentoArquivos(string pathServidor, int ano)
        {
            try
            {
                string newPathServer = Path.Combine(pathServidor, ano.ToString());
                string[] GetServerDirectories = Directory.GetDirectories(pathServidor);

                if (!Directory.Exists(newPathServer))
                {
                    Directory.CreateDirectory(newPathServer);
                }

                // Skips the folder named as the year, transmitidas in any letter case, and any
                // 4-character name, so existing year folders such as 2019 are left alone.
                GetServerDirectories
                    .Where(x => new DirectoryInfo(x).Name != ano.ToString()
                    && new DirectoryInfo(x).Name.ToLower() != "transmitidas" // Exclui pasta transmitidas
                    && new DirectoryInfo(x).Name.Length != 4)                // Exclui outras pastas que nao contem cpf
                    .ToList()
                    .ForEach(dir =>
                    {
                        try
                        {
                            // filesToMove is deferred and rebuilt from the fixed getFiles array on
                            // each use. The File.Exists checks below are what show whether a
                            // companion is still in place.
                            string[] getFiles = Directory.GetFiles(dir);
                            var filesToMove = getFiles.Where(fl => new FileInfo(fl).Extension == ".xml" ||
                                                            new FileInfo(fl).Extension == ".conf" ||
                                                            new FileInfo(fl).Extension.ToLower().Contains("bkp"))
                                                            .Select(fl => new { FileMove = new FileInfo(fl), NameLenghtFile = new FileInfo(fl).Name.Length, Extension = new FileInfo(fl).Extension });

                            // File register xml
                            var listFiles = filesToMove.Where(x => x.Extension.Contains("xml")).ToList();


                            // The last backslash-separated segment of the folder path becomes the
                            // target subfolder name.
                            List<string> arrPath = dir.Split('\\').ToList();

                            //Get user Cpf
                            string Cpf = arrPath[arrPath.Count - 1];

                            // foreach file move to directory
                            listFiles.ForEach(fl =>
                            {
                                // A 15-character name, e.g. 12345678901.xml (11 digits plus .xml),
                                // goes under the 2019 folder. Any other XML goes under the year
                                // passed in.
                                if (fl.FileMove.Name.Length == 15)
                                {
                                    var PathUrlServer = Path.Combine(pathServidor, "2019");

                                    if (!Directory.Exists(PathUrlServer))
                                    {
                                        Directory.CreateDirectory(PathUrlServer);
                                    }

                                    // A companion whose name starts with the XML base name plus a
                                    // dot is moved beside the XML. It is renamed by replacing xml
                                    // in the XML's name, e.g. 12345678901.xml.bkp ends up as
                                    // 12345678901.bkp.
                                    FileCopy(fl, Cpf, PathUrlServer);
                                    // Check file state conf
                                    if (File.Exists(filesToMove.FirstOrDefault(x => x.Extension.Contains("conf") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + "."))?.FileMove.FullName))
                                    {
                                        // may be possible rename 
                                        File.Move(filesToMove.FirstOrDefault(x => x.Extension.Contains("conf") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + ".")).FileMove.FullName, Path.Combine(PathUrlServer, Cpf, fl.FileMove.Name.Replace("xml", "conf")));
                                    }

                                    //Check file state .bkp
                                    if (File.Exists(filesToMove.FirstOrDefault(x => x.Extension.ToLower().Contains("bkp") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + "."))?.FileMove.FullName))
                                    {
                                        File.Move(filesToMove.FirstOrDefault(x => x.Extension.ToLower().Contains("bkp") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + ".")).FileMove.FullName, Path.Combine(PathUrlServer, Cpf, fl.FileMove.Name.Replace("xml", "bkp")));
                                    }
                                }
                                else
                                {

                                    // Same moves as the 2019 branch, targeting newPathServer
                                    // instead.
                                    FileCopy(fl, Cpf, newPathServer);

                                    // Check file state conf
                                    if (File.Exists(filesToMove.FirstOrDefault(x => x.Extension.ToLower().Contains("conf") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + "."))?.FileMove.FullName))
                                        File.Move(filesToMove.FirstOrDefault(x => x.Extension.Contains("conf") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + ".")).FileMove.FullName, Path.Combine(newPathServer, Cpf, fl.FileMove.Name.Replace("xml", "conf")));

                                    //Check file state .bkp
                                    if (File.Exists(filesToMove.FirstOrDefault(x => x.Extension.ToLower().Contains("bkp") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + "."))?.FileMove.FullName))
                                        File.Move(filesToMove.FirstOrDefault(x => x.Extension.ToLower().Contains("bkp") && x.FileMove.Name.StartsWith(Path.GetFileNameWithoutExtension(fl.FileMove.Name) + ".")).FileMove.FullName, Path.Combine(newPathServer, Cpf, fl.FileMove.Name.Replace("xml", "bkp")));

                                }
                            });


                        }
                        catch (Exception) { }
                    });

                // All work is done synchronously, and the returned task is already completed. The
                // inner catch swallows per-folder failures, so true does not mean every file
                // moved.
                return Task.FromResult(true);

            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception whose message is the full original text, including
                // its stack trace.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Moves rather than copies the file. The Cpf folder is created only when no existing
        /// subfolder path contains Cpf as a substring. fl is dynamic, so FileMove is bound at
        /// runtime, and File.Move throws if the target already exists.
        /// </summary>
        private static void FileCopy(dynamic fl, string Cpf, string newPathServer)
        {
            if (!(Directory.GetDirectories(newPathServer).Any(x => x.Contains(Cpf))))
            {
                Directory.CreateDirectory(Path.Combine(newPathServer, Cpf));
            }
            File.Move(fl.FileMove.FullName, Path.Combine(newPathServer, Cpf, fl.FileMove.Name));
        }
        /// <summary>
        /// True only when year is 2019 or earlier and the name starts with 11 digits. int.Parse
        /// throws on a non-numeric year.
        /// </summary>
        public bool ValidateYearFileName(string fileName, string year)
        {
            return int.Parse(year) <= 2019 && Regex.IsMatch(fileName, @"^\d{11}") ? true : false;
        }

    }
}
