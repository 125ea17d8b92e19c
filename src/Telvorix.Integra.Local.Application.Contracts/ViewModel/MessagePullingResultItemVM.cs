/*
 * One pulled post: ids, creation time and an optional return offer. It also holds source and
 * destination systems with their descriptions, the message type, the plugin and queue to use, a
 * grouper, properties, a compression label and the payload bytes.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessagePullingResultItemVM
    {
        public Guid PostGuid { get; set; }
        public Guid Protocolo { get; set; }
        public DateTime DataHoraCriacao { get; set; }
        /// <summary>
        /// Nullable, unlike the other Guid ids here, so a post may carry no return offer.
        /// </summary>
        public Guid? OfertaRetornoGuid { get; set; }
        public Guid SistemaOrigem { get; set; }
        public string SistemaOrigemDescricao { get; set; }
        public Guid SistemaDestino { get; set; }
        public string SistemaDestinoDescricao { get; set; }
        public Guid TipoMensagem { get; set; }

        /// <summary>
        /// Identificação do plugin que deverá ser executado
        /// </summary>
        public string Plugin { get; set; }
        /// <summary>
        /// Fila que será utilizada pelo plugin
        /// </summary>
        public string PluginQueue { get; set; }
        public string Agrupador { get; set; }
        public object Propriedades { get; set; }
        /// <summary>
        /// Kept next to Data as an uninterpreted string. Nothing in this class reads it, so any
        /// code that consumes Data must check it first.
        /// </summary>
        public string Compressao { get; set; }
        public byte[] Data { get; set; }
    }
}
