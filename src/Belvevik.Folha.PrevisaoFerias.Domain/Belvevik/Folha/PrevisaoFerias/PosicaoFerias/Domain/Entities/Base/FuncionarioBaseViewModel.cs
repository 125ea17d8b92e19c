/*
 * Base with virtual company and employee codes, both empty by default, extended by
 * FeriasPosicaoFuncionarioViewModel.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base
{
    public class FuncionarioBaseViewModel
    {
        public virtual string EmpresaCodigo { get; set; } = string.Empty;
        public virtual string FuncionarioCodigo { get; set; } = string.Empty;
    }
}
