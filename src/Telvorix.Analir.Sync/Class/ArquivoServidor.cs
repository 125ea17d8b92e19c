/*
 * Synchronizes per-declarant folders of XML and .conf files between two roots, matching folders by
 * name. AtualizarArquivos walks each subfolder of the destination root. It first lets
 * TratarArquivoTransmitido move an XML whose path holds the zero run, together with its sibling
 * files, into a BKP subfolder. Then, for each XML, it finds the same-named folder under the sender
 * root and copies the destination file over the sender's when its write time is later. Names with
 * no matching folder or file go to Arquivo.CopiarArquivoEspecifico, and
 * CriarListaArquivosDoServidor writes the current folder names to a text listing. Errors are
 * caught and passed to Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telvorix.Analir.Sync.Class
{
    public class ArquivoServidor
    {
        /// <summary>
        /// Each folder under pastaDestino is compared with the folder of the same name under
        /// pastaRemetente, and data flows from destination to sender when the destination copy is
        /// newer. Calling it again with the arguments swapped reverses the direction.
        /// </summary>
        public static void AtualizarArquivos(string pastaRemetente, string pastaDestino)
        {
            try
            {
                string[] folders = Directory.GetDirectories(pastaDestino);
                foreach (var dir in folders)
                {
                    try
                    {
                        string[] files = Directory.GetFiles(dir, "*.xml");
                        // With more than one XML present, TratarArquivoTransmitido may move one of
                        // them into BKP before the per-file comparison. The files array was read
                        // before that move.
                        if (files.Count() > 1)
                        {
                            TratarArquivoTransmitido(files, dir);
                        }
                        foreach (string file in files)
                        {
                            if (file != null)
                            {
                                FileInfo fileXml = new FileInfo(file);
                                string nomeArquivoLocal = string.Empty;
                                string nomeArquivoComparacao = string.Empty;
                                // The part before the first dash names the sender folder, e.g.
                                // 12345678901-2.xml gives 12345678901, while 12345678901.xml with
                                // no dash also gives 12345678901.
                                if (fileXml.Name.Contains("-"))
                                {
                                    nomeArquivoLocal = fileXml.Name.Split('-').FirstOrDefault();
                                    nomeArquivoComparacao = fileXml.Name.Split('-').LastOrDefault();
                                }
                                else
                                {
                                    nomeArquivoLocal = fileXml.Name.Replace(".xml", "");
                                }

                                // Sender folder names are matched exactly, and paths containing
                                // transmitidas are left out. When no folder matches, the else
                                // branch hands the name to Arquivo.CopiarArquivoEspecifico.
                                if (Directory.GetDirectories(pastaRemetente)
                                            .Where(x => !x.Contains("transmitidas"))
                                            .Select(c => new DirectoryInfo(c).Name)
                                            .ToList()
                                            .Where(x => x == nomeArquivoLocal)
                                            .Count() > 0)
                                {
                                    // Encontra a pasta da declaração remetente correspondente 
                                    var pastaSincronizarComServidor = Directory.GetDirectories(pastaRemetente)
                                    .Where(c => new DirectoryInfo(c).Name == nomeArquivoLocal)
                                    .LastOrDefault();

                                    // Busca os arquivos contidos no diretorio localizado acima
                                    string[] filesRemetente = Directory.GetFiles(pastaSincronizarComServidor, "*.xml");


                                    foreach (string xml in filesRemetente)
                                    {
                                        FileInfo fileXmlServidor = new FileInfo(xml);

                                        // Only a sender file with exactly the same name is
                                        // compared.
                                        if (fileXmlServidor.Name == fileXml.Name)
                                        {
                                            // se a data de modificacao do local for mais recente q a do arquivo do servidor
                                            var lastWriteTimeFileServerXml = filesRemetente != null ? File.GetLastWriteTime(xml) : DateTime.MinValue;
                                            var lastWriteTimeFileLocalXml = File.GetLastWriteTime(file);
                                            // Only a destination copy written after the sender's
                                            // is copied, and it overwrites the sender file. Equal
                                            // write times leave both files untouched.
                                            if (lastWriteTimeFileServerXml < lastWriteTimeFileLocalXml)
                                            {
                                                var enderecoServer = Path.Combine(pastaSincronizarComServidor, fileXml.Name);
                                                //copiar o local para o servidor
                                                if (lastWriteTimeFileServerXml == DateTime.MinValue)
                                                {
                                                    System.IO.File.Copy(file, enderecoServer.Replace(".conf", ".xml"), true);
                                                }
                                                else
                                                {
                                                    System.IO.File.Copy(file, enderecoServer, true);
                                                }

                                                // sincroniza arquivo .conf
                                                var arquivoConfPastaDestino = Directory.GetFiles(dir, "*.conf").LastOrDefault();
                                                // The .conf sync runs only after an XML copy. The
                                                // last .conf listed in the destination folder is
                                                // copied into the sender folder under its own name.
                                                // The name is split on either slash, so both
                                                // separators work.
                                                if (arquivoConfPastaDestino != null)
                                                {
                                                    var arquivo = Directory.GetFiles(pastaSincronizarComServidor, "*.conf").LastOrDefault();
                                                    var quebraArquivoConf = arquivoConfPastaDestino.Split('\\', '/').LastOrDefault();
                                                    var arquivoConf = Path.Combine(pastaSincronizarComServidor, quebraArquivoConf);
                                                    System.IO.File.Copy(arquivoConfPastaDestino, arquivoConf, true);
                                                }
                                                else { Log.CriarLog(null, $"Arquivo .conf não encontrado na pasta => {pastaDestino}"); }
                                            }
                                        }
                                        else
                                        {
                                            // For a differently named sender file, the fallback
                                            // copy runs only if no sender file carries this XML's
                                            // name. The check repeats for each non-matching sender
                                            // file, so it can run more than once for one XML.
                                            if (!filesRemetente.Select(Path.GetFileName).Contains(fileXml.Name))
                                            {
                                                Arquivo.CopiarArquivoEspecifico(pastaRemetente, pastaDestino, nomeArquivoLocal);
                                            }

                                        }

                                    }
                                }
                                else { Arquivo.CopiarArquivoEspecifico(pastaRemetente, pastaDestino, nomeArquivoLocal); }
                            }
                            else { Log.CriarLog(null, "Arquivo Xml não encontrado na pasta => " + dir); }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one folder is logged, and the loop continues with the next
                        // folder.
                        Log.CriarLog(ex, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when pastaDestino itself cannot be listed.
                Log.CriarLog(ex, null);
            }
        }

        /// <summary>
        /// O Objetivo desse metodo é para olhar a pasta do declarante e ver xmls que estão com numero de recibo = 0.
        /// </summary>
        /// <param name="arquivosXml"> XMLs encontrados na pasta </param>
        /// <param name="urlPasta"> Pasta que está sendo varrida </param>
        private static void TratarArquivoTransmitido(string[] arquivosXml, string urlPasta)
        {
            // Picks the first XML whose full path contains the literal 0000000000. Without one,
            // the method does nothing.
            string urlXml = arquivosXml.Where(x => x.Contains("0000000000")).FirstOrDefault();
            try
            {
                if (!String.IsNullOrEmpty(urlXml))
                {
                    // Reads declaracaoRetificadora from the first copiaIdentificador element. A
                    // missing element or attribute throws, and the catch below logs it and leaves
                    // the files where they are.
                    var retificadora = XElement.Load(urlXml)
                     .Descendants()
                     .Where(x => x.Name.LocalName == "copiaIdentificador").FirstOrDefault()
                     .Attributes()
                     .Where(x => x.Name.LocalName == "declaracaoRetificadora")
                     .FirstOrDefault().Value;
                    if (String.IsNullOrEmpty(retificadora) || retificadora == "0")
                    {
                        // One Guid is shared by all four moves, so every sibling that collides in
                        // BKP gets the same suffix.
                        Guid hashName = Guid.NewGuid();
                        var pathBkp = Path.Combine(urlPasta, "BKP");
                        if (!Directory.Exists(pathBkp)) { Directory.CreateDirectory(pathBkp); }

                        FileInfo fileInfo = new FileInfo(urlXml);
                        var newFileInfo = Path.Combine(pathBkp, fileInfo.Name);

                        // Move os arquivos XMLs para pasta BKP com hashname
                        MoveArquivo(urlXml, hashName, pathBkp, fileInfo, ".xml");
                        // Siblings are located by swapping .xml for each extension in the same
                        // path. Any sibling that does not exist is skipped.
                        MoveArquivo(urlXml, hashName, pathBkp, fileInfo, ".conf");
                        MoveArquivo(urlXml, hashName, pathBkp, fileInfo, ".bat");
                        MoveArquivo(urlXml, hashName, pathBkp, fileInfo, ".bkp");
                    }

                }

            }
            catch (Exception ex)
            {
                Log.CriarLog(null, "Erro no metodo TratarArquivoTransmitido xml => " + urlXml + " erro => " + ex.Message);
            }
        }

        /// <summary>
        /// For example, …\a\123-0000000000.xml with .conf moves …\a\123-0000000000.conf to
        /// …\a\BKP\123-0000000000.conf. If that name is taken, the file lands at the BKP name plus
        /// " _" plus the Guid. Every .xml occurrence in the path is replaced.
        /// </summary>
        private static void MoveArquivo(string xml, Guid hashName, string pathBkp, FileInfo fileInfo, string extensao)
        {
            // Move os arquivos XMLs para pasta BKP com hashname
            string newFileInfo = Path.Combine(pathBkp, fileInfo.Name.Replace(".xml", extensao));
            string arquivoGerado = xml.Replace(".xml", extensao);
            if (File.Exists(arquivoGerado))
            {
                if (!File.Exists(newFileInfo)) { File.Move(arquivoGerado, newFileInfo); }
                else
                {
                    if (File.Exists(newFileInfo))
                    {
                        File.Move(arquivoGerado, newFileInfo + " _" + hashName);
                    }
                }
            }
        }


        /// <summary>
        /// Writes the names of the folders under pastaServidor, one per line, into
        /// ListaArquivosServidor.txt in that same folder. Paths containing transmitidas are
        /// excluded.
        /// </summary>
        public static void CriarListaArquivosDoServidor(string pastaServidor)
        {
            try
            {
                var arquivo = Path.Combine(pastaServidor, "ListaArquivosServidor.txt");
                if (!File.Exists(arquivo))
                {
                    File.Create(arquivo).Close();
                }
                List<string> pastasDeclarantes = Directory.GetDirectories(pastaServidor)
                                                               .Where(x => !x.Contains("transmitidas"))
                                                               .Select(c => new DirectoryInfo(c).Name)
                                                               .ToList();



                // Opening without append truncates the file, so the listing holds only the folder
                // names read just above.
                using (StreamWriter outputFile = new StreamWriter(arquivo))
                {
                    foreach (string linha in pastasDeclarantes)
                    {
                        outputFile.WriteLine($"{linha}");
                    }
                }


            }
            catch (Exception ex)
            {
                Log.CriarLog(ex, null);
            }
        }



    }
}
