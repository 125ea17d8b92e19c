/*
 * Binds the API's JSON reply for a user to properties, with the camel-case wire names given
 * through JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    /// <summary>
    /// Resposta da API do eContador ao cadastro/exclusão de um usuário.
    /// </summary>
    public class ApiUsuario
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("externoId")]
        public string ExternoId { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Ativo is read as a string here, while ApiUsuarioRequest sends it as a bool.
        /// </summary>
        [JsonProperty("ativo")]
        public string Ativo { get; set; }

        [JsonProperty("senha")]
        public string Senha { get; set; }

        [JsonProperty("empresaPermissaoAcesso")]
        public IEnumerable<string> EmpresaPermissaoAcesso { get; set; }

        /// <summary>
        /// The JSON message field lands in Mensagem, so the C# name differs from the wire name.
        /// </summary>
        [JsonProperty("message")]
        public string Mensagem { get; set; }
    }
}
