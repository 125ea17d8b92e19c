using System;

namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Representa informações de uma operação
    /// </summary>
    public class ReceiverActionPluginPayloadMetadata : MarshalByRefObject
    {
        #region ## PROPERTIES ##

        /// <summary>
        /// Obtém ou define o sistema de origem
        /// </summary>
        public Guid SistemaOrigem { get; set; }

        /// <summary>
        /// Obtém ou define o tipo de mensagem.
        /// </summary>
        public Guid TipoMensagem { get; set; }

        /// <summary>
        /// Obtém ou define o plugin
        /// </summary>
        public string Plugin { get; set; }

        /// <summary>
        /// Obtém ou define o agrupador
        /// </summary>
        public string Agrupador { get; set; }

        /// <summary>
        /// Obtém ou define as propriedades da mensagem
        /// </summary>
        public string Propriedades { get; set; }

        /// <summary>
        /// Obtém ou define o identifcador do protocolo
        /// </summary>
        public Guid Protocolo { get; set; }

        /// <summary>
        /// !EXPERIMENTAL!
        /// 
        /// Obtém ou define o número de tentativas de reenviar este payload até o momento.
        /// Este propriedade está marcada como experimental pois sua utilidade é duvidosa.
        /// </summary>
        public int TryNumber { get; set; }

        #endregion
    }
}
