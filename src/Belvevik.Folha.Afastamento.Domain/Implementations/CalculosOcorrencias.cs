/*
 * Computes day counts and classifications for employee leave occurrences (afastamentos) against a
 * payroll month (competência) or a vacation accrual period. Each occurrence carries start and end
 * date strings that begin with yyyyMM, an optional open end, and linked occurrences that are
 * counted with it. The public counting methods clip each occurrence to a reference window and add
 * one to every date difference so both ends are included.
 * RetonarInformacoesAfastamentosCompetencia first classifies each occurrence with
 * RetornarTipoFuncionarioAfastamento, then passes it to RetornarDiasFuncionarioAfastamento, which
 * picks a strategy by that classification and looks up holidays. Invalid input is reported to the
 * notification service and gives a neutral result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    /// <summary>
    /// Stateless apart from the injected services; the GPS occurrence and calendar repositories get
    /// their directory properties set by this class before every query, so each call must set them
    /// first.
    /// </summary>
    public class CalculosOcorrencias : ICalculosOcorrencias
    {
        /// <summary>
        /// One strategy per AfastamentoCalculo value is expected;
        /// RetornarDiasFuncionarioAfastamento selects from these by TipoCalculo.
        /// </summary>
        private readonly IEnumerable<IStrategyService> _strategyServices;
        /// <summary>
        /// Shared repository whose DiretorioGps and DiretorioTemplate are overwritten on each use,
        /// so the directories from the latest call are the ones in effect.
        /// </summary>
        private readonly IGpsTabOcoRepository _gpsTabOcoRepository;
        private readonly ICalendaaaaRepository _calendaaaaRepository;
        private readonly ICalendarioService _calendarioService;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public CalculosOcorrencias(IEnumerable<IStrategyService> strategyServices,
            IGpsTabOcoRepository gpsTabOcoRepository, 
            ICalendaaaaRepository calendaaaaRepository, 
            ICalendarioService calendarioService, 
            INotificacaoErrosService notificacaoErrosService)
        {
            _strategyServices = strategyServices;
            _gpsTabOcoRepository = gpsTabOcoRepository;
            _calendaaaaRepository = calendaaaaRepository;
            _calendarioService = calendarioService;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// Retornar os dias de afastamento até o início do período aquisitivo.
        /// </summary>
        /// <param name="dataInicio">Data inicio.</param>
        /// <param name="ocorrencia">Ocorrencia.</param>
        /// <returns></returns>
        public int RetonarQntDiasAfastamentoAteInicioPeriodo(DateTime dataInicio, GpsFunc04ViewModel ocorrencia)
        {
            // A null occurrence or the DataInvalida sentinel date records a ParametrosInvalidos
            // notification and gives 0 instead of throwing.
            if (ocorrencia == null || dataInicio.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarQntDiasAfastamentoAteInicioPeriodo()", MensagensRC.ParametrosInvalidos);
                return 0;
            }

            // The counted span ends at dataInicio whenever the occurrence runs past it or has no
            // end, so only days before or on the start of the period are counted.
            var dataFim = ocorrencia.OcorrenciaFim.ConverterFormatoData().Date > dataInicio.Date || 
                string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? dataInicio : ocorrencia.OcorrenciaFim.ConverterFormatoData();

            var tempoAfastamento = dataFim.Subtract(ocorrencia.OcorrenciaInicio.ConverterFormatoData());

            var qntDias = (int)tempoAfastamento.TotalDays + 1;

            // An occurrence that starts after dataInicio gives a negative count, e.g. start 05/03
            // against 01/03 gives -4 + 1 = -3, which is raised to 0.
            var qntLimite = qntDias < 0 ? 0 : qntDias;

            // Linked occurrences recurse with the same dataInicio, so chains of links nested at
            // any depth are added into the total.
            foreach (var ocorrci in ocorrencia.OcorrenciasVinculadas)
            {
                qntLimite += RetonarQntDiasAfastamentoAteInicioPeriodo(dataInicio, ocorrci);
            }

            return qntLimite;
        }

        /// <summary>
        /// Retornar os dias de afastamento dentro do período aquisitivo.
        /// </summary>
        /// <param name="dataInicio">Data inicio do período aquisitivo.</param>
        /// <param name="dataFinal">Data final do período aquisitivo.</param>
        /// <param name="ocorrencia">Ocorrencia.</param>
        /// <returns></returns>
        public int RetonarQntDiasAfastamentoDentroPeriodo(DateTime dataInicio, DateTime dataFinal, GpsFunc04ViewModel ocorrencia)
        {
            // Also rejects a reversed period (end before start), giving 0 after logging the
            // invalid-parameters notification.
            if (ocorrencia == null || dataInicio.Date == Constantes.DataInvalida.Date || dataFinal.Date == Constantes.DataInvalida.Date ||
                dataFinal.Date < dataInicio.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarQntDiasAfastamentoDentroPeriodo()", MensagensRC.ParametrosInvalidos);
                return 0;
            }

            //Inicio do afastamento dentro do período aquisitivo - inicio do período
            var dataInicioAfastamento = ocorrencia.OcorrenciaInicio.ConverterFormatoData().Date < dataInicio.Date ?
                dataInicio : ocorrencia.OcorrenciaInicio.ConverterFormatoData();

            //Fim do afastamento dentro do período aquisitivo - inicio do período
            var dataFimAfastamento = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? dataFinal : ocorrencia.OcorrenciaFim.ConverterFormatoData();
            // The end is clipped to dataFinal, so an occurrence that is open or runs past the
            // period counts only up to the period end.
            dataFimAfastamento = dataFimAfastamento.Date > dataFinal.Date ? dataFinal : dataFimAfastamento;

            // Example: period 01/01/2021 to 31/12/2021, occurrence 01/12/2020 to 10/01/2021 is
            // clipped to 01/01 to 10/01, giving 9 + 1 = 10 days.
            var tempoAfastamento = dataFimAfastamento.Subtract(dataInicioAfastamento);
            var qntDias = (int)tempoAfastamento.TotalDays + 1;

            foreach (var ocorrci in ocorrencia.OcorrenciasVinculadas)
            {
                // A linked occurrence is added only if it starts inside the period, ends inside
                // it, or starts before it and ends after it or is open; the recursive call then
                // clips it to the period.
                if ((ocorrci.OcorrenciaInicio.ConverterFormatoData().Date >= dataInicio.Date && ocorrci.OcorrenciaInicio.ConverterFormatoData().Date <= dataFinal.Date) ||
                    (ocorrci.OcorrenciaFim.ConverterFormatoData().Date >= dataInicio.Date && ocorrci.OcorrenciaFim.ConverterFormatoData().Date <= dataFinal.Date) ||
                    (ocorrci.OcorrenciaInicio.ConverterFormatoData().Date < dataInicio.Date && (ocorrci.OcorrenciaFim.ConverterFormatoData().Date > dataFinal.Date ||
                         string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim))))
                {
                    qntDias += RetonarQntDiasAfastamentoDentroPeriodo(dataInicio, dataFinal, ocorrci);
                }
            }

            return qntDias;
        }

        /// <summary>
        /// Retornar os dias de afastamentos da competência.
        /// </summary>
        /// <param name="competencia">Competência do cálculo.</param>
        /// <param name="proporcionalFixoTrintaDias">Calculo restrito até o mes 12 de 30.</param>
        /// <param name="ocorrencia">Ocorrencia.</param>
        /// <returns></returns>
        public int RetonarQntDiasTotalAfastamento(DateTime competencia, bool proporcionalFixoTrintaDias, GpsFunc04ViewModel ocorrencia)
        {
            var qntDias = 0;

            if (ocorrencia == null || competencia.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarQntDiasTotalAfastamento()", MensagensRC.ParametrosInvalidos);
                return qntDias;
            }

            // An open main occurrence is treated as running to 31/12/2099, so its count is taken
            // up to that date rather than to the competência.
            var dataFim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? new DateTime(2099, 12, 31) : ocorrencia.OcorrenciaFim.ConverterFormatoData();
            var dataInicio = ocorrencia.OcorrenciaInicio.ConverterFormatoData();

            qntDias = (int)dataFim.Subtract(dataInicio).TotalDays + 1;

            // Open linked occurrences end instead at the end of the competência year: 30 December
            // when proporcionalFixoTrintaDias is set, otherwise 31 December. For competência
            // 05/2021 with the flag set this is 30/12/2021.
            var dataLimite = new DateTime(competencia.Year, 12, proporcionalFixoTrintaDias ? 30 : 31);

            foreach (var ocorrci in ocorrencia.OcorrenciasVinculadas)
            {
                dataFim = string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim) ? dataLimite : ocorrci.OcorrenciaFim.ConverterFormatoData();
                dataInicio = ocorrci.OcorrenciaInicio.ConverterFormatoData();

                qntDias += (int)dataFim.Subtract(dataInicio).TotalDays + 1;
            }

            return qntDias;
        }

        /// <summary>
        /// Retornar os dias de afastamentos da competência.
        /// </summary>
        /// <param name="competencia">Competência do cálculo.</param>
        /// <param name="ocorrencia">Ocorrencia.</param>
        /// <param name="patronalDecimo">Calculo Patronal 13º parcela</param>
        /// <returns></returns>
        public int RetonarQntDiasPagosAteMesAnterior(DateTime competencia, GpsFunc04ViewModel ocorrencia, bool patronalDecimo)
        {
            var qntLimite = 0;

            if (ocorrencia == null || competencia.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarQntDiasPagosAteMesAnterior()", MensagensRC.ParametrosInvalidos);
                return qntLimite;
            }

            // Months are compared as yyyyMM strings, which order the same way as dates; e.g.
            // "202104" is less than "202105".
            var comp = competencia.ToString("yyyyMM");
            var anoMes = ocorrencia.OcorrenciaInicio.Substring(0, 6);
            var anoMesFim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? string.Empty : ocorrencia.OcorrenciaFim.Substring(0, 6);
            var dataMesAnterior = competencia.AddMonths(-1);
            // Cutoff for counting: the end of the month before the competência, built from the
            // previous month and its UltimoDiaMes day.
            dataMesAnterior = new DateTime(dataMesAnterior.Year, dataMesAnterior.Month, dataMesAnterior.UltimoDiaMes());


            // The main occurrence counts only if it started in a month before the competência;
            // otherwise qntLimite stays 0 and only linked occurrences can add days.
            if (string.Compare(anoMes, comp, StringComparison.InvariantCulture) < 0 ||
                (string.Compare(anoMes, comp, StringComparison.InvariantCulture) < 0 &&
                 string.Compare(anoMesFim, comp, StringComparison.InvariantCulture) < 0))
            {
                var dataInicio = ocorrencia.OcorrenciaInicio.ConverterFormatoData();
                // The counted span stops at the previous month's end when the occurrence is open
                // or ends in or after the competência month; an earlier end date is used as it is.
                var dataFim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) || string.Compare(anoMesFim, comp, StringComparison.InvariantCulture) >= 0 ?
                    dataMesAnterior : ocorrencia.OcorrenciaFim.ConverterFormatoData();

                // For the 13th-salary employer calculation with no linked occurrences, the first
                // DiasPagosEmpresa days from the start are left out and the method returns at
                // once, giving 0 when that would be negative.
                if (patronalDecimo && !ocorrencia.OcorrenciasVinculadas.Any())
                {
                    qntLimite = (int) dataFim.Subtract(dataInicio.AddDays((double) Constantes.DiasPagosEmpresa)).TotalDays + 1;

                    if (qntLimite >= 0)
                        return qntLimite;

                    return 0;
                }

                // Otherwise every day from start through the cutoff is counted, including the days
                // paid by the company.
                qntLimite = (int)dataFim.Subtract(dataInicio).TotalDays + 1;
            }

            foreach (var ocorrci in ocorrencia.OcorrenciasVinculadas)
            {
                anoMes = ocorrci.OcorrenciaInicio.Substring(0, 6);
                anoMesFim = string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim) ? string.Empty : ocorrci.OcorrenciaFim.Substring(0, 6);

                // A linked occurrence counts if it started before the competência month, or if it
                // has an end that falls before it; its span is cut at the previous month's end the
                // same way as the main one.
                if (string.Compare(anoMes, comp, StringComparison.InvariantCulture) < 0 ||
                    (!string.IsNullOrWhiteSpace(anoMesFim) && string.Compare(anoMesFim, comp, StringComparison.InvariantCulture) < 0))
                {
                    var dataInicioOcorrenciaVinculada = ocorrci.OcorrenciaInicio.ConverterFormatoData();
                    var dataFimOcorrenciaVinculada = string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim) || string.Compare(anoMesFim, comp, StringComparison.InvariantCulture) >= 0 ?
                    dataMesAnterior : ocorrci.OcorrenciaFim.ConverterFormatoData();

                    qntLimite += (int) dataFimOcorrenciaVinculada.Subtract(dataInicioOcorrenciaVinculada).TotalDays + 1;
                }
            }

            return qntLimite;
        }

        /// <summary>
        /// Retornar se o funcionario teve mais de 15 dias de afastamento considerando as ocorrências vinculadas.
        /// </summary>
        /// <param name="acidenteTrabalho">Indicar se as ocorrências são de acidente de trabalho realizar compara com maior a 15 de acidedente
        /// para as demais 15 dias vinculado as maiores que zero.</param>
        /// <param name="competencia">Competencia do cálculo.</param>
        /// <param name="ocorrencias">Ocorrencias a serem calculadas.</param>
        /// <returns></returns>
        public bool TemAvosAcidenteTrabalhoDoenca(bool acidenteTrabalho, DateTime competencia, IEnumerable<OcorrenciasViewModel> ocorrencias)
        {
            if (competencia.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-TemAvosAcidenteTrabalhoDoenca()", MensagensRC.ParametrosInvalidos);
                return false;
            }

            if (ocorrencias == null || !ocorrencias.Any())
            {
                return false;
            }

            var retorno = false;
            foreach (var ocorrencia in ocorrencias)
            {
                //Último dia trabalhado no mês competencia.
                var diastrabalhados = ocorrencia.FuncionarioDeslidadoMes ? ocorrencia.DesligamentoDia : competencia.UltimoDiaMes();

                var diasAfastamentoAnterior = ocorrencia.DiasAfastamentoAteMesAnterior;
                var diasAfastadosCompetencia = ocorrencia.DiasAfastadoCompetencia;

                // When earlier months already reached DiasPagosEmpresa, the answer is decided by
                // this first such occurrence alone: true when the days left worked in the month
                // fall below DiasPagosEmpresa.
                if (diasAfastamentoAnterior >= Constantes.DiasPagosEmpresa)
                {
                    return diastrabalhados - diasAfastadosCompetencia < Constantes.DiasPagosEmpresa;
                }

                // The days in the month are reduced by what remains of the company-paid days
                // (DiasPagosEmpresa minus earlier days), taking the absolute difference. For
                // accidents this applies to single occurrences; otherwise it applies to
                // occurrences that have linked ones.
                if (acidenteTrabalho ? ocorrencia.OcorrenciaUnica : (diasAfastamentoAnterior >= 0 && !ocorrencia.OcorrenciaUnica))
                {
                    var diasAArdimplirAcidenteComDoenca = Constantes.DiasPagosEmpresa - diasAfastamentoAnterior;
                    diasAfastadosCompetencia = Math.Abs(diasAfastadosCompetencia - diasAArdimplirAcidenteComDoenca);
                }

                var qntDiasTrabalhos = diastrabalhados - diasAfastadosCompetencia;

                // For accidents, true when the days left worked are fewer than DiasPagosEmpresa;
                // for other leave, the month's worked-day reference must also reach
                // DiasPagosEmpresa.
                retorno = acidenteTrabalho ? qntDiasTrabalhos < Constantes.DiasPagosEmpresa :
                    diastrabalhados >= Constantes.DiasPagosEmpresa && qntDiasTrabalhos < Constantes.DiasPagosEmpresa;

                // Also true when some earlier days exist and earlier plus current days together
                // stay below DiasPagosEmpresa.
                if (diasAfastamentoAnterior > 0 && (diasAfastadosCompetencia + diasAfastamentoAnterior) < Constantes.DiasPagosEmpresa)
                {
                    return true;
                }

                // The first occurrence that qualifies ends the loop with true; if none qualifies,
                // the result from the last occurrence, which is false, is returned.
                if (retorno)
                    return true;
            }

            return retorno;
        }

        /// <summary>
        /// Retornar se a ocorrencia é a de Auxílio Doença, Desemprego Involuntario, Seguro Desemprego
        /// para os cáculos dos dias entregues a PPI no arquivo eSocial.
        /// Paraâmetro 640 - FUN - AFAST - SALARIO INTEGRAL - DIAS PAGOS EMPRESA.
        /// </summary>
        /// <param name="dirGps">Diretorio GPS da empresa.</param>
        /// <param name="dirTemplate">Diretorio Template da empresa.</param>
        /// <param name="codigo">Codigo da ocorrencia.</param>
        /// <returns></returns>
        public bool RetonarOcorrenciaAuxilioSeguro(string dirGps, string dirTemplate, string codigo)
        {
            if (string.IsNullOrEmpty(dirGps) || string.IsNullOrEmpty(dirTemplate) || string.IsNullOrEmpty(codigo))
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarOcorrenciaAuxilioSeguro()", MensagensRC.ParametrosInvalidos);
                return false;
            }

            // The repository directories must be set before the lookup, since the repository reads
            // them when RetonarOcorrenciaAuxilioSeguro runs.
            _gpsTabOcoRepository.DiretorioGps = dirGps;
            _gpsTabOcoRepository.DiretorioTemplate = dirTemplate;

            return _gpsTabOcoRepository.RetonarOcorrenciaAuxilioSeguro(codigo);
        }

        /// <summary>
        /// Retornar o tipo de afastamento segundo competência.
        /// </summary>
        /// <param name="competencia">Competencia do cálculo.</param>
        /// <param name="ocorrenciaInicio">Inicio do afastamento.</param>
        /// <param name="ocorrenciaFim">Fim do afastamento.</param>
        /// <returns></returns>
        public AfastamentoCalculo RetornarTipoFuncionarioAfastamento(DateTime competencia, string ocorrenciaInicio, string ocorrenciaFim)
        {
            // Inicio is both the fallback for invalid input and the result when none of the
            // branches below match, i.e. an occurrence that starts in the competência month and
            // ends in a later month.
            var retorno = AfastamentoCalculo.Inicio;

            if (string.IsNullOrWhiteSpace(ocorrenciaInicio) || competencia.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetornarTipoFuncionarioAfastamento()", MensagensRC.ParametrosInvalidos);
                return retorno;
            }

            var comp = competencia.ToString("yyyyMM");
            var ocorrenciaInicioAnoMes = ocorrenciaInicio.Substring(0, 6);
            var dataCompetenciaInicio = new DateTime(competencia.Year, competencia.Month, 1);
            var dataCompetenciaFim = new DateTime(competencia.Year, competencia.Month, competencia.UltimoDiaMes());

            // An open occurrence is treated as ending on the last day of the competência month,
            // both as year-month and as a date.
            var ocorrenciaFimAnoMes = string.IsNullOrWhiteSpace(ocorrenciaFim) ? dataCompetenciaFim.ToString("yyyyMM") : ocorrenciaFim.Substring(0, 6);

            var dataInicioAfastamento = ocorrenciaInicio.ConverterFormatoData();
            var dataFimAfastamento = string.IsNullOrWhiteSpace(ocorrenciaFim) ? dataCompetenciaFim : ocorrenciaFim.ConverterFormatoData();

            // Examples for competência 05/2021: 10/03 to 20/07 gives Integral; 01/05 to 20/07 also
            // gives Integral because it starts on the first day of the month; 10/03 to 31/05 gives
            // Integral because it ends on the month's last day; 03/05 to 20/05 gives InicioEFim;
            // 10/03 to 20/05 gives Fim; 10/03 to 20/04 gives Anterior; 10/05 to 20/07 stays
            // Inicio.
            if ((string.Compare(ocorrenciaInicioAnoMes, comp, StringComparison.InvariantCulture) < 0 && string.Compare(ocorrenciaFimAnoMes, comp) > 0) ||
                (dataInicioAfastamento.Date == dataCompetenciaInicio.Date && string.Compare(ocorrenciaFimAnoMes, comp, StringComparison.InvariantCulture) > 0) ||
                (string.Compare(ocorrenciaInicioAnoMes, comp, StringComparison.InvariantCulture) < 0 && dataFimAfastamento.Date == dataCompetenciaFim.Date))
            {
                //Mês competência afastamento integral (01/2017  - X)
                retorno = AfastamentoCalculo.Integral;
            }
            else if (ocorrenciaInicioAnoMes == comp && ocorrenciaFimAnoMes == comp)
            {
                //Mês competência inicio e fim do afastamento
                retorno = AfastamentoCalculo.InicioEFim;
            }
            else if (ocorrenciaFimAnoMes == comp || string.IsNullOrWhiteSpace(ocorrenciaFim))
            {
                //Mês competência fim do afastamento
                retorno = AfastamentoCalculo.Fim;
            }
            else if (string.Compare(ocorrenciaFimAnoMes, comp, StringComparison.InvariantCulture) < 0)
            {
                //Mês competência fim do afastamento anterior
                retorno = AfastamentoCalculo.Anterior;
            }

            return retorno;
        }

        /// <summary>
        /// Retornar quantidade de dias afastamento do funcionário do eSocial.
        /// </summary>
        /// <param name="dirGps">Diretorio GPS da empresa.</param>
        /// <param name="dirTemplates">Diretorio Template da empresa.</param>
        /// <param name="competencia">Competência do cálculo.</param>
        /// <param name="ocorrencia">Ocorrencia.</param>
        /// <param name="verificarParametroDesconsiraEvento">Verificar parâmetro HSC - 520/N-288.</param>
        /// <param name="funcionario">Funcionario.</param>
        /// <param name="ultimoDiaProporcionalidade">Último dia para proporcionalidade dos dias.</param>
        /// <param name="calcularOcorrenciaUnica">Parâmetro HSC - 506/N-875.</param>
        /// <returns></returns>
        public AfastamentoCompetenciaViewModel RetonarInformacoesAfastamentosCompetencia(string dirGps, string dirTemplates, DateTime competencia,
            GpsFunc04ViewModel ocorrencia, bool verificarParametroDesconsiraEvento, GpsFuncionarioViewModel funcionario, int ultimoDiaProporcionalidade, 
            bool calcularOcorrenciaUnica)
        {
            // Returned empty, with no days and PossueAfastamento unset, when the arguments are
            // invalid.
            var retorno = new AfastamentoCompetenciaViewModel();

            if (string.IsNullOrEmpty(dirGps) || string.IsNullOrEmpty(dirTemplates) || ocorrencia == null || funcionario == null || 
                competencia.Date == Constantes.DataInvalida.Date)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetonarOcorrenciaAuxilioSeguro()", MensagensRC.ParametrosInvalidos);
                return retorno;
            }

            // Every occurrence counts unless the system parameter check is requested and the
            // repository says this occurrence code should be ignored.
            var considerarOcorrencia = true;

            //Parâmetro do sistema HSC - 520/N-288.
            //FUN - AFAST - FOLHA PGT - PPI GFIP e P CALC - DESCONSIDERA EVENTO GFIP.
            if (verificarParametroDesconsiraEvento)
            {
                _gpsTabOcoRepository.DiretorioGps = dirGps;
                _gpsTabOcoRepository.DiretorioTemplate = dirTemplates;
                // This flag gates only the main occurrence; linked occurrences below are counted
                // without this check.
                considerarOcorrencia = _gpsTabOcoRepository.RetornarConsideraOcorrencia(ocorrencia.OcorrenciaCodigo);
            }

            var comp = competencia.ToString("yyyyMM");
            var dataCompetenciaFim = new DateTime(competencia.Year, competencia.Month, competencia.UltimoDiaMes());
            var ocorrenciaInicio = ocorrencia.OcorrenciaInicio.Substring(0, 6);
            var ocorrenciaFim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? string.Empty : ocorrencia.OcorrenciaFim.Substring(0, 6);

            #region Ocorrência Principal
            if (considerarOcorrencia)
            {
                // The main occurrence counts when it starts in or before the competência month and
                // ends in or after it, or is open. An empty end string sorts below any yyyyMM,
                // which is why the open case has its own clause.
                if ((string.Compare(ocorrenciaInicio, comp, StringComparison.InvariantCulture) <= 0 && string.Compare(ocorrenciaFim, comp, StringComparison.InvariantCulture) >= 0) ||
                    (string.Compare(ocorrenciaInicio, comp, StringComparison.InvariantCulture) <= 0 && string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim)))
                {   
                    //Log - LOG16020201366
                    retorno.OcorrenciaUnica = !ocorrencia.OcorrenciasVinculadas.Any();

                    // With calcularOcorrenciaUnica, a single occurrence with no links starts 15
                    // days later, so those first days are left out of the month's figures.
                    var inicio = retorno.OcorrenciaUnica && calcularOcorrenciaUnica ? ocorrencia.OcorrenciaInicio.ConverterFormatoData().AddDays(15) : 
                        ocorrencia.OcorrenciaInicio.ConverterFormatoData();

                    var fim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? 
                        dataCompetenciaFim : ocorrencia.OcorrenciaFim.ConverterFormatoData();

                    // The shifted start and effective end are formatted back as yyyyMMdd strings,
                    // because RetornarTipoFuncionarioAfastamento takes strings and reads their
                    // first six characters as the month.
                    var eventoCalculo = RetornarTipoFuncionarioAfastamento(competencia, inicio.ToString("yyyyMMdd"), fim.ToString("yyyyMMdd"));

                    //Log - LOG16020201365
                    var afastamentoFuncionario = RetornarDiasFuncionarioAfastamento(dirGps, dirTemplates, eventoCalculo,
                        competencia, inicio, fim, ultimoDiaProporcionalidade, funcionario);

                    // Figures are added rather than assigned, so the main and linked occurrences
                    // build up one total.
                    retorno.TotalDiasAfastamento += afastamentoFuncionario.TotalDiasAfastamento;
                    retorno.DiasAfastamento += afastamentoFuncionario.DiasAfastamentoMes;
                    retorno.DiasAfastamentoAnterior += afastamentoFuncionario.DiasAfastamentoAnterior;
                    retorno.DiasUteis += afastamentoFuncionario.TotalDiasUteis;
                    retorno.DiasNaoUteis += afastamentoFuncionario.TotalDiasNaoUteis;
                   
                    // The benefit flag is true only when the trimmed INSS benefit field equals
                    // "1"; it is overwritten by each counted occurrence, so the last one counted
                    // decides it.
                    retorno.BeneficicoConcedido = ocorrencia.GpsFunc04Compl.InssBeneficioConcedido.Trim() == "1";
                    retorno.PossueAfastamento = true;
                }
            }

            //Acidente de Trablho - Sim
            retorno.AcidenteTabalho = ocorrencia.AcidenteTrabalho;

            #endregion

            if (ocorrencia.OcorrenciasVinculadas == null || !ocorrencia.OcorrenciasVinculadas.Any())
            {
                return retorno;
            }

            #region Ocorrência Vinculada
            // Linked occurrences use the same month test as the main one but keep their real start
            // date, without the 15-day shift.
            foreach (var ocorrci in ocorrencia.OcorrenciasVinculadas)
            {
                ocorrenciaInicio = ocorrci.OcorrenciaInicio.Substring(0, 6);
                ocorrenciaFim = string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim) ? string.Empty : ocorrci.OcorrenciaFim.Substring(0, 6);

                if ((string.Compare(ocorrenciaInicio, comp, StringComparison.InvariantCulture) <= 0 && string.Compare(ocorrenciaFim, comp, StringComparison.InvariantCulture) >= 0) || 
                    (string.Compare(ocorrenciaInicio, comp, StringComparison.InvariantCulture) <= 0 && 
                     string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim)))
                {
                    var inicioVinculada = ocorrci.OcorrenciaInicio.ConverterFormatoData();
                    var fimVinculada = string.IsNullOrWhiteSpace(ocorrci.OcorrenciaFim) ? dataCompetenciaFim : ocorrci.OcorrenciaFim.ConverterFormatoData();

                    // Unlike the main occurrence, the classification here receives the original
                    // date strings, so an open end is classified as ending in the competência
                    // month.
                    var eventoCalculoVinculada = RetornarTipoFuncionarioAfastamento(competencia, ocorrci.OcorrenciaInicio, ocorrci.OcorrenciaFim);
                    var afastamentoFuncionariVinculadao = RetornarDiasFuncionarioAfastamento(dirGps, dirTemplates, eventoCalculoVinculada, 
                        competencia, inicioVinculada, fimVinculada, ultimoDiaProporcionalidade, funcionario);

                    retorno.TotalDiasAfastamento += afastamentoFuncionariVinculadao.TotalDiasAfastamento;
                    retorno.DiasAfastamento += afastamentoFuncionariVinculadao.DiasAfastamentoMes;
                    retorno.DiasAfastamentoAnterior += afastamentoFuncionariVinculadao.DiasAfastamentoAnterior;
                    retorno.DiasUteis += afastamentoFuncionariVinculadao.TotalDiasUteis;
                    retorno.DiasNaoUteis += afastamentoFuncionariVinculadao.TotalDiasNaoUteis;

                    retorno.BeneficicoConcedido = ocorrci.GpsFunc04Compl.InssBeneficioConcedido.Trim() == "1";
                    retorno.PossueAfastamento = true;
                }

                //Acidente de Trablho - Sim
                retorno.AcidenteTabalho = ocorrci.AcidenteTrabalho;
            }
            #endregion

            return retorno;
        }

        /// <summary>
        /// Retornar um dados de afastamento funcionário com as informações que tem a perda de período aquisitivo.
        /// Utilizado antes da geração dos recibos de Férias.
        /// </summary>
        /// <param name="empresaCodigo">Código da empresa.</param>
        /// <param name="funcionarioCodigo">Código do funcionário.</param>
        /// <param name="ocorrencias">Ocorrencias.</param>
        /// <returns></returns>
        public AfastamentoInformacao RetornarDadosAfastamento(string empresaCodigo, string funcionarioCodigo, IEnumerable<OcorrenciasViewModel> ocorrencias)
        {
            if (string.IsNullOrEmpty(empresaCodigo) || string.IsNullOrEmpty(funcionarioCodigo) || ocorrencias == null)
            {
                _notificacaoErrosService.Adicionar(GetType().Name + "-RetornarDadosAfastamento()", MensagensRC.ParametrosInvalidos);
                return null;
            }

            var afastamentoInformacao = new AfastamentoInformacao
            { 
                EmpresaCodigo = empresaCodigo, 
                FuncionarioCodigo = funcionarioCodigo
            };

            foreach (var ocorrencia in ocorrencias)
            {
                // The company-paid days not yet used before the period are taken from each
                // occurrence's days in the period; when earlier days already reach
                // DiasPagosEmpresa, nothing is taken.
                var diasNaoPagos = ocorrencia.DiasAfastamentoAnteriorPeriodo < Constantes.DiasPagosEmpresa ? 
                    Constantes.DiasPagosEmpresa - ocorrencia.DiasAfastamentoAnteriorPeriodo : 0;

                // Occurrences whose days in the period do not exceed the unused company-paid days
                // add nothing. Example: 5 earlier days and 40 in the period add 40 minus
                // (DiasPagosEmpresa minus 5).
                if (ocorrencia.DiasAfastamentoDentroPeriodo >= diasNaoPagos)
                {
                    afastamentoInformacao.TotalDiasAfastamendoPeriodo += ocorrencia.DiasAfastamentoDentroPeriodo - diasNaoPagos;

                    // The total builds up across occurrences; once it reaches
                    // DiasPerdaPeriodoAquisitivo the accrual period is lost and restarts the day
                    // after the return date. Any later occurrence that keeps the total at or above
                    // the limit overwrites these dates.
                    if (afastamentoInformacao.TotalDiasAfastamendoPeriodo >= Constantes.DiasPerdaPeriodoAquisitivo)
                    {
                        afastamentoInformacao.PerdeuPeriodoFerias = true;
                        afastamentoInformacao.PeriodoAquisitivoNovaData = ocorrencia.DataRetornoUltimoAfastamento.AddDays(1);
                        afastamentoInformacao.DataRetornoUltimoAfastamento = ocorrencia.DataRetornoUltimoAfastamento;
                        afastamentoInformacao.PossuiOcorrenciaSemDataFim = ocorrencia.PossuiOcorrenciaSemDataFim;
                    }
                }
            }

            return afastamentoInformacao;
        }

        /// <summary>
        /// Retornar os dias de afastamentos da competência.
        /// </summary>
        /// <param name="afastamentoCalculo">Tipo de cálculo.</param>
        /// <param name="competencia">Competência do cálculo.</param>
        /// <param name="ocorrenciaInicio">Inicio da ocorrência para cálculo.</param>
        /// <param name="ocorrenciaFim">Fim da ocorrência para cálculo.</param>
        /// <param name="ultimoDiaProporcionalidade">
        /// Último dia para proporcionalidade de afastamento dos dias.
        /// Caso ocorrencia seja única - dia 15 caso seja vinculada vem o ultimo dia do mês competencia.
        /// </param>
        /// <param name="funcionario">Funcionario.</param>
        /// <param name="dirGps">Diretorio GPS da empresa.</param>
        /// <param name="dirTemplates">Diretorio Template da empresa.</param>
        /// <returns></returns>
        private AfastamentoFuncionarioViewModel RetornarDiasFuncionarioAfastamento(string dirGps, string dirTemplates, AfastamentoCalculo afastamentoCalculo, 
            DateTime competencia, DateTime ocorrenciaInicio, DateTime ocorrenciaFim, int ultimoDiaProporcionalidade, GpsFuncionarioViewModel funcionario)
        {
            // TotalDiasMes takes the caller's proportionality day as given; it is not derived from
            // the calendar here.
            var retorno = new AfastamentoFuncionarioViewModel {TotalDiasMes = ultimoDiaProporcionalidade};

            var comp = competencia.ToString("yyyyMM");

            var dataCompetenciaInicio = new DateTime(competencia.Year, competencia.Month, 1);
            var dataCompetenciaFim = new DateTime(competencia.Year, competencia.Month, competencia.UltimoDiaMes());

            // The occurrence end is cut to the dismissal date when the employee was dismissed
            // earlier than it.
            ocorrenciaFim = string.IsNullOrWhiteSpace(funcionario.DemissaoData) || funcionario.DemissaoData.ConverterFormatoData() > ocorrenciaFim ? ocorrenciaFim : funcionario.DemissaoData.ConverterFormatoData();
            // Counted from the first day of the competência month through the effective end,
            // inclusive; an end of 20/05/2021 for competência 05/2021 gives 19 + 1 = 20.
            retorno.TotalDiasAfastamento = (int) ocorrenciaFim.Subtract(dataCompetenciaInicio).TotalDays + 1;

            var desligamentoMesCompetencia = !string.IsNullOrWhiteSpace(funcionario.DemissaoData) && funcionario.DemissaoData.Substring(0, 6) == comp;

            // If no strategy matches the classification, the Inicio strategy is used; if that is
            // missing too, the day count is 0 and no working days are computed.
            var strategy = _strategyServices.FirstOrDefault(f => f.TipoCalculo == afastamentoCalculo) ??
                        _strategyServices.FirstOrDefault(f => f.TipoCalculo == AfastamentoCalculo.Inicio);

            // CalcularDias must run before the holiday filter below, because that filter and the
            // working-day count read the strategy's CompetenciaInicio and CompetenciaFim
            // afterwards.
            var totalDias = strategy?.CalcularDias(ocorrenciaInicio, ocorrenciaFim, dataCompetenciaInicio, dataCompetenciaFim, desligamentoMesCompetencia) ?? 0;

            // Days of an occurrence classified as Anterior go only to DiasAfastamentoAnterior;
            // every other classification counts them in the month.
            retorno.DiasAfastamentoMes = afastamentoCalculo == AfastamentoCalculo.Anterior ? 0 : totalDias;
            retorno.DiasAfastamentoAnterior = afastamentoCalculo == AfastamentoCalculo.Anterior ? totalDias : 0;

            // The calendar repository reads from a sibling directory found by replacing the
            // "\GPS\" path segment with "\TRI\".
            _calendaaaaRepository.DiretorioTri = dirGps.Replace("\\GPS\\", "\\TRI\\");
            _calendaaaaRepository.DiretorioTemplate = dirTemplates;

            var feriados = new List<CalendaaaaViewModel>();

            //Feriados por estado
            feriados.AddRange(_calendaaaaRepository.RetornarFeriados(dataCompetenciaInicio));

            //Feriado nacionais
            feriados.AddRange(_calendaaaaRepository.RetornarFeriadosNacionais(dataCompetenciaInicio));
            // Each holiday's DiaMes is placed as a date within the competência month, and holidays
            // outside the strategy's window are dropped, so only holidays during the leave are
            // counted.
            if (strategy != null) feriados.RemoveAll(f => dataCompetenciaInicio.AddDays(f.DiaMes - 1) < strategy.CompetenciaInicio.Date || dataCompetenciaInicio.AddDays(f.DiaMes - 1) > strategy.CompetenciaFim.Date);

            // The calendar service splits the remaining holidays into two counts, using the
            // company's state, its IBGE code and the union code from the admission.
            var (item1, item2) = _calendarioService.RetornarQtdFeriados(funcionario.Empresa.EnderecoUf, funcionario.Empresa.GpsCodigoIbge,
                funcionario.AdmissaoCodigoSindicato, feriados);

            //Feriados CCT ou Estado
            var qtdFeriados = item1;
            //Feriados CCT sindicato
            var qtdFeriadosMunicipais = item2;

            // Working and non-working days are counted over the strategy's window, less the
            // holidays; with no strategy both are 0.
            var dias = strategy != null ? _calendarioService.RetornarDiasUteisNaoUteis(strategy.CompetenciaInicio, strategy.CompetenciaFim,
                qtdFeriados, qtdFeriadosMunicipais) : (0, 0);

            retorno.TotalDiasUteis = dias.Item1;
            retorno.TotalDiasNaoUteis = dias.Item2;

            return retorno;
        }
    }
}
