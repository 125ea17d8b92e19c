/*
 * Contract producing the vacation position rows for one employee of one company, driven by the run
 * parameters and by the directories and user passed in. It returns them as a sequence of
 * FeriasPosicaoViewModel.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    public interface IPeriodoAquisitivoAppServiceHandler
    {
        IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoAquisitivo(string diretorioDirG, string diretorioTamplate, string usuarioGap,
                                                                      EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario,
                                                                      FeriasPosicaoParameter parameter);
    }
}
