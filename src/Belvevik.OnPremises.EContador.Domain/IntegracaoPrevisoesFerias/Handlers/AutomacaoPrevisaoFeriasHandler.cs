/*
 * Runs the vacation-forecast automation: after the automation validator passes, it takes the first
 * ProempConfig, reads the automation records for that config's Proemp value and hands config and
 * records to IPosicaoFeriasService, which does the processing. Any failure, including a null
 * command, is caught, tracked by message text and turns into a false result, so nothing escapes
 * Handle. Unlike IntegracaoPrevisaoFeriasHandler, this path opens no transaction and writes no
 * integration log.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Services;
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces;
using Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Commands;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Handlers
{
    public class AutomacaoPrevisaoFeriasHandler : CommandHandler<AutomacaoPrevisaoFeriasCommand>
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoPrevisaoFeriasRepository _integracaoPrevisaoFeriasRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IPosicaoFeriasService _posicaoFeriasService;
        private readonly IValidatorAutomacao _validador;

        public AutomacaoPrevisaoFeriasHandler(
            IBusHandler bus,
            ILogging logging,
            IIntegracaoPrevisaoFeriasRepository integracaoPrevisaoFeriasRepository,
            IProempConfigRepository proempConfigRepository,
            IPosicaoFeriasService posicaoFeriasService,
            IValidatorAutomacao validador)
            : base(bus)
        {
            _logging = logging;
            _integracaoPrevisaoFeriasRepository = integracaoPrevisaoFeriasRepository;
            _proempConfigRepository = proempConfigRepository;
            _posicaoFeriasService = posicaoFeriasService;
            _validador = validador;
        }

        public override Task Handle(AutomacaoPrevisaoFeriasCommand message)
        {
            try
            {
                // Thrown rather than returned so the shared catch below logs it and yields false.
                if (message == null) throw new ArgumentException(GetType().Name + " is required.");

                // A failed validator check ends the run with false before any repository is read.
                if (!_validador.IsValid())
                    return Task.FromResult(false);

                var proempsConfigs = _proempConfigRepository.GetProempConfig().ToList();

                // With no configuration there is nothing to automate; this counts as failure,
                // whereas the integration handler returns true here.
                if (!proempsConfigs.Any())
                    return Task.FromResult(false);

                _logging.Debug(GetType().Name, "Iniciando automação de previsão de férias.");

                // Only the first configuration is processed, even when the repository returns
                // several.
                IntegrarPrevisaoFerias(
                    proempsConfigs.FirstOrDefault());

                _logging.Debug(GetType().Name, "Automação de previsão de férias finalizada com sucesso.");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        private void IntegrarPrevisaoFerias(ProempConfig proemp)
        {
            // Records are selected by the config's Proemp value, not by its ProempConfigId.
            var integracoes = _integracaoPrevisaoFeriasRepository.GetAutomacoes(proemp.Proemp);

            _posicaoFeriasService.ProcessarAutomacaoPrevisaoFerias(proemp, integracoes);
        }

    }
}
