/*
 * One posted item of a MessageSendApiPayloadModel, carrying identifying Guids, Agrupador text, a
 * Compressao label, free-form Propriedades and the raw Data bytes.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.API
{
    public class MessageSendItemApiPayloadModel
    {
        public Guid OfertaGuid { get; set; }

        public Guid SistemaDestinoGuid { get; set; }

        public string Agrupador { get; set; }

        public Guid Protocolo { get; set; }

        public string Compressao { get; set; }

        public object Propriedades { get; set; }

        public byte[] Data { get; set; }
    }
}
