/*
 * Medical-record queries: official occurrence codes, the history for an identifier, and
 * occurrences before a start date.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Prontuario;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface IProntuarioService
    {
        IEnumerable<string> OcorrenciasOficiais(string dirG, string dirP);

        IEnumerable<ProntuarioViewModel> Historico(string dirG, string dirP, string identificador);

        /// <summary>
        /// Its parameters match IGpsFunc04Repository.RetornarOcorrenciasAnteriores, with the two
        /// directories added.
        /// </summary>
        IEnumerable<ProntuarioViewModel> Anteriores(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime periodoInicial);
    }
}
