/*
 * Logs a debug line and then hands one memory pool cleaner command to the bus. The command carries
 * no data, so what gets cleaned and how is decided by whatever handles it.
 */
using System;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessagePluginMemoryPoolsCleanerAppService : IMessagePluginMemoryPoolsCleanerAppService
    {
        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;

        public MessagePluginMemoryPoolsCleanerAppService(IBusHandler busHandler, IIntegraLogger logger)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Nothing from the send is returned or inspected here.
        /// </summary>
        public void Execute()
        {
            _logger.Debug(GetType().Name, "Executando limpeza de pools de plugins...");
            _busHandler.SendCommand(new MessagePluginMemoryPoolsCleanerCommand());
        }
    }
}
