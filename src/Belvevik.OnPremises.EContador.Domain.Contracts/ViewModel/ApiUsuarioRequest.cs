using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    /// <summary>
    /// Corpo enviado à API do eContador para cadastrar, atualizar ou excluir um usuário.
    /// </summary>
    public class ApiUsuarioRequest
    {
        public string ExternoId { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public bool Ativo { get; set; }
        public IEnumerable<string> EmpresaPermissaoAcesso { get; set; }
    }
}
