/*
 * Declares two lookups, each returning one FeriasViewModel for an employee, matched against a
 * given period end date or period start date.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces
{
    public interface IFeriasRepository
    {
        FeriasViewModel GetUltimoPeriodoFim(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoFim);

        FeriasViewModel GetUltimoPeriodoInicio(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoInico);
    }
}
