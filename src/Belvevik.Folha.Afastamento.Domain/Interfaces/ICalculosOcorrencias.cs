/*
 * Calculation steps for one occurrence against a competência. These cover days before the period,
 * days inside the period, days already paid, total leave days, and per-competência details.
 * Further members check accident or illness avos, group processed occurrences into an
 * AfastamentoInformacao, test for the auxílio or seguro flag, and classify the leave as an
 * AfastamentoCalculo value.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface ICalculosOcorrencias
    {
        int RetonarQntDiasAfastamentoAteInicioPeriodo(DateTime dataInicio, GpsFunc04ViewModel ocorrencia);
        int RetonarQntDiasAfastamentoDentroPeriodo(DateTime dataInicio, DateTime dataFinal, GpsFunc04ViewModel ocorrencia);
        /// <summary>
        /// The patronalDecimo flag lets one method serve both the patronal calculation and the
        /// thirteenth-salary calculation.
        /// </summary>
        int RetonarQntDiasPagosAteMesAnterior(DateTime competencia, GpsFunc04ViewModel ocorrencia, bool patronalDecimo);
        int RetonarQntDiasTotalAfastamento(DateTime competencia, bool proporcionalFixoTrintaDias, GpsFunc04ViewModel ocorrencia);
        /// <summary>
        /// ultimoDiaProporcionalidade matches
        /// ProporcionalidadeViewModel.UltimoDiasProporcionalidade. calcularOcorrenciaUnica switches
        /// to working on a single occurrence.
        /// </summary>
        AfastamentoCompetenciaViewModel RetonarInformacoesAfastamentosCompetencia(string dirGps, string dirTemplates, DateTime competencia, GpsFunc04ViewModel ocorrencia, bool verificarParametroDesconsiraEvento, GpsFuncionarioViewModel funcionario, int ultimoDiaProporcionalidade, bool calcularOcorrenciaUnica);
        bool TemAvosAcidenteTrabalhoDoenca(bool acidenteTrabalho, DateTime competencia, IEnumerable<OcorrenciasViewModel> ocorrencias); 
        AfastamentoInformacao RetornarDadosAfastamento(string empresaCodigo, string funcionarioCodigo, IEnumerable<OcorrenciasViewModel> ocorrencias);
        /// <summary>
        /// Takes directory paths alongside the code, unlike
        /// IGpsTabOcoRepository.RetonarOcorrenciaAuxilioSeguro, which reads them from properties.
        /// </summary>
        bool RetonarOcorrenciaAuxilioSeguro(string dirGps, string dirTemplate, string codigo);
        /// <summary>
        /// The occurrence start and end arrive as strings and are mapped to Integral, Inicio, Fim,
        /// InicioEFim or Anterior.
        /// </summary>
        AfastamentoCalculo RetornarTipoFuncionarioAfastamento(DateTime competencia, string ocorrenciaInicio, string ocorrenciaFim);
    }
}
