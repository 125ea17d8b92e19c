/*
 * Builds this module's container, with Transient as the scope in the options and explicit
 * singletons for the error notification and context services. Validators for both parameter types,
 * the calculation services and the Btrieve repositories are registered against their interfaces,
 * so a repository such as GpsFunc04Repository receives its IGpsProOcorrenciasRepository and
 * notification service from here.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Implementations;
using Belvevik.Folha.Afastamento.Domain.Implementations.Strategies;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Domain.Validations;
using Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using FluentValidation;
using SimpleInjector;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.Folha.Afastamento.Infra.CrossCutting
{
    /// <summary>
    /// Container próprio do AfastamentoAppService: o serviço de erros é único, lido pelo app service e escrito pelos serviços.
    /// </summary>
    public static class DependencyInjector
    {
        public static CoreInjector ContainerInit()
        {
            return CoreInjector.Init(new CoreInjectorOptions { Scope = Lifestyle.Transient })
                .Register<INotificacaoErrosService, NotificacaoErrosService>(Lifestyle.Singleton)
                .Register<IContextManager, ContextManager>(Lifestyle.Singleton)
                .Register<IValidator<PatronalParam>, PatronalParamValidator>()
                .Register<IValidator<PerdaFeriasParam>, PerdaFeriasParamValidator>()
                .Register(c => c.Collection.Register<IStrategyService>(typeof(AfastamentoCalculoIntegralService), typeof(AfastamentoCalculoInicioService),
                    typeof(AfastamentoCalculoFimService), typeof(AfastamentoCalculoInicioEFimService), typeof(AfastamentoCalculoAnteriorService)))
                .Register<ICalculosOcorrencias, CalculosOcorrencias>()
                .Register<ICalendarioService, CalendarioService>()
                .Register<IOcorrenciasService, OcorrenciasService>()
                .Register<IPatronalService, PatronalService>()
                .Register<IPerdaFeriasService, PerdaFeriasService>()
                .Register<IProntuarioService, ProntuarioService>()
                .Register<ICalendaaaaRepository, CalendaaaaRepository>()
                .Register<IGpsDiasRepository, GpsDiasRepository>()
                .Register<IGpsFunc04Repository, GpsFunc04Repository>()
                .Register<IGpsFuncionarioRepository, GpsFuncionarioRepository>()
                .Register<IGpsProOcorrenciasRepository, GpsProOcorrenciasRepository>()
                .Register<IGpsTabOcoRepository, GpsTabOcoRepository>();
        }
    }
}
