using System;

namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Representa o payload de atualização informado ao server em caso de execução bem sucedida
    /// </summary>
    public class ReceiverActionPluginServerUpdatePayload : MarshalByRefObject
    {
        /// <summary>
        /// Obtém ou define os dados do payload de atualização
        /// </summary>
        public byte[] Data { get; set; }
    }
}
