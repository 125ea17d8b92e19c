/*
 * Base for FeriasViewModel carrying company, employee, HR division and competence codes; every
 * property is virtual and starts as an empty string, not null.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base
{
    public class FeriasBaseViewModel
    {
        public virtual string EmpresaCodigo { get; set; } = string.Empty;
        public virtual string FuncionarioCodigo { get; set; } = string.Empty;
        public virtual string DivisaoRh { get; set; } = string.Empty;
        public virtual string Competencia { get; set; } = string.Empty;
    }
}
