/*
 * Bundles the inputs for one employee's vacation position run: the companies to report against,
 * the employee, and the shared run options. None of the three is initialised, so each is null
 * until a caller sets it.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros
{
    public class FeriasPosicaoEmpresaParameter
    {
        public IEnumerable<EmpresaViewModel> Empresas { get; set; }
        public FeriasPosicaoFuncionarioViewModel Funcionario { get; set; }
        public FeriasPosicaoParameter FeriasPosicaoParameter { get; set; }
    }
}
