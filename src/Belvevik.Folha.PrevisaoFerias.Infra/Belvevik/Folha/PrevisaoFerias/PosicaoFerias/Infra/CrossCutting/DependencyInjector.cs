/*
 * Registers the vacation-position services with a CoreInjector in one fluent chain. Each entry
 * maps an interface to a concrete class, covering data access types, the public IPosicaoFerias
 * service and the handlers of the calculation chain.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Avos;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.Interfaces;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.PosicaoFerias;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.ConcreteBuilder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.CrossCutting
{
    public static class DependencyInjector
    {
        /// <summary>
        /// Extension entry point. A null injector yields null instead of an exception, so a caller
        /// chaining on the result must expect that.
        /// </summary>
        public static CoreInjector AddPosicaoFerias(this CoreInjector coreInjector)
        {
            if (coreInjector == null)
                return null;

            return AddApplication(coreInjector);
        }

        /// <summary>
        /// Registrations are chained and the chain's result is returned. The interfaces that the
        /// shown handlers take in their constructors are all mapped here, including
        /// IPeriodoCompletoAppServiceHandler, IPeriodoProporcionalAppServiceHandler,
        /// IDiasDireitoAppServiceHandler and ISituacaoAppServiceHandler. Removing a line leaves
        /// those constructors without a mapping.
        /// </summary>
        internal static CoreInjector AddApplication(this CoreInjector coreInjector)
        {
            // PeriodoAquisitivoAppServiceHandler reads PeriodoInicio and PeriodoFim from its
            // IPeriodoCompletoAppServiceHandler after calling it.
            // PeriodoAquisitivoComFeriasAppServiceHandler reads AvosCalculado from its
            // IDiasDireitoAppServiceHandler in the same way. How these registrations are shared
            // between consumers therefore affects what those reads see.
            return coreInjector
                .Register<IContextManager, ContextManager>()
                .Register<IOptionsBuilders, OptionsConcreteBuilder>()
                .Register<IFaltasRepository, FaltasRepository>()
                .Register<IFeriasRepository, FeriasRepository>()
                .Register<IFeriasTabelaParametrosRepository, FeriasTabelaParametrosRepository>()
                .Register<ITabelaParametrosOcorrenciasRepository, TabelaParametrosOcorrenciaRepository>()
                .Register<IPosicaoFerias, PosicaoFeriasAppService>()
                .Register<IAvosAppServiceHandler, AvosAppServiceHandler>()
                .Register<IAvosComSuspensaoAppServiceHandler, AvosComSuspensaoAppServiceHandler>()
                .Register<IFaltasAppServiceHandler, FaltasAppServiceHandler>()
                .Register<IFaltasDiasAppServiceHandler, FaltasDiasAppServiceHandler>()
                .Register<IFaltasHorasAppServiceHandler, FaltasHorasAppServiceHandler>()
                .Register<IFaltasPeriodoFerias, FaltasPeriodoFerias>()
                .Register<IAfastamentoAppServiceHandler, AfastamentoAppServiceHandler>()
                .Register<IConcessaoAppServiceHandler, ConcessaoAppServiceHandler>()
                .Register<IDiasDireitoAppServiceHandler, DiasDireitoAppServiceHandler>()
                .Register<IDiasPerdidosAppServiceHandler, DiasPerdidosAppServiceHandler>()
                .Register<IPeriodoComSuspensaoAppServiceHandler, PeriodoComSuspensaoAppServiceHandler>()
                .Register<ISaldoAppServiceHandler, SaldoAppServiceHandler>()
                .Register<ISituacaoAppServiceHandler, SituacaoAppServiceHandler>()
                .Register<IPeriodoAquisitivoAppServiceHandler, PeriodoAquisitivoAppServiceHandler>()
                .Register<IPeriodoAquisitivoComFeriasAppServiceHandler, PeriodoAquisitivoComFeriasAppServiceHandler>()
                .Register<IPeriodoAquisitivoSemFeriasAppServiceHandler, PeriodoAquisitivoSemFeriasAppServiceHandler>()
                .Register<IPeriodoCompletoAppServiceHandler, PeriodoCompletoAppServiceHandler>()
                .Register<IPeriodoFeriasAppServiceHandler, PeriodoFeriasAppServiceHandler>()
                .Register<IPeriodoInicioAppServiceHandler, PeriodoInicioAppServiceHandler>()
                .Register<IPeriodoProporcionalAppServiceHandler, PeriodoProporcionalAppServiceHandler>();
        }
    }
}
