namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Contract for a receiver plugin: Initialize runs before execution, Execute handles one
    /// payload, and Finalize is meant to run after every execution to release the resources used by
    /// it.
    /// </summary>
    public interface IReceiverActionPluginHandler
    {
        #region ## PUBLIC METHODS ##

        /// <summary>
        /// Método chamado para ínicio de execução do plugin.
        /// </summary>
        /// <param name="metadata">Metadados de execução.</param>
        void Initialize(ReceiverActionPluginPayloadMetadata metadata);

        /// <summary>
        /// Executa uma instancia da ação handler.
        /// </summary>
        /// <param name="payload">Payload atual de execução.</param>
        /// <returns>Retorna o resultado da execução.</returns>
        ReceiverActionPluginResult Execute(ReceiverActionPluginPayload payload);

        /// <summary>
        /// Método de finalização de execução, responsável por desalocar recursos que foram
        /// utilizados na execução e chamado SEMPRE após a execução do plugin.
        /// </summary>
        /// <param name="metadata">Metadados de execução.</param>
        void Finalize(ReceiverActionPluginPayloadMetadata metadata);

        #endregion
    }
}
