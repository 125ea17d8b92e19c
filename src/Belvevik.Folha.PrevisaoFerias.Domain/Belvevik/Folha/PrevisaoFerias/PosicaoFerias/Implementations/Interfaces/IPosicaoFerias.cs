/*
 * Returns the full sequence of vacation positions for one employee of one company. It takes the
 * same directory, user, company, employee and parameter inputs that the period handlers receive.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.Interfaces
{
    public interface IPosicaoFerias
    {
        IEnumerable<FeriasPosicaoViewModel> GetFeriasPosicao(string diretorioGps, string diretorioTemplate, string usuarioGap, EmpresaViewModel empresa,
                                                             FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter);
    }
}
