/*
 * Handles the memory-pool cleanup command by asking the AppDomain repository and then the plugin
 * pool repository to clean their idle entries. The executor handler marks domains and instances as
 * busy or idle around each batch. The command's contents are not read, and a completed task is
 * always returned.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessagePluginMemoryPoolsCleanerHandler : CommandHandler<MessagePluginMemoryPoolsCleanerCommand>
    {
        private readonly IMessagePluginPoolRepository _pluginPoolRepository;
        private readonly IMessagePluginAppDomainRepository _appDomainRepository;

        public MessagePluginMemoryPoolsCleanerHandler(IBusHandler bus, IMessagePluginPoolRepository pluginPoolRepository, IMessagePluginAppDomainRepository appDomainRepository)
            : base(bus)
        {
            _pluginPoolRepository = pluginPoolRepository ?? throw new ArgumentNullException(nameof(pluginPoolRepository));
            _appDomainRepository = appDomainRepository ?? throw new ArgumentNullException(nameof(appDomainRepository));
        }

        public override Task Handle(MessagePluginMemoryPoolsCleanerCommand message)
        {
            _appDomainRepository.CleanIdle();
            _pluginPoolRepository.CleanIdle();

            return Task.FromResult(0);
        }
    }
}
