namespace Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoUsuario
{
    using System.Collections.Generic;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoUsuario;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

    /// <summary>
    /// Camada que define as propriedades que serao usadas para fazer a interface entre as propriedades do Belvevik RM e API do ContadorVirtual.
    /// </summary>
    public class UsuarioRequest : IUsuarioRequest
    {
        /// <summary>
        /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
        /// Retornando assim a model utilizada na integração com a API.
        /// </summary>
        /// <param name="lstUsuarioEmpresas">Necessario uma lista com os Ids das empresas que o usuario tera acesso no cliente.</param>
        /// <returns>Retorna a ApiUsuarioRequest com as propriedades necessarias para fazer a chamada da API criar e/ou retornar um usuario.</returns>
        public ApiUsuarioRequest RetornarUsuarioRequest(IntegracaoUsuario usuario, IEnumerable<string> lstUsuarioEmpresas)
        {
            // A null usuario yields an empty request with default properties, never null.
            if (usuario == null)
            {
                return new ApiUsuarioRequest();
            }

            // Only the Excluir command marks the user inactive. Every other command sends Ativo as
            // true. The company id list is passed on exactly as received.
            return new ApiUsuarioRequest
            {
                Nome = usuario.Nome,
                Senha = usuario.Senha,
                Ativo = usuario.IntegracaoComando != ComandoIntegracao.Excluir,
                Email = usuario.Email,
                ExternoId = usuario.ExternoId,
                EmpresaPermissaoAcesso = lstUsuarioEmpresas
            };
        }
    }
}
