/*
 * Maps a retry view model to a MessageRetryModel and sends it as a MessageRetryCommand on the
 * command bus.
 */
using AutoMapper;
using System;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageRetryAppService : IMessageRetryAppService
    {
        private readonly IBusHandler _busHandler;

        private readonly IMapper _mapper;

        public MessageRetryAppService(IBusHandler busHandler, IMapper mapper)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public void Retry(MessageRetryVM vm)
        {
            // The retry model comes entirely from the AutoMapper profile; no fields are set by
            // hand here.
            MessageRetryModel retryCommand = _mapper.Map<MessageRetryModel>(vm);
            // The call is not awaited, so Retry returns without waiting for the command to finish.
            _busHandler.SendCommand(new MessageRetryCommand(retryCommand));
        }
    }
}
