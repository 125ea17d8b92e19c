/*
 * Imports one payload from the receiver host. Execute ensures the log folder exists and
 * deserializes the payload's JSON into an IntegradorReceitaXmlModel. It passes that model to the
 * shared ImportacaoInformeXMLService instance and blocks until the service finishes. The
 * RetornoPlugin result gets the document segment of the protocol and a workflow status, 14 on
 * success or 13 on failure, and goes back as UTF-8 JSON in the server update payload. A
 * TreatException raised inside the try becomes the same kind of error payload; Initialize and
 * Finalize do nothing.
 */
using Telvorix.Analir.OnPremises.Integra.Importacao.AppService;
using Telvorix.Analir.OnPremises.Integra.Importacao.Extensions;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using Telvorix.Analir.OnPremises.Integra.Importacao.Model.Enums;
using Telvorix.Analir.OnPremises.Integra.Importacao.Utils;
using Telvorix.Integra.Local.Receiver.Plugin;

using Newtonsoft.Json;

using System.IO;
using System.Text;
using System.Configuration;

namespace Telvorix.Analir.OnPremises.Integra.Importacao
{
    public class Handler : ReceiverActionPluginHandler
    {
        public override ReceiverActionPluginResult Execute(ReceiverActionPluginPayload payload)
        {
            // Runs before the try block, so a TreatException thrown here leaves Execute instead of
            // becoming an error payload.
            CriarPasta();

            Log.Create(EnumTipoLog.Info, "Criou a pasta log compartilhamento");

            var integradorReceitaXmlModel = new IntegradorReceitaXmlModel();

            // Declared outside the try so the catch block can report it; it stays empty when the
            // failure comes before the split below.
            var getProtocoloDocumento = string.Empty;

            try
            {

                Log.Create(EnumTipoLog.Info, $"Processo iniciado sobre o protocolo:{payload.Metadata.Protocolo}");

                payload.ThrowIfNull();

                integradorReceitaXmlModel = JsonConvert
                    .DeserializeObject<IntegradorReceitaXmlModel>(payload.EncodedData());

                // Takes the third dot-separated segment, so the protocol needs at least three
                // segments; for "a.b.c.d" this gives "c".
                getProtocoloDocumento = integradorReceitaXmlModel.ProtocoloDocumento.Split('.')[2];

                Log.Create(EnumTipoLog.Info, $"Inicio do proceso para o CPF {integradorReceitaXmlModel.CpfContribuinte} e ano exercicio {integradorReceitaXmlModel.AnoExercicio}");


                var service =
                    Singleton<ImportacaoInformeXMLService>
                        .Instance()
                        .Execute(integradorReceitaXmlModel);

                // Blocks until the service completes; GetAwaiter().GetResult() rethrows a failure
                // as its own exception rather than wrapped in an AggregateException, and the catch
                // below handles only TreatException.
                var result = service.GetAwaiter().GetResult();

                if (result.Success)
                {
                    result.DocumentoGuid = getProtocoloDocumento;

                    result.StatusWorkFlow = 14;

                    Log.Create<RetornoPlugin>(EnumTipoLog.Info, result, "Retorna da Descida XML");

                    return ReceiverActionPluginResult
                            .ForSuccess("Importado com sucesso.")
                            .SetServerUpdatePayload(new ReceiverActionPluginServerUpdatePayload
                            {
                                Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result))
                            });
                }

                result.DocumentoGuid = getProtocoloDocumento;

                // 13 marks a failed import, against 14 on success; the service's Message is also
                // copied into MensagemErro.
                result.StatusWorkFlow = 13;

                result.MensagemErro = result.Message;

                Log.Create(EnumTipoLog.Info, $"Erro na integração ou não foi possível encontrar o CPF: {integradorReceitaXmlModel.CpfContribuinte} na máquina.");

                return ReceiverActionPluginResult
                        .ForError("Erro na integração", false)
                        .SetServerUpdatePayload(new ReceiverActionPluginServerUpdatePayload
                        {
                            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result))
                        });
            }
            catch (TreatException ex)
            {
                // A fresh RetornoPlugin is built because the service result is not reachable here;
                // the full exception text, stack included, goes into MensagemErro.
                var dataEnd = new RetornoPlugin();

                dataEnd.DocumentoGuid = getProtocoloDocumento;

                dataEnd.StatusWorkFlow = 13;

                dataEnd.MensagemErro = $"Ocorreu um erro: {ex.ToString()}";

                dataEnd.Success = false;

                return ReceiverActionPluginResult
                        .ForError("Erro na Integracao.", false)
                        .SetServerUpdatePayload(new ReceiverActionPluginServerUpdatePayload
                        {
                            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dataEnd))
                        });
            }
        }


        /// <summary>
        /// Creates the folder named by the LogApp setting when it is missing; any failure is logged
        /// and replaced by a TreatException, whose constructor writes its own error entry.
        /// </summary>
        public void CriarPasta()
        {
            try
            {
                if (!Directory.Exists(ConfigurationManager.AppSettings["LogApp"]))
                {
                    Directory.CreateDirectory(ConfigurationManager.AppSettings["LogApp"]);
                }
            }
            catch (System.Exception ex)
            {
                Log.Create(EnumTipoLog.Info, $"Criar pasta log compartilhamento erro => {ex.Message}");
                throw new TreatException();
            }
        }

        /// <summary>
        /// Nothing to set up or release per payload; all work happens in Execute.
        /// </summary>
        public override void Finalize(ReceiverActionPluginPayloadMetadata metadata)
        {
        }

        public override void Initialize(ReceiverActionPluginPayloadMetadata metadata)
        {
        }
    }
}
