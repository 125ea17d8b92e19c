/*
 * Reads occurrence records (GpsFunc04ViewModel) for an employee. They can be fetched by company
 * and employee within a date range, by a linking identifier, or as occurrences earlier than a
 * start date. It also exposes a validity check for one occurrence against a period.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories
{
    public interface IGpsFunc04Repository
    {
        /// <summary>
        /// validarData defaults to true, so callers that omit it get the date-checked lookup;
        /// IOcorrenciasService.GetPerdaFerias exposes the same flag to its callers.
        /// </summary>
        IEnumerable<GpsFunc04ViewModel> RetornarOcorrencias(string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, bool validarData = true);

        IEnumerable<GpsFunc04ViewModel> RetornarOcorrenciasVinculadas(string identificador);

        IEnumerable<GpsFunc04ViewModel> RetornarOcorrenciasAnteriores(string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime dataInicio);

        /// <summary>
        /// Needs a GpsProOcorrenciasViewModel, such as the one returned by
        /// IGpsProOcorrenciasRepository.GetModel. The occurrence start and end are passed as
        /// strings here, not as DateTime values.
        /// </summary>
        bool OcorrenciaValida(string ocorrenciaCodigo, DateTime dataInicio, DateTime dataFim, string ocorrenciaInicio, string ocorrenciaFim, bool validarData, GpsProOcorrenciasViewModel proOcorrencias);

        /// <summary>
        /// Because the list is passed by ref, this overload can add to the caller's list or replace
        /// the caller's variable outright. The caller's list must already exist before the call.
        /// </summary>
        void RetornarOcorrenciasVinculadas(DateTime dataInicio, DateTime dataFim, string identificador, ref List<GpsFunc04ViewModel> ocorrencias);

        /// <summary>
        /// Works the same way as the ref overload above: the results arrive through the caller's
        /// list rather than as a return value.
        /// </summary>
        void RetornarOcorrenciasAnteriores(string numeroIdentificador, ref List<GpsFunc04ViewModel> ocorrencias);

        string DirGps { get; set; }

        string DirTemplates { get; set; }
    }
}
