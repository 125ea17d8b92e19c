/*
 * Contract for the entitled vacation days of an acquisition period. It has overloads for normal
 * and suspended periods, and a flag that chooses whether a suspension produces a new period end.
 * AvosCalculado is a read-only month count exposed beside the calculations.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface IDiasDireitoAppServiceHandler
    {
        int AvosCalculado { get; }
        double CalcularDiasDireito(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim, bool suspensaoGeraNovoPeriodoFim);
        /// <summary>
        /// Same inputs as the overload above, without the suspension flag.
        /// </summary>
        double CalcularDiasDireito(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim);
        double CalcularDiasDireitoPeriodoNormal(DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim);
        double CalcularDiasDireitoPeriodoSuspenso(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim, bool suspensaoGeraNovoPeriodoFim);
    }
}
