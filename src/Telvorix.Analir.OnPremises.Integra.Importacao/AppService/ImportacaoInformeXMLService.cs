/*
 * Merges an XML sent by the server into the taxpayer's local declaration XML for one exercise
 * year, recalculates its totals and saves it, then produces a companion .conf by running a java
 * jar through a generated script. Execute builds the data folder from the installation path,
 * confirms that the CPF folder and file resolve inside it, backs up the file, copies nodes across
 * (DeServidorParaLocalXml), runs a chain of singleton services over the deserialized model and
 * saves. GerarArquivoConf runs the script in the CPF folder. When no recent .conf appears,
 * CriarConf retries in a fixed local folder and copies the result back.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.AppService
{
    public class ImportacaoInformeXMLService : Singleton<ImportacaoInformeXMLService>
    {
        /// <summary>
        /// Reassigned with a new RetornoPlugin at the start of every Execute; the values Execute
        /// returns are separate instances created at each return.
        /// </summary>
        protected RetornoPlugin _retornoPlugin;

        /// <summary>
        /// Returns Success = false with StatusCheckListDocumentoId 4 when the local XML is absent,
        /// and Success = true after saving. A TreatException is logged with the model and request
        /// as JSON, then replaced by a new, empty TreatException. Other exception types are not
        /// caught here.
        /// </summary>
        public async Task<RetornoPlugin> Execute(IntegradorReceitaXmlModel integraImportacao)
        {
            // Starts as an empty model so the catch block has something to serialize even when the
            // failure happens before deserialization.
            var objModel = new ReceitaXmlModel();
            _retornoPlugin = new RetornoPlugin();
            Log.Create(EnumTipoLog.Info, "Iniciando método execute");
            Log.Create(EnumTipoLog.Info, integraImportacao);
            try
            {
                // For AnoExercicio 2024 and installation path X this gives
                // X\IRPF2024\aplicacao\dados, with backslashes written literally.
                var path = $"{RegeditReader.GetInstallationPath(integraImportacao.AnoExercicio)}\\IRPF{integraImportacao.AnoExercicio}\\aplicacao\\dados";
                Log.Create(EnumTipoLog.Info, "Caminho XMLs receita: " + path);
                Log.Create(EnumTipoLog.Info, "Setando Novo caminho " + path + " para o CPF " + integraImportacao.CpfContribuinte);

                // Only the data folder is created; the CPF subfolder is not, so a missing CPF
                // folder ends at the File.Exists check below and returns status 4.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                Log.Create(EnumTipoLog.Info, "Processando arquivos no caminho " + path + " para o CPF " + integraImportacao.CpfContribuinte);
                if (!Directory.Exists(path) && !Directory.Exists(Path.Combine(path, integraImportacao.CpfContribuinte)))
                {
                    Log.Create(EnumTipoLog.Info, "Caminho não encontrado: " + path + @"\" + integraImportacao.CpfContribuinte);
                    throw new TreatException("Caminho não encontrado");
                }

                // Full file path is data\CPF\<FormataCpfReceitaXml result>.xml; the same formatted
                // name is reused for the backup, .bat and .conf files.
                var pathFile = Path.Combine(path, integraImportacao.CpfContribuinte, integraImportacao.CpfContribuinte.FormataCpfReceitaXml(integraImportacao.AnoExercicio) + ".xml");

                var pathCpf = Path.Combine(path, integraImportacao.CpfContribuinte);
                // Stops any CPF value that, once resolved, leaves the data folder, or a file name
                // that leaves the CPF folder, for example one holding ".." segments; the
                // TreatException thrown goes to the catch below.
                if (!EstaDentroDaPasta(path, pathCpf) || !EstaDentroDaPasta(pathCpf, pathFile))
                {
                    Log.Create(EnumTipoLog.Info, "Caminho não encontrado: " + path + @"\" + integraImportacao.CpfContribuinte);
                    throw new TreatException("Caminho não encontrado");
                }

                if (!File.Exists(pathFile))
                {
                    Log.Create(EnumTipoLog.Info, "Não foi possível a integração para o CPF " + integraImportacao.CpfContribuinte + ". Cpf não existe no caminho " + path);
                    return new RetornoPlugin { Success = false, StatusCheckListDocumentoId = 4 };
                }

                // Existence is checked again here; if the file is gone by now, the else branch
                // throws with the full path.
                if (File.Exists(pathFile))
                {
                    // The local document is changed only in memory until Save, so the backup taken
                    // below still copies the unmodified file from disk.
                    var docLocal = XElement.Load(pathFile);

                    docLocal.ReplaceCpf(integraImportacao.CpfContribuinte);
                    docLocal.ReplaceNomeContribuinte(integraImportacao.NomeContribuinte);

                    var docServer = XElement.Parse(integraImportacao.XmlItem);

                    // Writes <name>.bkp beside the XML and overwrites any earlier backup; the
                    // formatted file name is what is passed as the cpf argument.
                    BackupArquivoOriginal(Path.Combine(path, integraImportacao.CpfContribuinte), integraImportacao.CpfContribuinte.FormataCpfReceitaXml(integraImportacao.AnoExercicio));

                    // RemoveSujeiraXmlns returns an element that is assigned back. Both documents
                    // go through it, the server one before the merge and the local one after,
                    // before deserialization.
                    docServer = docServer.RemoveSujeiraXmlns();

                    DeServidorParaLocalXml(integraImportacao, docLocal, docServer);

                    docLocal = docLocal.RemoveSujeiraXmlns();

                    // Services run in this order on the model. Only the last three
                    // AtualizaTotalizador calls also receive docLocal, which is why Save comes
                    // after them.
                    objModel = XmlConvert<ReceitaXmlModel>.Serialize(docLocal);
                    objModel = Singleton<InformeRendimentoService>.Instance().CalculaInformeRendimento(objModel);
                    Singleton<RendIsentoService>.Instance().Calcular(objModel);
                    Singleton<NFSeService>.Instance().CalcularPagamento(objModel);
                    Singleton<BensService>.Instance().CalculaTotalBens(objModel);
                    Singleton<RendAcumuladamenteService>.Instance().CalculaColecao(objModel.RendRecebidoAcumulado);
                    Singleton<ReceitaXmlService>.Instance().AtualizaTotalizador(objModel, docLocal);
                    Singleton<RendPFService>.Instance().AtualizaTotalizador(objModel, docLocal);
                    Singleton<RendTributExclusivaService>.Instance().AtualizaTotalizador(objModel, docLocal);

                    // Overwrites the original file; the pre-merge content survives only in the
                    // .bkp.
                    docLocal.Save(pathFile);

                    // TreatException raised while building the .conf is logged inside
                    // GerarArquivoConf, so Execute still returns Success = true.
                    GerarArquivoConf(path, integraImportacao.CpfContribuinte, integraImportacao.AnoExercicio);
                }
                else
                {
                    throw new TreatException("Arquivo não encontrado no caminho " + pathFile);
                }

                Log.Create(EnumTipoLog.Info, "Arquivo gerado no Path " + pathFile);
                return new RetornoPlugin { Success = true };

            }
            catch (TreatException t)
            {
                t.LogException(new
                {
                    Model = Newtonsoft.Json.JsonConvert.SerializeObject(objModel),
                    Request = Newtonsoft.Json.JsonConvert.SerializeObject(integraImportacao)
                });

                throw new TreatException();
            }
        }

        /// <summary>
        /// GetFullPath resolves ".." segments first, and a separator is appended to the base. With
        /// base C:\d, C:\d\123 passes, while C:\d2\x and C:\d\..\x (which resolves to C:\x) fail.
        /// The comparison ignores case.
        /// </summary>
        private static bool EstaDentroDaPasta(string pastaBase, string caminho)
        {
            var baseCompleta = Path.GetFullPath(pastaBase).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(caminho).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// pathArquivo is the CPF folder and cpf is the formatted base name; the copy overwrites an
        /// existing .bkp.
        /// </summary>
        private void BackupArquivoOriginal(string pathArquivo, string cpf)
        {
            var pathArquivoOriginal = Path.Combine(pathArquivo, (cpf + ".xml"));
            var backupArquivo = Path.Combine(pathArquivo, (cpf + ".bkp"));

            File.Copy(pathArquivoOriginal, backupArquivo, true);
        }

        /// <summary>
        /// Each NoRaizItem entry is a slash-separated node path. Its last two segments, taken with
        /// LastItem() and LastItem(2), locate the first matching element in each document. Children
        /// of the server element are then copied into the local one. Sections listed in ForcaSecao
        /// are appended whole. Sections with a Referencia entry have their rows matched by key
        /// attributes and then updated or appended. A section in neither list copies nothing.
        /// </summary>
        private void DeServidorParaLocalXml(IntegradorReceitaXmlModel integraImportacao, XElement docLocal, XElement docServer)
        {
            integraImportacao.NoRaizItem.ForEach(noIntegrador => {

                try
                {
                    var noArray = noIntegrador.Split('/');
                    var elementLocal = docLocal.Descendants().Where(x => x.Name.LocalName == noArray.LastItem() && x.Parent.Name.LocalName == noArray.LastItem(2)).FirstOrDefault();
                    var elementServidor = docServer.Descendants().Where(x => x.Name.LocalName == noArray.LastItem() && x.Parent.Name.LocalName == noArray.LastItem(2)).FirstOrDefault();

                    // Paths with more than three segments describe repeatable groups, so the local
                    // element must also share its parent's first attribute value with the server
                    // element's parent.
                    if (noArray.Length > 3 && elementServidor != null)
                    {
                        elementLocal = docLocal.Descendants().Where(x => x.Name.LocalName == noArray.LastItem() && x.Parent.Name.LocalName == noArray.LastItem(2) && x.Parent.Attributes().FirstOrDefault()?.Value == elementServidor.Parent.Attributes().FirstOrDefault()?.Value).FirstOrDefault();

                        //          Posso criar várias ocorrencias de um no que é filho porém existe o no pai como pode ser visto abaixo, serão criados vários <cad_beneficiario>
                        //        <cad_benefs>
                        //            <cad_beneficiario>
                        //            <cad_beneficiario>
                        //            <cad_beneficiario>

                        if (elementLocal == null)
                        {
                            // When no such local element exists, a local element named after the
                            // parent segment is sought whose first attribute name and value match
                            // the server parent's. The whole server element is added under it;
                            // LINQ to XML clones an element that already has a parent. The query
                            // below then picks up the added copy.
                            elementLocal = docLocal.Descendants().Where(x => x.Name.LocalName == noArray.LastItem(2) && x.Attributes().FirstOrDefault()?.Name == elementServidor.Parent.FirstAttribute?.Name && x.Attributes().FirstOrDefault()?.Value == elementServidor.Parent.FirstAttribute?.Value).FirstOrDefault();
                            elementLocal?.Add(elementServidor);
                        }

                        elementLocal = docLocal.Descendants().Where(x => x.Name.LocalName == noArray.LastItem() && x.Parent.Name.LocalName == noArray.LastItem(2) && x.Parent.Attributes().FirstOrDefault()?.Value == elementServidor.Parent.Attributes().FirstOrDefault()?.Value).FirstOrDefault();
                    }

                    // Referencia pairs a section path (Key) with the attribute names (Value) that
                    // identify one row within it.
                    var referencia = integraImportacao.Referencia.FirstOrDefault(x => x.Key == noIntegrador);
                    // With no server element found, nothing is copied for this path. Children that
                    // IgnoreItemZerado flags as zero-valued are skipped.
                    elementServidor?.Elements()?.ForEach(children =>
                    {
                        if (!IgnoreItemZerado(children))
                        {
                            try
                            {
                                //  FORÇAR SEÇÃO INTEIRA SEM COMPARAÇÃO COM PORQUE SÃO REFERENCIAIS AO XML
                                if (integraImportacao != null && integraImportacao.ForcaSecao.Any(force => force == noIntegrador))
                                {
                                    Log.Create(EnumTipoLog.Info, children.ToString());
                                    // Added without any comparison, so running the import again
                                    // appends the same children a second time.
                                    elementLocal?.Add(children);
                                }
                                else if (!string.IsNullOrWhiteSpace(referencia.Key))
                                {
                                    //  VALIDA PARA NAO ADICIONAR INFORMACOES REPETIDAS BASEADO NO CONTEUDO DO CHILDREN
                                    //  SENAO, ADICIONA INFORMACOES UMA APÓS A OUTRA
                                    var attrServidor = children.Attributes().Where(x => referencia.Value.Any(y => (System.Xml.Linq.XName)y == x.Name)).ToList();

                                    // This return leaves only the current child's lambda; the loop
                                    // continues with the next child.
                                    if (elementLocal == null)
                                        return;

                                    // Picks the first local child where every key attribute exists
                                    // with an equal value. Example: key cnpj, server child
                                    // cnpj="1" matches local child cnpj="1". When attrServidor is
                                    // empty, TrueForAll is true and the first local child matches.
                                    var item = elementLocal.Elements().Where(x => attrServidor.ToList().TrueForAll(y => x.Attribute(y.Name.LocalName) != null && x.Attribute(y.Name.LocalName).Value == y.Value)).FirstOrDefault();

                                    if (item != null)
                                    {
                                        // Every attribute of the server child is set on the match,
                                        // overwriting or adding; attributes present only locally
                                        // are kept.
                                        children.Attributes().ForEach(attr =>
                                        {
                                            try
                                            {
                                                item.SetAttributeValue(attr.Name.LocalName, attr.Value);
                                            }
                                            catch (TreatException tra)
                                            {
                                                throw new TreatException(tra.ToString());
                                            }
                                        });
                                    }
                                    else
                                    {
                                        elementLocal.Add(children);
                                    }
                                }
                            }
                            catch (TreatException t)
                            {
                                throw new TreatException();
                            }
                        }
                    });

                }
                catch (TreatException t)
                {
                    throw new TreatException();
                }
            });

        }

        /// <summary>
        /// Returns true only when a listed numeric attribute parses to zero before any listed
        /// attribute parses to non-zero. Names are matched with string Contains against the
        /// comma-joined list. Example: valor="0,00" then valorPago="150,00" gives true, then false,
        /// so the child is kept. Once a non-zero value is seen, later attributes are skipped.
        /// Values that fail to parse change nothing.
        /// </summary>
        private bool IgnoreItemZerado(XElement myElement)
        {
            var IgnoreItem = false;
            var existeValorNaTag = false;

            //  monta string pesquisada no XML da Receita para nao serem validados itens que nao seja os numericos
            var constCamposNumericosReceita =
                    "valor13Salario," +
                    "alugueis," +
                    "contribuicaoPrevOficial," +
                    "decimoTerceiro," +
                    "impostoRetidoFonte," +
                    "IRRFDecimoTerceiro," +
                    "parcelaNaoDedutivel," +
                    "parcIsenta65Anos," +
                    "pensaoAlimenticia," +
                    "rendRecebidoPJ," +
                    "rendRecebidosInformado," +
                    "valor," +
                    "valorExercicioAnterior," +
                    "valorExercicioAtual," +
                    "valorPago," +
                    "valorPrevidenciaOficial," +
                    "valorTotal";
            myElement.Attributes().ForEach(attr =>
            {
                if (!existeValorNaTag && constCamposNumericosReceita.Contains(attr.Name.LocalName))
                {
                    // An empty value is written back as "0,00" on the server element itself, so
                    // that value travels with the child if it is copied.
                    if (string.IsNullOrEmpty(attr.Value))
                        attr.Value = "0,00";
                    if (decimal.TryParse(attr.Value, out decimal temp))
                    {
                        if (Convert.ToDecimal(attr.Value) == 0)
                        {
                            IgnoreItem = true;
                            // Leaves only this attribute's lambda; later attributes are still
                            // examined.
                            return;
                        }
                        else
                        {
                            existeValorNaTag = true;
                            IgnoreItem = false;
                        }
                    }
                }
            });

            return IgnoreItem;
        }

        /// <summary>
        /// Writes &lt;name&gt;.bat in the CPF folder holding the java -jar command, runs it, waits,
        /// deletes it, then checks whether a fresh .conf exists. Only TreatException is caught and
        /// logged here.
        /// </summary>
        private void GerarArquivoConf(string pathArquivo, string cpf, int anoExercicio)
        {
            var arquivos = Path.Combine(pathArquivo, cpf);
            var pathBatConf = $"{arquivos}\\{cpf.FormataCpfReceitaXml(anoExercicio)}.bat";
            var pathArchiveXml = $"{arquivos}\\{cpf.FormataCpfReceitaXml(anoExercicio)}.xml";

            try
            {
                CriaArquivoBat(pathBatConf, pathArchiveXml);
                Log.Create(EnumTipoLog.Info, $"pathBatConf: {pathBatConf}" + $"pathArchiveXml: {pathArchiveXml}" + $"pathArchives:{arquivos}");
                var pathBat = Process.Start(ComandoBat(pathBatConf));
                pathBat.WaitForExit();

                // After an untimed WaitForExit, HasExited is true, so the script is deleted.
                if (pathBat.HasExited)
                {
                    File.Delete(pathBatConf);
                }

                ValidarSeCriouConf(arquivos, cpf, anoExercicio, pathArchiveXml);

            }
            catch (TreatException t)
            {

                Log.Create(EnumTipoLog.Info, $"Erro gerar arquivo conf => pathArchives:{arquivos}" + $"pathBatConf: {pathBatConf}" + $"+pathArchiveXml: {pathArchiveXml}" + "Erro: " + t.Message);

            }

        }

        /// <summary>
        /// Takes the first file in the CPF folder whose path contains ".conf". When there is none,
        /// or its last write is one minute old or more, CriarConf is called. Example: written 30 s
        /// ago it is kept; 2 min ago it is regenerated. Any exception is logged and not rethrown.
        /// </summary>
        private void ValidarSeCriouConf(string caminhoPasta, string cpf, int anoExercicio, string arquivoXml)
        {
            try
            {
                Log.Create(EnumTipoLog.Info, $"ValidarSeCriouConf paramscaminhoPasta =>{ caminhoPasta}....cpf =>{cpf}....anoExercicio =>{anoExercicio}...arquivoXml => {arquivoXml}");
                var arquivoConf = Directory.GetFiles(caminhoPasta).Where(x => x.Contains(".conf")).FirstOrDefault();

                if (arquivoConf != null)
                {
                    var ultimaModificacaoArquivo = File.GetLastWriteTime(arquivoConf);
                    var intervalorArquivo = DateTime.Now.Subtract(ultimaModificacaoArquivo);

                    if (intervalorArquivo.TotalMinutes >= 1)
                    {
                        Log.Create(EnumTipoLog.Info, "intervalorArquivo.Minutes > 0");
                        CriarConf(cpf, anoExercicio, arquivoXml);
                    }
                }
                else
                {
                    Log.Create(EnumTipoLog.Info, "arquivoConf == null");
                    CriarConf(cpf, anoExercicio, arquivoXml);
                }
            }
            catch (Exception ex)
            {
                Log.Create(EnumTipoLog.Info, "ValidarSeCriouConf()" + ex.Message);
            }

        }

        /// <summary>
        /// Copies the XML into a fixed local folder, runs the jar there, then moves the .conf back
        /// beside the original XML. The .bat and the XML share the formatted base name, so the
        /// .conf derived from either path is the same file.
        /// </summary>
        private void CriarConf(string cpf, int anoExercicio, string arquivoXml)
        {
            Log.Create(EnumTipoLog.Info, "entrou CriarConf()");
            const string PathForceCreateConf = @"C:\Belvevik.win\";

            var xmlInfo = new FileInfo(arquivoXml);

            var xmlLocal = PathForceCreateConf + xmlInfo.Name;
            File.Copy(arquivoXml, xmlLocal, true);

            var pathBatConfLocal = PathForceCreateConf + $"{cpf.FormataCpfReceitaXml(anoExercicio)}.bat";
            Log.Create(EnumTipoLog.Info, "pathBatConfLocal()" + pathBatConfLocal);
            Log.Create(EnumTipoLog.Info, "xmlLocal()" + xmlLocal);

            ForcaCriarBat(pathBatConfLocal, xmlLocal, 0);

            var arquivoConf = xmlLocal.Replace(".xml", ".conf");
            MoverParaCompartilhada(xmlLocal, arquivoXml, arquivoConf);
        }

        /// <summary>
        /// Each call rewrites and runs the script, then recurses until the .conf appears or qtde
        /// reaches 100. Nothing is thrown after the last attempt; the copy in
        /// MoverParaCompartilhada then fails and ValidarSeCriouConf logs the error.
        /// </summary>
        private void ForcaCriarBat(string pathBatConfLocal, string xmlLocal, int qtde)
        {
            qtde++;
            CriaArquivoBat(pathBatConfLocal, xmlLocal);
            var pathBat = Process.Start(ComandoBat(pathBatConfLocal));
            pathBat.WaitForExit();

            if (pathBat.HasExited)
            {
                File.Delete(pathBatConfLocal);
            }

            if (File.Exists(pathBatConfLocal))
            {
                File.Delete(pathBatConfLocal);
            }

            var arquivoConf = pathBatConfLocal.Replace(".bat", ".conf");
            Log.Create(EnumTipoLog.Info, "Tentou Criar Conf" + qtde + "vez o conf");
            if (!File.Exists(arquivoConf) && qtde < 100)
            {
                ForcaCriarBat(pathBatConfLocal, xmlLocal, qtde);
            }
        }

        /// <summary>
        /// The local XML copy is deleted first. The .conf is then copied beside the original XML,
        /// overwriting any existing one, and the local .conf is removed.
        /// </summary>
        private void MoverParaCompartilhada(string xmlLocal, string arquivoXml, string arquivoConf)
        {
            //  Apagar xml para nao ter problema na nomenclatura
            File.Delete(xmlLocal);
            // copiar para o server
            File.Copy(arquivoConf, arquivoXml.Replace(".xml", ".conf"), true);
            //  apaga conf local
            File.Delete(arquivoConf);


        }

        /// <summary>
        /// File.CreateText overwrites an existing script; the content is a single command line.
        /// </summary>
        private void CriaArquivoBat(string pathBatConf, string pathArchiveXml)
        {
            try
            {
                var conteudo = ConteudoBath(pathArchiveXml);

                StreamWriter streamWriter = File.CreateText(pathBatConf);
                streamWriter.WriteLine(conteudo);
                streamWriter.Close();
                streamWriter.Dispose();
            }
            catch (TreatException t)
            {
                throw new TreatException();
            }
        }

        /// <summary>
        /// Example: jar path J and XML C:\x\a.xml give: java -jar J "C:\x\a.xml". Only the XML path
        /// is quoted.
        /// </summary>
        private string ConteudoBath(string pathCombineXml)
        {
            var pathJarConf = FileJarConf;

            var texto = $"java -jar " + pathJarConf + $" \"{pathCombineXml}\"";

            Log.Create(EnumTipoLog.Info, "bat => " + texto);

            return texto;
        }

        /// <summary>
        /// Read from the PathAnalirJar appSetting on each access; a missing key yields null and the
        /// command has no jar path.
        /// </summary>
        private string FileJarConf
        {
            get
            {
                return ConfigurationSettings.AppSettings["PathAnalirJar"];
            }
        }

        // Só o shell do Windows abre um .bat; fora dele o mesmo comando roda pelo sh.
        private static ProcessStartInfo ComandoBat(string pathBat) => Path.DirectorySeparatorChar == '\\' ? new ProcessStartInfo(pathBat)
            : new ProcessStartInfo("sh", $"\"{pathBat.Replace('\\', '/')}\"") { UseShellExecute = false };

        /// <summary>
        /// For each segment from index 1, makes sure an element with that name exists under an
        /// element named after the previous segment, creating it in namespace ns. For paths longer
        /// than three segments, only the first half is handled this way; later indices add
        /// newNoArrayXml[0] under the matching element located through newNoArrayXml.
        /// </summary>
        private void CreateNodesArray(XElement docXmlReceita, string[] noArrayXml, string[] newNoArrayXml, string nameSpaceXmlReceita)
        {
            System.Xml.Linq.XNamespace ns = nameSpaceXmlReceita;

            for (int contador = 1; contador < noArrayXml.Length; contador++)
            {
                if (noArrayXml.Length <= 3 || (contador <= (noArrayXml.Length / 2)))
                {
                    if (!docXmlReceita.Descendants().Any(x => x.Name.LocalName == noArrayXml[contador] && x.Parent.Name.LocalName == noArrayXml[contador - 1]))
                    {
                        docXmlReceita.Descendants().Where(x => x.Name.LocalName == noArrayXml[contador - 1]).FirstOrDefault().Add(new XElement(ns + noArrayXml[contador]));
                    }
                }
                else
                {
                    if (noArrayXml.Length - 1 >= contador)
                    {
                        if (!docXmlReceita.Descendants().Where(x => x.Name.LocalName == newNoArrayXml[contador - 1]).Elements().Where(x => x.Name.LocalName == noArrayXml[contador - 1]).Any(no => no.Name.LocalName.ToString() == newNoArrayXml[0]))
                        {
                            docXmlReceita.Descendants().Where(x => x.Name.LocalName == newNoArrayXml[contador - 1]).Elements().Where(x => x.Name.LocalName == noArrayXml[contador - 1]).FirstOrDefault().Add(new XElement(ns + newNoArrayXml[0]));
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Adds the first path segment, in namespace ns, as a child only when the element is
        /// non-null and has no child elements.
        /// </summary>
        private void CreateRoot(XElement docXmlReceita, string[] noArrayXml, string nameSpaceXmlReceita)
        {
            System.Xml.Linq.XNamespace ns = nameSpaceXmlReceita;
            if (docXmlReceita != null)
            {
                if (docXmlReceita.Elements()?.Count() == 0)
                {
                    docXmlReceita.Add(new XElement(ns + noArrayXml[0]));
                }
            }
        }

    }
}
