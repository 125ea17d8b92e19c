/*
 * Variant of the month count that consults suspension data found under the given directories and
 * codes.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos
{
    public interface IAvosComSuspensaoAppServiceHandler
    {
        int Calcular(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime inicio, DateTime fim, bool gerarNovoPeriodoFim);
    }
}
