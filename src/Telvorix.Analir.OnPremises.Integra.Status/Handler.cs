/*
 * Receiver plugin entry point. Execute deserializes the payload's encoded data as a JSON list of
 * status records and passes it to StatusService. Any exception is turned into an error result
 * instead of escaping. Initialize and Finalize do nothing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Telvorix.Analir.OnPremises.Integra.Status.AppService;
using Telvorix.Analir.OnPremises.Integra.Status.Model;
using Telvorix.Integra.Local.Receiver.Plugin;

namespace Telvorix.Analir.OnPremises.Integra.Status{
    public class Handler : ReceiverActionPluginHandler{
        public override void Initialize(ReceiverActionPluginPayloadMetadata metadata)
        {
        }

        public override ReceiverActionPluginResult Execute(ReceiverActionPluginPayload payload)
        {
            try
            {
                new StatusService().SaveStatusContribuintes(JsonConvert.DeserializeObject<List<StatusModel>>(payload.EncodedData()));
                return ReceiverActionPluginResult.ForSuccess("Status salvo com sucesso.");
            }
            catch (Exception ex)
            {
                // A payload of JSON "null" yields a null list, which also fails in the save loop
                // and ends here.
                return ReceiverActionPluginResult.ForError("Erro ao salvar o status: " + ex.Message, false);
            }
        }

        public override void Finalize(ReceiverActionPluginPayloadMetadata metadata)
        {
        }
    }
}
