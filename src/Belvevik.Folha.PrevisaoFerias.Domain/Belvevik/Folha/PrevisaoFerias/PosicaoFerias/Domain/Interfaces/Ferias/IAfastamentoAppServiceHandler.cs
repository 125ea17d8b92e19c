/*
 * Contract returning, for an employee and a period, the leave outcome: a lost-period flag, the
 * days away and an optional return date.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface IAfastamentoAppServiceHandler
    {
        FeriasPosicaoAfastamentoViewModel RetornarFeriasAfastamento(string diretorioGps, string diretorioTemplate, string empresaCodigo,
                                                                    string funcionarioCodigo, DateTime periodoInicio, DateTime periodoFim);
    }
}
