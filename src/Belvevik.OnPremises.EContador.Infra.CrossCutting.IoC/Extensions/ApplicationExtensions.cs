/*
 * Registers the application-layer services on a CoreInjector: a config builder and one app service
 * per integration kind, each bound to its interface through chained Register calls.
 */
using Belvevik.OnPremises.EContador.Application.AppServices;
using Belvevik.OnPremises.EContador.Application.Builder;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions
{
    public static class ApplicationExtensions
    {
        public static CoreInjector AddApplication(this CoreInjector coreInjector)
        {
            // A null injector is returned unchanged, so a chain of Add extensions still runs
            // through on null, because each of them does the same.
            if (coreInjector == null)
            {
                return coreInjector;
            }

            // Register returns the injector, which lets the calls chain. Note that
            // ISenderAppService is bound to IntegracaoCadastroAppService, not to a class with a
            // matching name.
            return coreInjector
                .Register<IConfigBuilder, ConfigBuilder>()
                .Register<ISenderAppService, IntegracaoCadastroAppService>()
                .Register<IIntegracaoDocumentoAppService, IntegracaoDocumentoAppService>()
                .Register<IIntegracaoFuncionariosAppService, IntegracaoFuncionariosAppService>()
                .Register<IIntegracaoContratosAppService, IntegracaoContratosAppService>()
                .Register<IIntegracaoPrevisaoFeriasAppService, IntegracaoPrevisaoFeriasAppService>()
                .Register<IIntegracaoNotificacaoDeRescisaoAppService, IntegracaoNotificacaoDeRescisaoAppService>()
                .Register<IIntegracaoFeriasAppService, IntegracaoFeriasAppService>()
                .Register<IIntegracaoEventosAppService, IntegracaoEventosAppService>();
        }
    }
}
