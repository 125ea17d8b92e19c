/*
 * Contract reporting suspension data for an employee between two dates: either the full
 * SuspensaoViewModel from the provisional-measures module, or just whether any suspension exists.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface IPeriodoComSuspensaoAppServiceHandler
    {
        SuspensaoViewModel RetornarPeriodoComSuspensao(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime inicio, DateTime fim);
        bool PossuiSuspensao(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime inicio, DateTime fim);
    }
}
