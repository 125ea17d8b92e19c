namespace Telvorix.Core.Data.BtrieveClient.Contratcts.Enums
{
    /// <summary>
    /// Estado de comunicação da interface
    /// </summary>
    public enum BtrConnectionState
    {
        /// <summary>
        /// Conexão Fechada
        /// </summary>
        Closed = 0,
        /// <summary>
        /// Conexão Aberta
        /// </summary>
        Open = 1,
        /// <summary>
        /// Conectando
        /// </summary>
        Connecting = 2
    }
}
