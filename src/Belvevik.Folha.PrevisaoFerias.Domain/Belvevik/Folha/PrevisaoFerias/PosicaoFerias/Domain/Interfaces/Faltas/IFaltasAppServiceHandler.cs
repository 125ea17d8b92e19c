/*
 * Contract for totalling an employee's absences in a period, given the admission date and the
 * monthly base hours used for hour-to-day conversion.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas
{
    public interface IFaltasAppServiceHandler
    {
        decimal CalcularTotal(string diretorioGps, string diretorioTemplate, string usuarioGap,
                              string empresa, string funcionario, DateTime periodoInicio, DateTime periodoFim,
                              DateTime admissao, decimal horasBaseMes);
    }
}
