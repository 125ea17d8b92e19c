/*
 * Employee record with string admission and dismissal dates, Condicao and TipoSalario typed by
 * CodicaoFuncionario and SalarioTipo, a decimal base salary, and a nested company record created
 * empty so Empresa is non-null on construction.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class GpsFuncionarioViewModel
    {
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string AdmissaoData { get; set; } = string.Empty;
        public string DemissaoData { get; set; } = string.Empty;
        public CodicaoFuncionario Condicao { get; set; }
        public SalarioTipo TipoSalario { get; set; }
        public decimal SalarioBaseAtual { get; set; } = 0;
        /// <summary>
        /// Unlike the other strings here it has no initializer, so it is null until assigned.
        /// </summary>
        public string AdmissaoCodigoSindicato { get; set; }
        public PrgEmpresaViewModel Empresa { get; set; } = new PrgEmpresaViewModel();
    }
}
