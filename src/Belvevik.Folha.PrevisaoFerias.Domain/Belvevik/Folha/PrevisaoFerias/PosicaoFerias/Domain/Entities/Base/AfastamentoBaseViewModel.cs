/*
 * Holds the company, employee and HR division codes that AfastamentoViewModel inherits, each
 * starting as an empty string.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base
{
    public class AfastamentoBaseViewModel
    {
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string DivisaoRh { get; set; } = string.Empty;
    }
}
