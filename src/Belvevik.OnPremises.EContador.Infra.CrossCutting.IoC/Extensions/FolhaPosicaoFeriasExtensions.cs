/*
 * Registers the payroll components from the Belvevik.Folha namespaces. These are the
 * MedidaProvisoria936 services, validations, resources and repositories; the PosicaoFerias app
 * service with its handlers for avos, faltas, afastamento, concessão, saldo, situação and the
 * acquisition period variants; and the Afastamento app service. Every registration maps one
 * interface onto one implementation in a single fluent chain on the CoreInjector. A null injector
 * is passed through unchanged, as in the other Add extensions, and otherwise the injector itself
 * is returned for further chaining.
 */
using Belvevik.Folha.Afastamento.Application.Implementations;
using Belvevik.Folha.Afastamento.Application.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Application.Implementations;
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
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
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions
{
    public static class FolhaPosicaoFeriasExtensions
    {
        /// <summary>
        /// Called on the injector produced by DependencyInjector or another Add extension; it only
        /// adds registrations and returns that same instance.
        /// </summary>
        public static CoreInjector AddFolhaPosicaoFerias(this CoreInjector coreInjector)
        {
            // Null goes back to the caller untouched instead of reaching the Register chain below.
            if (coreInjector == null)
                return coreInjector;

            // The Medidas Provisorias section binds the short names IOptionsBuilders and
            // OptionsConcreteBuilder, which the using directives resolve to the MedidasProvisorias
            // Infra.Data namespaces. The Previsão Ferias builder pair further down must therefore
            // be written with full namespaces; written with short names, it would register the
            // MedidasProvisorias pair a second time instead of the PosicaoFerias one. Because the
            // two interfaces are distinct types, both registrations coexist. The #region
            // directives sit inside one expression and only group lines, and the chain ends with
            // the Afastamento registration and its semicolon.
            return coreInjector
                
                #region Medidas Provisorias 936

                .Register<IInformacaoMedidaProvisoria936, InformacaoMedidaProvisoria936Service>()
                .Register<IInformacaoMedidaProvisoria936AppService, InformacaoMedidaProvisoria936AppService>()

                .Register<IServicesMedidaProvisoria936, ServicesMedidaProvisoria936>()

                .Register<IGpsFunc04Repository, GpsFunc04Repository>()
                .Register<IGpsProOcorrenciasRepository, GpsProOcorrenciasRepository>()
                .Register<IGpsTabocoRepository, GpsTabocoRepository>()

                .Register<IValidationsMedidaProvisoria936, ValidationsMedidaProvisoria936>()
                .Register<IResourcesCalculos, ResourcesCalculos>()

                .Register<IOptionsBuilders, OptionsConcreteBuilder>()
                #endregion

                #region Previsão Ferias

                .Register<Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder.IOptionsBuilders, Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.ConcreteBuilder.OptionsConcreteBuilder>()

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
                .Register<IPeriodoProporcionalAppServiceHandler, PeriodoProporcionalAppServiceHandler>()
                #endregion

                #region Afastamento
                .Register<IAfastamentoAppService, AfastamentoAppService>();

                #endregion
        }
    }
}
