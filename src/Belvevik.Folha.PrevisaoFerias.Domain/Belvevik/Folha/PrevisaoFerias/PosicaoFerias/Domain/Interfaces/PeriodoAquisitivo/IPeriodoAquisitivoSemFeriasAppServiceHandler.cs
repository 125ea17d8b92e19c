/*
 * Declares how to build the position of an acquisition period that has no vacation recorded. It
 * covers one employee of one company within caller-given start and end dates, and each call
 * returns a single FeriasPosicaoViewModel.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    public interface IPeriodoAquisitivoSemFeriasAppServiceHandler
    {
        /// <summary>
        /// Unlike PopularPeriodo, this method also takes a FeriasPosicaoParameter, so run-level
        /// settings can travel with the period bounds.
        /// </summary>
        FeriasPosicaoViewModel RetornarPeriodoAquisitivoSemFerias(string diretorioGps, string diretorioTemplate, string usuarioGap, DateTime periodoInicio, DateTime periodoFim,
                                                                EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter);

        FeriasPosicaoViewModel PopularPeriodo(string diretorioGps, string diretorioTemplate, string usuarioGap, DateTime periodoInicio, DateTime periodoFim,
                                             EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario);
    }
}
