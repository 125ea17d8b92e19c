/*
 * Copies declaration folders between a server folder and a local data folder, and builds an index
 * XML for a local data folder. CopiarArquivoEspecifico copies one named subfolder.
 * BaixarTodosArquivosServidor copies every subfolder without overwriting.
 * SincronizarArquivosTransmitidos copies missing files both ways between a server "transmitidas"
 * folder and a local folder, comparing files by name and length. MontarCaminhoArquivo joins path
 * segments with backslashes, and CriarArquivoXmlDelphi writes iddeclaracoes.xml with one item per
 * declaration folder. The three public copy methods log exceptions through Log.CriarLog instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telvorix.Analir.Sync.Class
{
    public class Arquivo
    {
        /// <summary>
        /// Copiar o pasta informada no <param name="pastaASerCopiada"/> para a pasta informada no <param name="PastaCriarCopia"/>
        /// </summary>
        /// <param name="PastaCriarCopia"></param>
        /// <param name="pastaASerCopiada"></param>
        /// <param name="nomeArquivo"></param>
        public static void CopiarArquivoEspecifico(string PastaCriarCopia, string pastaASerCopiada, string nomeArquivo)
        {
            try
            {
                // Picks the subfolder whose own name equals nomeArquivo exactly. If none matches,
                // pasta is null, the DirectoryInfo constructor throws, and the outer catch logs
                // the error, so nothing is copied.
                var pasta = Directory.GetDirectories(pastaASerCopiada).Where(c => new DirectoryInfo(c).Name == nomeArquivo).FirstOrDefault(); // Diretório fonte
                var diretorioLocal = new DirectoryInfo(pasta);
                if (!Directory.Exists(Path.Combine(PastaCriarCopia, diretorioLocal.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(PastaCriarCopia, diretorioLocal.Name));
                }

                // Files are copied in descending name order without overwrite. A file already at
                // the destination raises an IOException, which is logged for that file while the
                // remaining files are still copied.
                foreach (var file in diretorioLocal.GetFiles().OrderByDescending(f => f.Name).ToArray())
                {
                    try
                    {
                        var newfilestring = Path.Combine(PastaCriarCopia, diretorioLocal.Name, file.Name); //destino
                        file.CopyTo(newfilestring, false);
                    }
                    catch (Exception ex)
                    {
                        Log.CriarLog(ex, null);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }

        /// <summary>
        /// Baixar arquivos 
        /// </summary>
        /// <param name="PastaCriarCopia"> Pasta onde sao criador os arquivos</param>
        /// <param name="pastaASerCopiada"></param>
        public static void BaixarTodosArquivosServidor(string PastaCriarCopia, string pastaASerCopiada)
        {
            try
            {
                // Each top-level subfolder of the source, including transmitidas, is copied into a
                // same-named folder under PastaCriarCopia. Only the files directly inside each
                // subfolder are copied; deeper levels are not.
                foreach (var pasta in Directory.GetDirectories(pastaASerCopiada))
                {
                    try
                    {
                        var diretorioLocal = new DirectoryInfo(pasta);
                        if (!Directory.Exists(Path.Combine(PastaCriarCopia, diretorioLocal.Name)))
                        {
                            Directory.CreateDirectory(Path.Combine(PastaCriarCopia, diretorioLocal.Name));
                        }

                        foreach (var file in diretorioLocal.GetFiles())
                        {
                            var newfilestring = Path.Combine(PastaCriarCopia, diretorioLocal.Name, file.Name);
                            // Existing destination files are left as they are, so this fills in
                            // missing files and never updates changed ones.
                            if (!File.Exists(newfilestring))
                                file.CopyTo(newfilestring, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.CriarLog(ex, null);
                    }
                }
            }

            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }

        public static void SincronizarArquivosTransmitidos(string arquivoServidor, string arquivoLocal)
        {
            try
            {
                // The server transmitidas folder is created if it is absent, so the GetFiles call
                // below always has a directory to scan.
                var caminho = Path.Combine(arquivoServidor, "transmitidas");
                if (!Directory.Exists(caminho))
                {
                    Directory.CreateDirectory(caminho);
                }

                var diretorioServidor = new DirectoryInfo(caminho);
                var diretorioLocal = new DirectoryInfo(arquivoLocal);

                // Both lists include files in all subdirectories, but CopiarArquivoTransmitido
                // writes copies flat into the target root.
                IEnumerable<FileInfo> lstArquivosEncontradosServidor = diretorioServidor.GetFiles("*.*", SearchOption.AllDirectories);
                IEnumerable<FileInfo> lstArquivosEncontradosLocal = diretorioLocal.GetFiles("*.*", SearchOption.AllDirectories);
                // The first call copies server files that have no name-and-length match locally
                // into arquivoLocal. The second copies unmatched local files into the server
                // folder. Both calls use the lists taken before any copy. For example, if a.txt
                // sits at the local root with 120 bytes and at the server root with 100 bytes, the
                // first call overwrites the local file. The second call then reads that same path,
                // so the server version ends up on both sides.
                CopiarArquivoTransmitido(arquivoLocal, diretorioServidor, lstArquivosEncontradosServidor, lstArquivosEncontradosLocal);
                CopiarArquivoTransmitido(caminho, diretorioLocal, lstArquivosEncontradosLocal, lstArquivosEncontradosServidor);
            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }

        /// <summary>
        /// Except yields each distinct file of lstLocal1 that has no match in lstLocal2 under
        /// FileCompare. Each such file is copied into UrlCopia, overwriting any file of the same
        /// name.
        /// </summary>
        private static void CopiarArquivoTransmitido(string UrlCopia, DirectoryInfo Diretorio, IEnumerable<FileInfo> lstLocal1, IEnumerable<FileInfo> lstLocal2)
        {
            FileCompare myFileCompare = new FileCompare();
            var lstLocalServidor = lstLocal1.Select(file => file).Except(lstLocal2, myFileCompare);

            foreach (var item in lstLocalServidor)
            {
                var newFile = item.FullName;
                // The target path is a plain concatenation with a backslash, so the subfolder the
                // source file came from is dropped.
                var newUrlCopia = UrlCopia.ToString() + "\\" + item.Name.ToString();
                File.Copy(newFile, newUrlCopia, true);
            }
        }

        /// <summary>
        /// Two files are equal when both name and length match. Timestamps and content are ignored,
        /// so an edit that keeps the same size is not copied.
        /// </summary>
        private class FileCompare : IEqualityComparer<FileInfo>
        {
            public FileCompare() { }

            public bool Equals(FileInfo f1, FileInfo f2)
            {
                return (f1.Name == f2.Name && f1.Length == f2.Length);
            }

            public int GetHashCode(FileInfo fi)
            {
                // The hash is built from the same two values Equals uses, e.g. a.xml with 512
                // bytes hashes the string "a.xml512". Files that Equals treats as equal therefore
                // always share a hash, which Except relies on.
                string s = $"{fi.Name}{fi.Length}";
                return s.GetHashCode();
            }
        }

        public static void EnviarArquivoPastaBackup(string pastaArquivo, string caminhoArquivo, bool criarBkp)
        {
        }

        /// <summary>
        /// Joins segments with single backslashes, e.g. {"C:\d", "x.xml"} gives C:\d\x.xml. Empty
        /// segments at the start are dropped because the next segment replaces the empty result. An
        /// empty array returns an empty string.
        /// </summary>
        public static string MontarCaminhoArquivo(string[] nomeCaminho)
        {
            var str = string.Empty;
            foreach (var item in nomeCaminho)
            {
                if (string.IsNullOrEmpty(str))
                {
                    str = item;
                }
                else
                {
                    str = str + "\\" + item;
                }
            }
            return str;
        }

        public static void CriarArquivoXmlDelphi(string pastaLocalIrpf)
        {
            // The method does work only when the folder exists and iddeclaracoes.conf is absent.
            // In that case it rebuilds iddeclaracoes.xml from scratch.
            if (Directory.Exists(pastaLocalIrpf))
            {
                if (!File.Exists(Path.Combine(pastaLocalIrpf, "iddeclaracoes.conf")))
                {
                    var PastasArquivos = Directory.GetDirectories(pastaLocalIrpf);

                    string strConteudo = string.Empty;
                    var cpfIdentificadorDeclaracao = string.Empty;

                    foreach (var pasta in PastasArquivos)
                    {
                        try
                        {
                            string arrWorkingFile = Directory.GetFiles(pasta, "*.xml").FirstOrDefault();
                            // Folders whose path contains transmitidas contribute no item.
                            if (!pasta.Contains("transmitidas"))
                            {
                                // The item name comes from the nome attribute of the first
                                // identificadorDec element. If the file, element or attribute is
                                // missing, the exception lands in the empty catch and the folder
                                // gets no item.
                                cpfIdentificadorDeclaracao = XElement.Load(arrWorkingFile).Descendants().FirstOrDefault(x => x.Name.LocalName == "identificadorDec").Attributes().FirstOrDefault(x => x.Name.LocalName == "nome").Value;

                                if (File.Exists(arrWorkingFile))
                                {
                                    var file = new FileInfo(arrWorkingFile);

                                    // Formats the first eleven characters of the file name as a
                                    // dotted cpf, e.g. 12345678901.xml becomes 123.456.789-01. A
                                    // name shorter than eleven characters makes Substring throw,
                                    // and the folder is skipped.
                                    var cpf = file.Name.Substring(0, 3) + "." + file.Name.Substring(3, 3) + "." + file.Name.Substring(6, 3) + "-" + file.Name.Substring(9, 2);
                                    var texto = "<item cpf='xxx.xxx.xxx-xx' dataUltimoAcesso=' / / : : ' declaracaoRetificadora='' enderecoDiferente='' exercicio='2021'  inNovaDeclaracao='0' inUtilizouAPP='0' inUtilizouAssistidaFontePagadora='0' inUtilizouAssistidaPlanoSaude='0' inUtilizouOnLine='0'  inUtilizouPGD='1' inUtilizouRascunho='0' inUtilizouSalvarRecuperarOnLine='0' nome='NomeContribuinte' numReciboDecRetif='' numReciboTransmitido='0000000000'  numeroReciboDecAnterior='000000000000' prepreenchida='0' resultadoDeclaracao='IAR' tipoDeclaracao='0' tipoDeclaracaoAES='A' tpIniciada='1' transmitida='0'  versaoBeta='N'/>";
                                    // Only the cpf and name placeholders are replaced; every other
                                    // attribute keeps the template's fixed value.
                                    // SecurityElement.Escape turns characters such as & and ' into
                                    // entities inside the single-quoted attribute.
                                    strConteudo += texto.Replace("xxx.xxx.xxx-xx", cpf).Replace("NomeContribuinte", System.Security.SecurityElement.Escape(cpfIdentificadorDeclaracao));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    var strCabecalho = "<classe xmlns=  'http://www.receita.fazenda.gov.br/declaracao'  classeJava='serpro.ppgd.irpf.ColecaoIdDeclaracao' tipoItens='serpro.ppgd.irpf.IdentificadorDeclaracao'>";
                    var strRodape = "</classe>";
                    // Items are wrapped in a single classe root. If no folder produced an item,
                    // the file holds only the empty root.
                    strConteudo = strCabecalho + strConteudo + strRodape;

                    // Criar um novo arquivo
                    string projectPath = Path.Combine(pastaLocalIrpf, "iddeclaracoes.xml");

                    // Any previous file is deleted and recreated empty, so the append-mode writer
                    // below writes the only content.
                    if (!File.Exists(projectPath))
                    {
                        File.Create(projectPath).Close();
                    }
                    else
                    {
                        File.Delete(projectPath);
                        File.Create(projectPath).Close();
                    }

                    using (StreamWriter sw = new StreamWriter(projectPath, true))
                    {
                        sw.WriteLine(strConteudo);
                    }
                }
            }
        }
    }
}
