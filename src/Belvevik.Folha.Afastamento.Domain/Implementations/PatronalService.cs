/*
 * Builds an employee's absence summaries from the occurrences supplied by IOcorrenciasService.
 * Both methods reject null or invalid parameters by returning null, using the injected validator.
 * They build the GPS and template directories from Proemp and BelvevikWin, and turn competence
 * strings into dates by appending "01" as the day. AvosDecimoPerdido walks month by month,
 * counting the months that produce avos for work accident and for illness. RetornarQtdDiasMes
 * folds a single month's occurrences into totals of absent, working, non-working and payable days,
 * plus certificate and social-security flags.
 */
using FluentValidation;
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using System;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    public class PatronalService : IPatronalService
    {
        private readonly IValidator<PatronalParam> _validator;
        private readonly IOcorrenciasService _ocorrenciasService;
        private readonly ICalculosOcorrencias _calculosOcorrencias;

        public PatronalService(IValidator<PatronalParam> validator, IOcorrenciasService ocorrenciasService, ICalculosOcorrencias calculosOcorrencias)
        {
            _validator = validator;
            _ocorrenciasService = ocorrenciasService;
            _calculosOcorrencias = calculosOcorrencias;
        }

        #region Métodos Públicos

        /// <summary>
        /// On valid input an object is always returned, with zero counts when no month qualifies.
        /// </summary>
        public AfastamentoInformacao AvosDecimoPerdido(PatronalParam patronalParam)
        {
            if (patronalParam is null || !_validator.Validate(patronalParam).IsValid)
                return null;

            var dirEmpresa = patronalParam.Proemp + "\\GPS\\";
            var dirTemplate = patronalParam.BelvevikWin + "\\TemplateBTR\\";
            var competenciaInicial = (patronalParam.CompetenciaInicial + "01").ConverterFormatoData();
            var competenciaFinal = (patronalParam.CompetenciaFinal + "01").ConverterFormatoData();
            int qntAcidenteTrabalho = 0;
            int qntDoenca = 0;

            decimal valorAuxilio = 0; //Guarda o valor do auxilio.

            // Both the initial and the final competence are processed. If the final one precedes
            // the initial one, the loop never runs and everything stays zero.
            while (competenciaInicial.Date <= competenciaFinal.Date)
            {
                // comp is the last day of the same month, so each GetDecimo call covers exactly
                // one calendar month.
                var comp = new DateTime(competenciaInicial.Year, competenciaInicial.Month, competenciaInicial.UltimoDiaMes());
                var ocorrencias = _ocorrenciasService.GetDecimo(dirEmpresa, dirTemplate, patronalParam.EmpresaCodigo, patronalParam.FuncionarioCodigo, competenciaInicial, comp, patronalParam.DesligamentoData, patronalParam.VerificarParametroDesconsiraEvento);
                if (ocorrencias is null)
                {
                    // The month must still advance when skipping, or the loop would never end.
                    competenciaInicial = competenciaInicial.AddMonths(1);
                    continue;
                }

                // Accident and non-accident occurrences are evaluated separately, so a single
                // month can add to both counters.
                var temAvosAcidenteDoenca = _calculosOcorrencias.TemAvosAcidenteTrabalhoDoenca(true, competenciaInicial, ocorrencias.Where(w => w.AcidenteTrabalho));
                var temAvosDoenca = _calculosOcorrencias.TemAvosAcidenteTrabalhoDoenca(false, competenciaInicial, ocorrencias.Where(w => !w.AcidenteTrabalho));

                qntAcidenteTrabalho += temAvosAcidenteDoenca ? 1 : 0;
                qntDoenca += temAvosDoenca ? 1 : 0;

                // Ends with the ValorAuxilio of the last accident occurrence seen across all
                // months. Other occurrences leave it unchanged, and it stays 0 when no accident
                // occurrence exists.
                foreach (var ocorrencia in ocorrencias)
                    valorAuxilio = ocorrencia.AcidenteTrabalho ? ocorrencia.ValorAuxilio : valorAuxilio;

                competenciaInicial = competenciaInicial.AddMonths(1);
            }

            #region Atribuição no Model
            var dadosAfastamento = new AfastamentoInformacao()
            {
                EmpresaCodigo = patronalParam.EmpresaCodigo,
                FuncionarioCodigo = patronalParam.FuncionarioCodigo,
                AvosAcidenteTrabalho = qntAcidenteTrabalho,
                AvosDoenca = qntDoenca,
                ValorAuxilio = valorAuxilio
            };
            #endregion

            return dadosAfastamento;
        }

        /// <summary>
        /// Only CompetenciaInicial is used; the range runs from day 1 to the last day of that
        /// month.
        /// </summary>
        public PatronalInformacaoViewModel RetornarQtdDiasMes(PatronalParam patronalParam)
        {
            if (patronalParam is null || !_validator.Validate(patronalParam).IsValid)
                return null;

            var dirEmpresa = patronalParam.Proemp + "\\GPS\\";
            var dirTemplate = patronalParam.BelvevikWin + "\\TemplateBTR\\";

            var dataInicio = (patronalParam.CompetenciaInicial + "01").ConverterFormatoData();
            var dataFim = new DateTime(dataInicio.Year, dataInicio.Month, dataInicio.UltimoDiaMes());

            var patronViewModel = new PatronalInformacaoViewModel
            {
                EmpresaCodigo = patronalParam.EmpresaCodigo,
                FuncionarioCodigo = patronalParam.FuncionarioCodigo,
            };

            var ocorrencias = _ocorrenciasService.GetPatronal(dirEmpresa, dirTemplate, patronalParam.EmpresaCodigo, patronalParam.FuncionarioCodigo, dataInicio, dataFim);
            // With no occurrences, the result carries only the codes and default totals.
            if (ocorrencias is null || !ocorrencias.Any())
                return patronViewModel;

            bool possueAfastamento = false; // --> Apontamento de benefício (bolha verde).
            patronViewModel.OcorrenciasProcessadas = ocorrencias;

            foreach (var ocorrencia in ocorrencias)
            {
                // These five values are overwritten for each occurrence, so the last occurrence's
                // values are the ones kept.
                patronViewModel.Divisor = ocorrencia.UltimoDiaProporcionalidade;
                patronViewModel.ProporcionalCalendario = ocorrencia.ProporcionalCalendario;
                patronViewModel.ProporcionalFixoTritaDias = ocorrencia.ProporcionalFixoTritaDias;
                patronViewModel.EventoAtestado = ocorrencia.EventoAtestado;
                patronViewModel.EventoPrevidenciario = ocorrencia.EventoPrevidenciario;
                bool possuiBeneficio = ocorrencia.BeneficicoConcedido;
                // A granted benefit is ignored when the days absent in the competence do not
                // exceed DiasPagosEmpresa, so those days are treated as a certificate absence.
                possuiBeneficio = ((possuiBeneficio && ocorrencia.DiasAfastadoCompetencia <= Constantes.DiasPagosEmpresa) ? false : possuiBeneficio);

                // Both flags accumulate across occurrences: once true they stay true, and both can
                // end up true together.
                patronViewModel.AfastamentoPrevidenciario = possuiBeneficio || patronViewModel.AfastamentoPrevidenciario;
                patronViewModel.AfastamentoAtestado = !possuiBeneficio || patronViewModel.AfastamentoAtestado;
                patronViewModel.TotalDiasAfastamentoMes += ocorrencia.DiasAfastadoCompetencia; //Apontamento da competência.

                patronViewModel.DiasUteisAfastado += ocorrencia.DiasUteisAfastamento;
                patronViewModel.DiasNaoUteisAfastado += ocorrencia.DiasNaoUteisAfastamento; //Apontamento da competência.

                // Before MesControleCedido, every DiasaPagar goes uncapped to the certificate
                // total and the flags are forced to certificate. From that month on, each value
                // goes to the previdenciário or certificate total according to possuiBeneficio,
                // capped at DiasPagosEmpresa.
                if (dataInicio.Date < Entities.Enums.Constantes.MesControleCedido.Date)
                {
                    patronViewModel.TotalDiasPagarAtest += ocorrencia.DiasaPagar;
                    patronViewModel.AfastamentoAtestado = true;
                    patronViewModel.AfastamentoPrevidenciario = false;
                }
                else
                    if (possuiBeneficio)
                    patronViewModel.TotalDiasPagarPrev += ocorrencia.DiasaPagar > Constantes.DiasPagosEmpresa ? Constantes.DiasPagosEmpresa : ocorrencia.DiasaPagar; //Apontamento da competência.
                else
                    patronViewModel.TotalDiasPagarAtest += ocorrencia.DiasaPagar > Constantes.DiasPagosEmpresa ? Constantes.DiasPagosEmpresa : ocorrencia.DiasaPagar; //Apontamento da competência.

                // Becomes true once any occurrence has PossueAfastamento, and then stays true.
                possueAfastamento = !possueAfastamento ? ocorrencia.PossueAfastamento : possueAfastamento;

                patronViewModel.TotalDiasAfastamentoAuxSeguro += ocorrencia.DiasAuxSeguro; //Apontamento da competência.
                patronViewModel.TotalDiasAfastamentoSemAuxSeguro += ocorrencia.DiasSemAuxSeguro; //Apontamento da competência.
            }

            // An absence flagged by any occurrence clears both flags, overriding everything set in
            // the loop.
            if (possueAfastamento)
            {
                patronViewModel.AfastamentoAtestado = false;
                patronViewModel.AfastamentoPrevidenciario = false;
            }

            return patronViewModel;
        }
        #endregion Métodos Públicos
    }
}
