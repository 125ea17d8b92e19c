/*
 * Company identity used in position output: code, legal name and CNPJ/CPF document number, all
 * empty by default.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class EmpresaViewModel
    {
        public string CodigoEmpresa { get; set; } = string.Empty;
        public string RazaoSocial { get; set; } = string.Empty;
        public string CnpjCpf { get; set; } = string.Empty;
    }
}
