/*
 * Loads an employee's absence occurrences from GPS data and turns each occurrence into a view
 * model of day counts, shaped for vacation loss, for GetDecimo and for employer contributions.
 * Each public method follows the same sequence. It rejects blank directories or codes, points the
 * employee, days and occurrence repositories at dirGps and dirTemplates, and checks that the
 * employee and the days configuration load. It then fetches the period's occurrences and computes
 * per-occurrence figures through ICalculosOcorrencias. The injected repositories keep the
 * directory values set by the last call. Any failed lookup returns an empty list rather than null.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    public class OcorrenciasService : IOcorrenciasService
    {
        /// <summary>
        /// These repositories only know where to read once their directory properties are assigned,
        /// so every method sets them before querying. _calculosOcorrencias holds the day-count
        /// rules applied to each occurrence.
        /// </summary>
        private readonly IGpsFunc04Repository _gpsFunc04Repository;
        private readonly IGpsDiasRepository _gpsDiasRepository;
        private readonly IGpsFuncionarioRepository _gpsFuncionarioRepository;
        private readonly ICalculosOcorrencias _calculosOcorrencias;

        public OcorrenciasService(IGpsFunc04Repository gpsFunc04Repository
            , IGpsDiasRepository gpsDiasRepository
            , IGpsFuncionarioRepository gpsFuncionarioRepository
            , ICalculosOcorrencias calculosOcorrencias)
        {
            _gpsFunc04Repository = gpsFunc04Repository;
            _gpsDiasRepository = gpsDiasRepository;
            _gpsFuncionarioRepository = gpsFuncionarioRepository;
            _calculosOcorrencias = calculosOcorrencias;
        }

        #region Métodos Públicos        

        #region Perda Férias
        /// <summary>
        /// For each occurrence in the period, gathers its related occurrences and then reports four
        /// things: days absent before dataInicio, days absent within the range, whether any part is
        /// open-ended, and the return date. validarData is passed unchanged to the occurrence
        /// query.
        /// </summary>
        public IEnumerable<OcorrenciasViewModel> GetPerdaFerias(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, bool validarData)
        {
            var listaOcorrencias = new List<OcorrenciasViewModel>();

            // Blank input yields an empty list, so callers such as PerdaFeriasService can pass the
            // result on without a null check.
            if (string.IsNullOrEmpty(dirGps) || string.IsNullOrEmpty(dirTemplates) || string.IsNullOrEmpty(empresaCodigo) || string.IsNullOrEmpty(funcionarioCodigo))
                return listaOcorrencias;

            _gpsFuncionarioRepository.DiretorioGps = dirGps;
            _gpsFuncionarioRepository.DiretorioTemplate = dirTemplates;
            // Only the existence of the employee and days models matters here; their contents are
            // not used in this method, but a missing one stops processing.
            if (_gpsFuncionarioRepository.GetModel(empresaCodigo, funcionarioCodigo) is null)
                return listaOcorrencias;

            _gpsDiasRepository.DiretorioGps = dirGps;
            _gpsDiasRepository.DiretorioTemplate = dirTemplates;
            if (_gpsDiasRepository.GetModel() is null)
                return listaOcorrencias;

            _gpsFunc04Repository.DirGps = dirGps;
            _gpsFunc04Repository.DirTemplates = dirTemplates;
            // A null result from the repository also ends with an empty list, not null.
            var ocorrenciasModels = _gpsFunc04Repository.RetornarOcorrencias(empresaCodigo, funcionarioCodigo, dataInicio, dataFim, validarData);
            if (ocorrenciasModels is null)
                return listaOcorrencias;

            foreach (var ocorrencia in ocorrenciasModels)
            {
                var listaOcorrenciasVinculadas = new List<Entities.Repositories.GpsFunc04ViewModel>();
                // An occurrence that has no linked occurrences but names a previous one is
                // followed back through earlier occurrences by its identification number.
                // Otherwise, the linked occurrences within the date range are gathered. Both calls
                // fill the same list through ref.
                if (!ocorrencia.TemOcorrenciasVinculadas && !string.IsNullOrWhiteSpace(ocorrencia.GpsFunc04Compl.OcorrenciaAnterior))
                    _gpsFunc04Repository.RetornarOcorrenciasAnteriores(ocorrencia.NumeroIdentificacao, ref listaOcorrenciasVinculadas);
                else
                    _gpsFunc04Repository.RetornarOcorrenciasVinculadas(dataInicio, dataFim, ocorrencia.NumeroIdentificacao, ref listaOcorrenciasVinculadas);

                // Sorting parses the stored start strings with ConverterFormatoData. The
                // chronological list is attached before the calculation calls below, which receive
                // the whole occurrence.
                ocorrencia.OcorrenciasVinculadas = listaOcorrenciasVinculadas.OrderBy(o => o.OcorrenciaInicio.ConverterFormatoData().Date).ToList();
                // True when the main occurrence or any linked one lacks an end date.
                var possuiOcorrenciasSemDataFim = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) || ocorrencia.OcorrenciasVinculadas.Any(a => string.IsNullOrWhiteSpace(a.OcorrenciaFim));
                // An occurrence without an end date is treated as returning at dataFim.
                var dataRetornoUltimaOcorrencia = string.IsNullOrWhiteSpace(ocorrencia.OcorrenciaFim) ? dataFim : ocorrencia.OcorrenciaFim.ConverterFormatoData();

                // Counting up to the day before dataInicio keeps the first day of the range out of
                // the "before" figure, so that day only appears in the within-period count.
                var diasAfastadoPeriodoAnterior = _calculosOcorrencias.RetonarQntDiasAfastamentoAteInicioPeriodo(dataInicio.AddDays(-1), ocorrencia);
                var diasAfastadoPeriodo = _calculosOcorrencias.RetonarQntDiasAfastamentoDentroPeriodo(dataInicio, dataFim, ocorrencia);

                listaOcorrencias.Add(new OcorrenciasViewModel
                {
                    DiasAfastamentoAnteriorPeriodo = diasAfastadoPeriodoAnterior,
                    DiasAfastamentoDentroPeriodo = diasAfastadoPeriodo,
                    PossuiOcorrenciaSemDataFim = possuiOcorrenciasSemDataFim,
                    DataRetornoUltimoAfastamento = dataRetornoUltimaOcorrencia
                });
            }

            return listaOcorrencias;
        }
        #endregion

        #region Gps Decimo
        /// <summary>
        /// Follows the same loading steps. In addition, dataDesligamento fills in a blank dismissal
        /// date, and an occurrence is added only when its competence breakdown reports an absence.
        /// </summary>
        public IEnumerable<OcorrenciasViewModel> GetDecimo(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, string dataDesligamento, bool verificarParametroDesconsiraEvento)
        {
            var listaOcorrencias = new List<OcorrenciasViewModel>();

            if (string.IsNullOrEmpty(dirGps) || string.IsNullOrEmpty(dirTemplates) || string.IsNullOrEmpty(empresaCodigo) || string.IsNullOrEmpty(funcionarioCodigo))
                return listaOcorrencias;

            _gpsFuncionarioRepository.DiretorioGps = dirGps;
            _gpsFuncionarioRepository.DiretorioTemplate = dirTemplates;
            var gpsFuncionarioModel = _gpsFuncionarioRepository.GetModel(empresaCodigo, funcionarioCodigo);
            if (gpsFuncionarioModel is null)
                return listaOcorrencias;

            // Writes into the model returned by the repository, and only replaces the stored date
            // when it is blank.
            gpsFuncionarioModel.DemissaoData = string.IsNullOrWhiteSpace(gpsFuncionarioModel.DemissaoData) ? dataDesligamento : gpsFuncionarioModel.DemissaoData;

            _gpsDiasRepository.DiretorioGps = dirGps;
            _gpsDiasRepository.DiretorioTemplate = dirTemplates;
            var gpsDiasModel = _gpsDiasRepository.GetModel();
            if (gpsDiasModel is null)
                return listaOcorrencias;

            _gpsFunc04Repository.DirGps = dirGps;
            _gpsFunc04Repository.DirTemplates = dirTemplates;
            // true is passed as the last argument, the one GetPerdaFerias exposes as validarData.
            var ocorrenciasModels = _gpsFunc04Repository.RetornarOcorrencias(empresaCodigo, funcionarioCodigo, dataInicio, dataFim, true);
            if (ocorrenciasModels is null)
                return listaOcorrencias;

            foreach (var ocorrencia in ocorrenciasModels)
            {
                // The proportionality depends only on salary type and dataInicio, so it comes out
                // the same for every occurrence in the loop.
                var proporcionalidade = gpsDiasModel.RetornarProporcionalidade(gpsFuncionarioModel.TipoSalario, dataInicio);
                int diasAfastamentoPeriodo = _calculosOcorrencias.RetonarQntDiasTotalAfastamento(dataInicio, proporcionalidade.ProporcionalFixoTritaDias, ocorrencia);
                int diasAfastadoAteMesAnterior = _calculosOcorrencias.RetonarQntDiasPagosAteMesAnterior(dataInicio, ocorrencia, true);
                // The trailing true flag and verificarParametroDesconsiraEvento are what set this
                // call apart from the one in GetPatronal, which passes false for both.
                var afastamentoCompetencia = _calculosOcorrencias.RetonarInformacoesAfastamentosCompetencia(dirGps, dirTemplates, dataInicio, ocorrencia, verificarParametroDesconsiraEvento, gpsFuncionarioModel, proporcionalidade.UltimoDiasProporcionalidade, true);

                // The employee counts as dismissed in this month when the first six characters of
                // DemissaoData equal dataInicio formatted as yyyyMM.
                var funcionarioDeslidadoMes = !string.IsNullOrWhiteSpace(gpsFuncionarioModel.DemissaoData) && gpsFuncionarioModel.DemissaoData.Substring(0, 6) == dataInicio.ToString("yyyyMM");
                // Zero means there is no dismissal date.
                var desligamentoDia = string.IsNullOrWhiteSpace(gpsFuncionarioModel.DemissaoData) ? 0 : gpsFuncionarioModel.DemissaoData.ConverterFormatoData().Day;

                // The aid value is copied as stored on the occurrence; PatronalService reads it
                // back for accident occurrences.
                var valorAuxilio = ocorrencia.ValorAuxilio;

                // Occurrences with no absence in this competence are dropped, so the result can be
                // shorter than the occurrence list.
                if (afastamentoCompetencia.PossueAfastamento)
                    listaOcorrencias.Add(new OcorrenciasViewModel
                    {
                        DiasAfastamentoTotal = diasAfastamentoPeriodo,
                        DiasAfastamentoAteMesAnterior = diasAfastadoAteMesAnterior,
                        DiasAfastadoCompetencia = afastamentoCompetencia.DiasAfastamento,
                        OcorrenciaUnica = afastamentoCompetencia.OcorrenciaUnica,
                        AcidenteTrabalho = afastamentoCompetencia.AcidenteTabalho,
                        FuncionarioDeslidadoMes = funcionarioDeslidadoMes,
                        DesligamentoDia = desligamentoDia,
                        ValorAuxilio = valorAuxilio
                    });
            }

            return listaOcorrencias;
        }
        #endregion

        #region Gps Patronais
        /// <summary>
        /// Resembles GetDecimo but without dismissal handling. It also requires at least one of the
        /// two configured events, and it returns every occurrence, including those with no absence
        /// in the competence. Each result carries the working and non-working split and the days
        /// the company pays.
        /// </summary>
        public IEnumerable<OcorrenciasViewModel> GetPatronal(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim)
        {
            var listaOcorrencias = new List<OcorrenciasViewModel>();

            if (string.IsNullOrEmpty(dirGps) || string.IsNullOrEmpty(dirTemplates) || string.IsNullOrEmpty(empresaCodigo) || string.IsNullOrEmpty(funcionarioCodigo))
                return listaOcorrencias;

            _gpsFuncionarioRepository.DiretorioGps = dirGps;
            _gpsFuncionarioRepository.DiretorioTemplate = dirTemplates;
            var gpsFuncionarioModel = _gpsFuncionarioRepository.GetModel(empresaCodigo, funcionarioCodigo);
            if (gpsFuncionarioModel is null)
                return listaOcorrencias;

            _gpsDiasRepository.DiretorioGps = dirGps;
            _gpsDiasRepository.DiretorioTemplate = dirTemplates;
            var gpsDiasModel = _gpsDiasRepository.GetModel();
            // Stops only when neither the medical-certificate event nor the employer-base event is
            // configured; either one is enough to continue.
            if (gpsDiasModel is null || (string.IsNullOrWhiteSpace(gpsDiasModel.EventoAtestadoMedico) && string.IsNullOrEmpty(gpsDiasModel.EventoBasePatronal)))
                return listaOcorrencias;

            _gpsFunc04Repository.DirGps = dirGps;
            _gpsFunc04Repository.DirTemplates = dirTemplates;
            // Unlike the other two methods, passes false as the last argument, the one
            // GetPerdaFerias names validarData.
            var ocorrenciasModels = _gpsFunc04Repository.RetornarOcorrencias(empresaCodigo, funcionarioCodigo, dataInicio, dataFim, false);
            if (ocorrenciasModels is null)
                return listaOcorrencias;

            foreach (var ocorrencia in ocorrenciasModels)
            {
                var proporcionalidade = gpsDiasModel.RetornarProporcionalidade(gpsFuncionarioModel.TipoSalario, dataInicio);
                int diasAfastamentoPeriodo = _calculosOcorrencias.RetonarQntDiasTotalAfastamento(dataInicio, proporcionalidade.ProporcionalFixoTritaDias, ocorrencia);
                int diasAfastadoAteMesAnterior = _calculosOcorrencias.RetonarQntDiasPagosAteMesAnterior(dataInicio, ocorrencia, false);
                var afastamentoCompetencia = _calculosOcorrencias.RetonarInformacoesAfastamentosCompetencia(dirGps, dirTemplates, dataInicio, ocorrencia, false, gpsFuncionarioModel, proporcionalidade.UltimoDiasProporcionalidade, false);

                // The occurrence code decides which of the two buckets receives the combined total
                // of earlier and period days; the other bucket stays 0.
                bool auxilioSeguro = _calculosOcorrencias.RetonarOcorrenciaAuxilioSeguro(dirGps, dirTemplates, ocorrencia.OcorrenciaCodigo);
                int diasAuxilioSeguro = auxilioSeguro ? diasAfastadoAteMesAnterior + diasAfastamentoPeriodo : 0;
                int diasSemAuxilioSeguro = auxilioSeguro ? 0 : diasAfastadoAteMesAnterior + diasAfastamentoPeriodo;

                // Days the company still pays are DiasPagosEmpresa minus the days counted before
                // this month, floored at 0. The payable days are the smaller of that remainder and
                // the days absent in the competence. For example, a remainder of 10 with 12 days
                // absent gives 10.
                var diasTotalAfastado = Math.Max(Constantes.DiasPagosEmpresa - diasAfastadoAteMesAnterior, 0);
                var diasPagarOcorrencia = diasTotalAfastado < afastamentoCompetencia.DiasAfastamento ? diasTotalAfastado : afastamentoCompetencia.DiasAfastamento;

                listaOcorrencias.Add(new OcorrenciasViewModel
                {
                    DiasAfastadoCompetencia = afastamentoCompetencia.DiasAfastamento,
                    DiasAfastamentoAteMesAnterior = diasAfastadoAteMesAnterior,
                    DiasAfastamentoTotal = diasAfastamentoPeriodo,
                    UltimoDiaProporcionalidade = proporcionalidade.UltimoDiasProporcionalidade,
                    DiasUteisAfastamento = afastamentoCompetencia.DiasUteis,
                    DiasNaoUteisAfastamento = afastamentoCompetencia.DiasNaoUteis,
                    BeneficicoConcedido = afastamentoCompetencia.BeneficicoConcedido,
                    PossueAfastamento = afastamentoCompetencia.PossueAfastamento,
                    DiasAuxSeguro = diasAuxilioSeguro,
                    DiasSemAuxSeguro = diasSemAuxilioSeguro,
                    ProporcionalCalendario = proporcionalidade.ProporcionalCalendario,
                    ProporcionalFixoTritaDias = proporcionalidade.ProporcionalFixoTritaDias,
                    EventoAtestado = gpsDiasModel.EventoAtestadoMedico,
                    EventoPrevidenciario = gpsDiasModel.EventoBasePatronal,
                    DiasaPagar = diasPagarOcorrencia
                });
            }

            return listaOcorrencias;
        }
        #endregion

        #endregion Métodos Públicos     
    }
}
