/*
 * Handles a message-add command by first rejecting a null command, then running the command's own
 * validation. If validation fails, the handler throws an IntegraException built from the error
 * messages. If it passes, the handler adds the command's entity to the message repository. The
 * repository is injected once and used on every call, and the handler returns a task that has
 * already completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message
{
    public class MessageAddHandler : CommandHandler<MessageAddCommand>
    {
        private readonly IMessageRepository _repository;

        /// <summary>
        /// Construtor default.
        /// </summary>
        /// <param name="bus">Barramento de mensagens.</param>
        /// <param name="repository">Repositório.</param>
        public MessageAddHandler(IBusHandler bus, IMessageRepository repository) : base(bus)
        {
            // A null repository fails at construction, not on the first Handle call.
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Manipula comandos de adição de mensagem.
        /// </summary>
        /// <param name="message">Comando.</param>
        public override Task Handle(MessageAddCommand message)
        {
            // The null check has to come first, because IsValid and Errors are read from the
            // command.
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Valida
            if (!message.IsValid())
            {
                // Error texts are joined with a bare comma, so errors "A" and "B" become "A,B".
                throw new IntegraException(string.Join(",", message.Errors.Select(e => e.Message)), false);
            }

            // Adiciona ao repositorio local.
            _repository.Add(message.Entity);

            // Retorno.
            return Task.FromResult(0);
        }
    }
}
