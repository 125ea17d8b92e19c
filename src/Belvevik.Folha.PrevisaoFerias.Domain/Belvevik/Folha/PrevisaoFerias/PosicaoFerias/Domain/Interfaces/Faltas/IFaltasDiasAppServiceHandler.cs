/*
 * Contract returning an employee's absence total in days for a period, read through the given
 * directories.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas
{
    public interface IFaltasDiasAppServiceHandler
    {
        decimal RetornarFaltasDias(string diretorioGps, string diretorioTemplate, string empresa, string funcionario, DateTime periodoInicio, DateTime periodoFim);
    }
}
