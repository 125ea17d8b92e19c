/*
 * Fetches occurrences as OcorrenciasViewModel lists for three uses: thirteenth salary, patronal,
 * and vacation loss.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface IOcorrenciasService
    {
        /// <summary>
        /// Only this variant takes a termination date (as a string) and the ignore-event flag.
        /// </summary>
        IEnumerable<OcorrenciasViewModel> GetDecimo(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, string dataDesligamento, bool verificarParametroDesconsiraEvento);

        IEnumerable<OcorrenciasViewModel> GetPatronal(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim);

        /// <summary>
        /// validarData is required here, whereas on IGpsFunc04Repository.RetornarOcorrencias it is
        /// optional.
        /// </summary>
        IEnumerable<OcorrenciasViewModel> GetPerdaFerias(string dirGps, string dirTemplates, string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, bool validarData);
    }
}
