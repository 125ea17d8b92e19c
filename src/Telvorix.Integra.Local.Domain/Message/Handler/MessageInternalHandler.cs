/*
 * Filters pulled messages with the command's IsInternalCommand predicate and stores the matches
 * through MessageAddPullingHandler.AddReceivedAsync, then logs how many were new. No plugin
 * enqueue command is sent, so the storing is the handler's only effect besides the log line.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    /// <summary>
    /// Comandos internos do Integra central (sistema de origem e tipo de comando): são gravados como recebidos,
    /// sem ir para as filas dos plugins.
    /// </summary>
    public class MessageInternalHandler : CommandHandler<MessageInternalCommand>
    {
        private readonly IMessageRepository _repository;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IIntegraLogger _logger;

        public MessageInternalHandler(IBusHandler bus, IMessageRepository repository, IDateTimeRepository dateTimeRepository, IIntegraLogger logger)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public override async Task Handle(MessageInternalCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // IsInternalCommand must be set, because Where with a null predicate throws
            // ArgumentNullException. ToList runs the filter once before storing.
            var commands = message.Entity.PulledMessages.Where(message.IsInternalCommand).ToList();
            var added = await MessageAddPullingHandler.AddReceivedAsync(bus, _repository, _dateTimeRepository, _logger, commands, GetType().Name).ConfigureAwait(false);

            // The count leaves out duplicates; for example, 5 matches with 2 already stored log 3.
            _logger.Info(GetType().Name, $"{added.Count} comando(s) interno(s) recebido(s).");
        }
    }
}
