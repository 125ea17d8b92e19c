/*
 * Builds the shared dependency injection container. It first makes sure TLS 1.2 is enabled for
 * outgoing connections, then hands CoreInjector one domain assembly and one infrastructure
 * assembly, each found through a marker type, with an async-scoped lifestyle and singleton scope.
 */
using Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using System.Net;
using System.Reflection;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC
{
    public static class DependencyInjector
    {
        public static CoreInjector ContainerInit()
        {
            // The bitwise OR keeps any protocols already enabled and only adds TLS 1.2, and the
            // flag check skips the write when TLS 1.2 is already set.
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            #region Core Inject

            // Each array holds the assembly that contains its marker type, which CoreInjector
            // receives as domain and repository assemblies.
            var domainAssemblies = new[]
                {
                    typeof(IntegracaoEmpresaCommand).GetTypeInfo().Assembly //Domain
                };

            var infraAssemblies = new[]
            {
                typeof(UnitOfWork).GetTypeInfo().Assembly //Infra
            };

            var coreInjector = CoreInjector.Init(new CoreInjectorOptions(new AsyncScopedLifestyle())
            {
                Scope = Lifestyle.Singleton,
                DomainAssemblies = domainAssemblies,
                RepositoryAssemblies = infraAssemblies,
            });

            #endregion Core Inject

            return coreInjector;
        }
    }
}
