/*
 * Base for ValorMensalViewModel carrying company code, employee code and item, each initialised to
 * an empty string.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base
{
    public class ValorMensalBaseViewModel
    {
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string Item { get; set; } = string.Empty;
    }
}
