/*
 * Declares a handler that turns one employee's data into a sequence of complete-period positions.
 * It exposes the bounds it works with through the read-only PeriodoInicio and PeriodoFim
 * properties.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    /// <summary>
    /// Atenção para não confundir com a interface de período completo proporcional
    /// </summary>
    public interface IPeriodoCompletoAppServiceHandler
    {
        /// <summary>
        /// Both bounds are getter-only, so implementations set them and callers only read them. The
        /// interface does not say whether they hold values before RetornarPeriodoCompleto runs.
        /// </summary>
        DateTime PeriodoInicio { get; }

        DateTime PeriodoFim { get; }

        IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoCompleto(string diretorioGps, string diretorioTamplate, string usuarioGap, EmpresaViewModel empresa,
                                                                    FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter);

    }
}
