/*
 * Contract converting an employee's hour-based absences in a period into days using a monthly hour
 * base; FaltasHorasAppServiceHandler implements it.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas
{
    public interface IFaltasHorasAppServiceHandler
    {
        decimal RetornarHorasDias(string diretorioGps, string diretorioTemplate, string usuarioGap,
                                  string empresa, string funcionario, DateTime periodoInicio, DateTime periodoFim,
                                  decimal horaBaseMes);
    }
}
