using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Resultado da execução de um plugin
    /// </summary>
    public class ReceiverActionPluginResult : MarshalByRefObject
    {
        #region ## CONSTRUCTORS ##

        /// <summary>
        /// Defaults are Success false, CanRetry false, and null for both Messsages and
        /// ServerUpdatePayload.
        /// </summary>
        public ReceiverActionPluginResult()
        {
        }

        #endregion

        #region ## PROPERTIES ##

        /// <summary>
        /// Obtém ou define um valor indicando se a execução obteve co-sucesso
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Obtéme ou define a lista de mensagens emitidas na execução
        /// </summary>
        public IEnumerable<string> Messsages { get; set; }

        /// <summary>
        /// Obtém ou define um valor indicando se a execução poderá ser tentanda novamente.
        /// </summary>
        public bool CanRetry { get; set; }

        /// <summary>
        /// Obtém ou define uma estrutura que será enviada de volta para o servidor em caso de sucesso de execução.
        /// Esta estrutura poderá ser utilizada para atualizar o cookie do receptor.
        /// </summary>
        public ReceiverActionPluginServerUpdatePayload ServerUpdatePayload { get; set; }
        #endregion

        #region ## PUBLIC STATIC METHODS ##

        /// <summary>
        /// Cria uma nova instância da classe <see cref="ReceiverActionPluginResult"/> indicando a informação de uma execução de sucesso
        /// </summary>
        /// <param name="messages">Lista de mensagens</param>
        public static ReceiverActionPluginResult ForSuccess(IEnumerable<string> messages)
        {
            // CanRetry stays false on success. The messages are stored as given, and a null
            // sequence is not replaced.
            return new ReceiverActionPluginResult { Success = true, Messsages = messages };
        }

        /// <summary>
        /// Cria uma nova instância da classe <see cref="ReceiverActionPluginResult"/> indicando a informação de uma execução de sucesso
        /// </summary>
        /// <param name="message">Mensagem</param>
        public static ReceiverActionPluginResult ForSuccess(string message)
        {
            // A null message produces a one-element array containing null, not an empty list.
            return ForSuccess(new[] { message });
        }

        /// <summary>
        /// Cria uma nova instância da classe <see cref="ReceiverActionPluginResult"/> indicando a informação de uma execução de erro
        /// </summary>
        /// <param name="messages">Lista de mensagens</param>
        /// <param name="canRetry">Indica se a execução pode ser retentada imediatamente ou não.</param>
        public static ReceiverActionPluginResult ForError(IEnumerable<string> messages, bool canRetry)
        {
            // The factories set CanRetry only on error results, for example ForError("timeout",
            // true).
            return new ReceiverActionPluginResult { Success = false, Messsages = messages, CanRetry = canRetry };
        }

        /// <summary>
        /// Cria uma nova instância da classe <see cref="ReceiverActionPluginResult"/> indicando a informação de uma execução de erro
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="canRetry">Indica se a execução pode ser retentada imediatamente ou não.</param>
        public static ReceiverActionPluginResult ForError(string message, bool canRetry)
        {
            // As with ForSuccess, a null message becomes a single null entry.
            return ForError(new[] { message }, canRetry);
        }

        #endregion
        
        #region ## PUBLIC METHODS ##

        /// <summary>
        /// Define o payload retornado em caso de sucesso.
        /// </summary>
        /// <param name="payload">Payload a ser enviado como atualização</param>
        /// <returns>A instância actual deste objeto para métodos em cadeia</returns>
        public ReceiverActionPluginResult SetServerUpdatePayload(ReceiverActionPluginServerUpdatePayload payload)
        {
            // This replaces any payload set earlier. Returning this allows chaining, for example
            // ForSuccess("ok").SetServerUpdatePayload(update).
            ServerUpdatePayload = payload;
            return this;
        }

        #endregion

    }

}
