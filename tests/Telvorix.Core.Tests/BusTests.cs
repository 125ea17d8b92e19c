/*
 * Defines a small command, validator, handler and query in the test assembly and builds a
 * CoreInjector that scans that assembly, so the bus finds them through registration. One test
 * sends a valid rename and a query, and checks the store and the empty notifications. The other
 * sends a rename with no name and checks that its validation error reaches the notification
 * handler.
 */
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using SimpleInjector;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Xunit;

namespace Telvorix.Core.Tests
{
    public class RenameCommand : Command
    {
        public string Name { get; set; }

        /// <summary>
        /// Runs RenameValidation and passes the result to the base Validate, whose outcome IsValid
        /// returns.
        /// </summary>
        public override bool IsValid() => Validate(new RenameValidation().Validate(this));
    }

    public class RenameValidation : AbstractValidator<RenameCommand>
    {
        public RenameValidation() => RuleFor(c => c.Name).NotEmpty().WithMessage("Nome obrigatório");
    }

    public class NameStore
    {
        public string Name { get; set; }
    }

    public class RenameHandler : CommandHandler<RenameCommand>
    {
        private readonly NameStore _store;

        public RenameHandler(IBusHandler bus, NameStore store) : base(bus) => _store = store;

        public override Task Handle(RenameCommand message)
        {
            // An invalid command is logged and returns a completed task without touching the
            // store.
            if (!message.IsValid())
            {
                LogError(message);
                return Task.FromResult(0);
            }

            _store.Name = message.Name;
            return Task.FromResult(0);
        }
    }

    public class NameLengthQuery
    {
        public string Name { get; set; }
    }

    public class NameLengthQueryHandler : IQueryHandler<NameLengthQuery, int>
    {
        public int Handle(NameLengthQuery query) => query.Name.Length;
    }

    public class BusTests
    {
        private static CoreInjector Build()
        {
            // The same assembly serves for domain and repository scanning.
            var assemblies = new[] { typeof(BusTests).Assembly };
            return CoreInjector.Init(new CoreInjectorOptions
                {
                    Scope = Lifestyle.Singleton,
                    DomainAssemblies = assemblies,
                    RepositoryAssemblies = assemblies
                })
                .AddBus()
                .Register<NameStore>();
        }

        [Fact]
        public async Task CommandAndQueryReachTheirHandlers()
        {
            var injector = Build();

            await injector.GetService<IBusHandler>().SendCommand(new RenameCommand { Name = "Ana" });

            Assert.Equal("Ana", injector.GetService<NameStore>().Name);
            // The query handler returns the length of "Ana", which is 3.
            Assert.Equal(3, injector.GetService<IBusQueryHandler>().SendQuery<NameLengthQuery, int>(new NameLengthQuery { Name = "Ana" }));
            Assert.False(injector.GetService<INotificationHandler<DomainNotification>>().HasNotifications());
        }

        [Fact]
        public async Task InvalidCommandLeavesItsErrorsInTheNotificationHandler()
        {
            var injector = Build();

            // Name is left null, so the NotEmpty rule fails.
            await injector.GetService<IBusHandler>().SendCommand(new RenameCommand());

            Assert.Null(injector.GetService<NameStore>().Name);
            var errors = injector.GetService<INotificationHandler<DomainNotification>>().GetErrors().ToList();
            // The single notification carries the validator's message, showing that LogError
            // passed it on.
            Assert.Equal("Nome obrigatório", Assert.Single(errors).Message);
        }
    }
}
