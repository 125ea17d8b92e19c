/*
 * Registers this module's interface-to-class mappings on the CoreInjector, so each shown
 * constructor can be given its dependencies. The services class receives the three repositories,
 * the validations and the resources. The repositories receive the context manager and the options
 * builder. The top-level information service receives the services class. AddMedidaProvisoria is
 * the public entry point, and AddApplication does the actual registrations.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Resources;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Services;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Validations;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Resources;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Services;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Validations;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.ConcreteBuilder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Implementations;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;

namespace Belvevik.Folha.MedidasProvisorias.Infra.CrossCutting
{
    public static class DependencyInjector
    {
        /// <summary>
        /// The null-conditional call means a null injector returns null and registers nothing,
        /// instead of throwing.
        /// </summary>
        public static CoreInjector AddMedidaProvisoria(this CoreInjector coreInjector)
        {
            return coreInjector?.AddApplication();
        }

        internal static CoreInjector AddApplication(this CoreInjector coreInjector)
        {
            // Each Register returns the injector, so the chain's result is the injector that the
            // caller gets back. Every interface taken by the shown constructors is mapped here.
            // That covers IContextManager, IOptionsBuilders, the three repositories, validations,
            // services, resources and the information service.
            return coreInjector.Register<IContextManager, ContextManager>()
                    // REPOSITORIES
                               .Register<IGpsFunc04Repository, GpsFunc04Repository>()
                               .Register<IGpsProOcorrenciasRepository, GpsProOcorrenciasRepository>()
                               .Register<IGpsTabocoRepository, GpsTabocoRepository>()
                    // MP 936
                               // VALIDATIONS RF036
                               .Register<IValidationsMedidaProvisoria936, ValidationsMedidaProvisoria936>()
                               // INFORMAÇÃO RS936
                               .Register<IInformacaoMedidaProvisoria936, InformacaoMedidaProvisoria936Service>()
                               // SERVICES
                               .Register<IServicesMedidaProvisoria936, ServicesMedidaProvisoria936>()
                               // RESOURCES
                               .Register<IResourcesCalculos, ResourcesCalculos>()

                    // OPTIONS BUILDER. DIRG E TEMPLETE
                               .Register<IOptionsBuilders, OptionsConcreteBuilder>();
        }
    }
}
