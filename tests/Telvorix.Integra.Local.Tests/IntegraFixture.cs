using System;
using SimpleInjector;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Models;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Telvorix.Integra.Local.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Config;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Infra.Data.Message;
using Xunit;

namespace Telvorix.Integra.Local.Tests
{
    /// <summary>
    /// Fixed settings with no directory, token address, secret or JWT options; each property builds
    /// its value on every read.
    /// </summary>
    public class TestConfig : IIntegraConfig
    {
        public string BelvevikDiretorio => null;
        public string BelvevikNumeroCol => "123";
        public Uri CouchDbServer => new Uri("http://127.0.0.1:5984/");
        public bool EnableAuthentication => false;
        public string AuthTokenAddress => null;
        public string ClientSecret => null;
        public JwtTokenOptions JwtTokenOptions => null;
    }

    /// <summary>
    /// The Integra stack wired as the Sender and Health programs wire it, against the CouchDB stand-in
    /// (stubs/couchdb, started by its ci-setup.sh on 127.0.0.1:5984).
    /// </summary>
    public class IntegraFixture
    {
        public IntegraFixture()
        {
            Injector = CoreInjector.Init(new CoreInjectorOptions
                {
                    Scope = Lifestyle.Singleton,
                    DomainAssemblies = new[] { typeof(MessageCommand).Assembly },
                    RepositoryAssemblies = new[] { typeof(MessageRepository).Assembly }
                })
                .AddBus()
                .AddCrossCutting(new TestConfig())
                .AddRepository()
                .AddApplicationService();
        }

        public CoreInjector Injector { get; }

        public IBusHandler Bus => Injector.GetService<IBusHandler>();

        public IBusQueryHandler Query => Injector.GetService<IBusQueryHandler>();

        public T Get<T>() where T : class => Injector.GetService<T>();
    }

    /// <summary>
    /// Under xUnit, every class marked [Collection("CouchDB")] shares one IntegraFixture instance,
    /// and those classes do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("CouchDB")]
    public class CouchDBCollection : ICollectionFixture<IntegraFixture>
    {
    }
}
