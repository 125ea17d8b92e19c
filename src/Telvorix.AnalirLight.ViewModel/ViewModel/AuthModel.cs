/*
 * User data deserialized from the UsuarioAnalir endpoint. LoginViewModel reads only TipoUsuarioId,
 * rejecting 1 and 3 and treating 0 as not found, and TemModuloAnalir, which must be true.
 */
using Telvorix.AnalirLight.Core;

namespace Telvorix.AnalirLight.ViewModel.ViewModel
{
    public class UsuarioAnalirViewModel
    {
        public string Login { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
        public short SituacaoUsuario { get; internal set; }
        public string Email { get; internal set; }
        public string CodigoCol { get; set; }
        public string CodigoBimer { get; set; }
        public string RazaoSocial { get; set; }
        public string CnpjEmpresaLicenciada { get; set; }
        public bool TemModuloAnalir { get; set; }
        public short TipoUsuarioId { get; set; }
    }
}
