/*
 * Brings a local declaration data folder up to date from a server folder for one exercise year.
 * AtualizarArquivosLocal first resolves the local path. If the local folder has no declaration
 * subfolders, it downloads everything. Otherwise it walks each server subfolder and matches it to
 * a local folder by a key taken from the XML file name. For a matched folder it checks a per-year
 * exclusion list, copies in server files when the server side counts as transmitted and the local
 * side does not, and overwrites the local XML and conf through MoverArquivoServidorParaLocal when
 * the server XML is newer. Unmatched server folders are copied whole. ObterEnderecoLocal and
 * ObterEnderecoLocalTransmitidas build fixed default paths from the year.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;

namespace Telvorix.Analir.Sync.Class
{
    public class ArquivoLocal
    {
        public static void AtualizarArquivosLocal(string pastaServidor, string pastaLocal, string ano)
        {
            string[] pastasArquivosNaFonte = null;
            try
            {
                // This resolution must come first: an empty caminhoPastaDados setting is replaced
                // here by the default folder, which is created if needed, and the GetDirectories
                // calls below depend on that path.
                pastaLocal = ObterEnderecoLocal(pastaLocal, ano);
                // A missing criarBkp setting converts to false. Text that is not a boolean throws,
                // and the outer catch logs it, ending the run.
                bool criarBkp = Convert.ToBoolean(ConfigurationManager.AppSettings["criarBkp"]);
                if (Directory.Exists(pastaServidor))
                {
                    var xmlAtualizarServidor = new XmlDocument();

                    var pastasArquivosNaDestino = Directory.GetDirectories(pastaLocal).Where(x => !x.Contains("transmitidas")).ToArray();

                    pastasArquivosNaFonte = Directory.GetDirectories(pastaServidor).Where(x => !x.Contains("transmitidas")).ToArray();

                    // When the local folder has no subfolders outside transmitidas, every server
                    // subfolder, transmitidas included, is downloaded without overwriting.
                    if (pastasArquivosNaDestino.Count() == 0)
                    {
                        Arquivo.BaixarTodosArquivosServidor(pastaLocal, pastaServidor);
                    }
                    else
                    {
                        // Holds only the names of the local subfolders. These are compared with
                        // the key taken from each server XML file name.
                        var nomeArquivosCriados = Directory.GetDirectories(pastaLocal).Where(x => !x.Contains("transmitidas")).Select(c => new DirectoryInfo(c).Name).ToList();

                        foreach (var pasta in pastasArquivosNaFonte)
                        {
                            try
                            {
                                // A server folder with no XML is logged and skipped. A missing
                                // conf is allowed and only skips the conf step in
                                // MoverArquivoServidorParaLocal.
                                string arquivoBkpXmlServidor = Directory.GetFiles(pasta, "*.xml").LastOrDefault();
                                string arquivoBkpConfServidor = Directory.GetFiles(pasta, "*.conf").LastOrDefault();
                                if (arquivoBkpXmlServidor != null)
                                {
                                    if (Directory.Exists(pastaLocal))
                                    {
                                        var fileServidorTemp = new FileInfo(arquivoBkpXmlServidor);

                                        string nomeArquivoServidor = string.Empty;

                                        // The match key is the part of the file name before the
                                        // first hyphen, or otherwise the whole name without .xml.
                                        // For example, 12345678901-2021.xml and 12345678901.xml
                                        // both give 12345678901.
                                        if (fileServidorTemp.Name.Contains("-"))
                                        { nomeArquivoServidor = fileServidorTemp.Name.Split('-').FirstOrDefault(); }
                                        else
                                        {
                                            nomeArquivoServidor = fileServidorTemp.Name.Replace(".xml", "");
                                        }


                                        bool arquivoServidorTransmitido = true;
                                        // The check runs on the full path, so the literal
                                        // 0000000000 anywhere in the folder or file name marks the
                                        // server copy as not transmitted.
                                        if (arquivoBkpXmlServidor.Contains("0000000000"))
                                        {
                                            arquivoServidorTransmitido = false;
                                        }

                                        if (nomeArquivosCriados.Where(x => x == nomeArquivoServidor).Count() > 0)
                                        {
                                            System.DateTime arquivoServidorHora = File.GetLastWriteTime(arquivoBkpXmlServidor);

                                            var pastaLocalComArquivoASerCopiado = Directory.GetDirectories(pastaLocal).Where(c => new DirectoryInfo(c).Name == nomeArquivoServidor).FirstOrDefault();

                                            // A local folder whose name appears in the year's
                                            // exclusion list is skipped entirely.
                                            if (ArquivoPoderaSerAtualizado(pastaLocalComArquivoASerCopiado, ano))
                                            {
                                                var arquivoBkpXmlLocal = Directory.GetFiles(pastaLocalComArquivoASerCopiado, "*.xml").FirstOrDefault(); // Diretório fonte

                                                #region Verificar se precisa atualizar arquivos
                                                // When the local folder has no XML, this flag stays
                                                // true, so the copy below is not attempted.
                                                bool arquivoLocalTransmitido = true;
                                                if (arquivoBkpXmlLocal != null && arquivoBkpXmlLocal.Contains("0000000000"))
                                                {
                                                    arquivoLocalTransmitido = false;
                                                }

                                                // Applies when the server copy counts as transmitted
                                                // and the local copy does not. The server folder's
                                                // files are copied in, but CopiarArquivoEspecifico
                                                // never overwrites, so only file names that are new
                                                // to the local folder arrive.
                                                if (arquivoServidorTransmitido)
                                                {
                                                    if (!arquivoLocalTransmitido)
                                                    {
                                                        Arquivo.CopiarArquivoEspecifico(pastaLocal, pastaServidor, nomeArquivoServidor);
                                                    }
                                                }

                                                if (arquivoBkpXmlLocal != null)
                                                {
                                                    System.DateTime arquivoLocalHora = File.GetLastWriteTime(arquivoBkpXmlLocal);

                                                    // Only a strictly newer server write time triggers
                                                    // the overwrite. For example, server 10:05 against
                                                    // local 10:00 copies, while 10:00 against 10:00
                                                    // leaves the local file.
                                                    if (arquivoServidorHora > arquivoLocalHora)
                                                    {
                                                        MoverArquivoServidorParaLocal(criarBkp, arquivoBkpXmlServidor, arquivoBkpConfServidor, fileServidorTemp, pastaLocalComArquivoASerCopiado, arquivoBkpXmlLocal, ano);
                                                    }
                                                }
                                                else
                                                {
                                                    // The local folder has no XML, so the server XML and
                                                    // conf are copied in without comparing times.
                                                    MoverArquivoServidorParaLocal(criarBkp, arquivoBkpXmlServidor, arquivoBkpConfServidor, fileServidorTemp, pastaLocalComArquivoASerCopiado, arquivoBkpXmlLocal, ano);
                                                }
                                                #endregion
                                            }
                                        }
                                        else
                                        {
                                            // No local folder has this name yet, so the server
                                            // folder is copied whole.
                                            Arquivo.CopiarArquivoEspecifico(pastaLocal, pastaServidor, nomeArquivoServidor);
                                        }
                                    }
                                    else
                                    {
                                        Log.CriarLog(null, string.Concat("Pasta (Local) não encontrada! caminho informado -> ", pastaLocal));
                                    }

                                }
                                else
                                {
                                    Log.CriarLog(null, string.Concat("Arquivo Xml não encontrado => ", pasta));
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.CriarLog(ex, null);
                            }
                        }
                    }
                }
                else
                {
                    Log.CriarLog(null, "Pasta (Servidor) não encontrada! caminho informado -> " + pastaServidor);
                }
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }


        /// <summary>
        /// Copies the server XML into the local folder under the server file's name, then does the
        /// same for the server conf if there is one. A local XML or conf with a different name is
        /// not replaced, so both files remain in the folder.
        /// </summary>
        private static void MoverArquivoServidorParaLocal(bool criarBkp, string caminhoArquivoXmlServidor, string caminhoArquivoConfServidor, FileInfo fileInfo, string pastaArquivoLocal, string nomeArquivoXmlLocal, string ano)
        {
            try
            {
                if (nomeArquivoXmlLocal != null)
                {
                    Arquivo.EnviarArquivoPastaBackup(pastaArquivoLocal, nomeArquivoXmlLocal, criarBkp);
                }


                // Atualizando arquivo xml
                var combineServidor = Arquivo.MontarCaminhoArquivo(new string[] { pastaArquivoLocal, fileInfo.Name }); // Local 1
                // The true argument overwrites a local file that has the server file's name.
                File.Copy(caminhoArquivoXmlServidor, combineServidor, true);

                // Atualizando arquivo conf
                if (caminhoArquivoConfServidor == null) return;
                // This point is reached only when the server folder has a conf file. The first
                // local conf found, if any, is handed to EnviarArquivoPastaBackup before the copy.
                string nomeArquivoConfLocal = Directory.GetFiles(pastaArquivoLocal, "*.conf")
                                                 .FirstOrDefault();
                if (nomeArquivoConfLocal != null)
                {
                    Arquivo.EnviarArquivoPastaBackup(pastaArquivoLocal, nomeArquivoConfLocal, criarBkp);
                }

                FileInfo additionalInfoConfServidor = new FileInfo(caminhoArquivoConfServidor);
                var origemConfServidor = Path.Combine(pastaArquivoLocal, additionalInfoConfServidor.Name);

                // The true argument overwrites a same-named local conf; differently named local
                // confs are left in place.
                File.Copy(caminhoArquivoConfServidor, origemConfServidor, true);
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, "Erro no metodo MoverArquivoServidorParaLocal()");
            }
        }


        /// <summary>
        /// Returns false only when the exclusion list exists and one of its lines equals the
        /// folder's own name. A missing list, or any error while reading it, gives true, so the
        /// update goes ahead.
        /// </summary>
        private static bool ArquivoPoderaSerAtualizado(string nomeArquivo, string ano)
        {
            try
            {
                // The list path is the year's general configuration file path with Geral.xml
                // replaced by ListaXML.txt. For example, base\2021\ConfigGeral.xml becomes
                // base\2021\ConfigListaXML.txt.
                var arquivoExerciciosConfigurados = Path.Combine(ConfigurationManager.AppSettings["pathArquivoConfiguracaoGeral"], ano, ConfigurationManager.AppSettings["combineArquivoConfiguracaoGeral"])
                                     .Replace("Geral.xml", "ListaXML.txt");
                if (!File.Exists(arquivoExerciciosConfigurados))
                {
                    return true;
                }

                // nomeArquivo is the full folder path, so FileInfo.Name yields just its last
                // segment for the comparison.
                FileInfo arquivoServidorTemp = new FileInfo(nomeArquivo);
                using (StreamReader sr = new StreamReader($@"{arquivoExerciciosConfigurados}"))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The match is case-sensitive and compares whole lines, so extra spaces on
                        // a line in the list prevent a match.
                        if (arquivoServidorTemp.Name == line)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
            return true;
        }

        public static string ObterEnderecoLocalTransmitidas(string ano)
        {
            try
            {
                // Only builds the path from the year; the folder is neither checked nor created.
                return Path.Combine($"C:\\Arquivos de Programas RFB\\IRPF{ano}", "transmitidas");
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, "ObterEnderecoLocalTransmitidas");
                return string.Empty;
            }
        }

        public static string ObterEnderecoLocal(string caminho, string ano)
        {
            try
            {
                // A non-empty caminho is returned unchanged. An empty one is replaced by the
                // default data folder, which is created if absent.
                if (string.IsNullOrEmpty(caminho))
                {
                    // Every year after 2020 maps to the 2021 folder name, e.g. 2023 gives 2021
                    // while 2019 stays 2019. A non-numeric year throws, and the catch returns the
                    // original empty caminho.
                    string anoA = int.Parse(ano) > 2020 ? "2021" : ano;
                    caminho = Path.Combine($"C:\\Arquivos de Programas RFB\\IRPF{anoA}", "aplicacao\\dados");
                    if (!Directory.Exists(caminho))
                    {
                        Directory.CreateDirectory(caminho);
                    }
                }
                return caminho;
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
                return caminho;
            }
        }
    }
}
