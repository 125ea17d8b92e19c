/*
 * Response body read through Newtonsoft.Json, mapping camelCase JSON keys to a user-like record.
 * It holds id, external id, name, email, active flag and password as strings, plus the companies
 * it may access and an error message.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos
{
  public  class ApiDocumentosResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("externoId")]
        public string ExternoId { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }
        
        [JsonProperty ("email")]
        public string Email { get; set; }

        [JsonProperty("ativo")]
        public string Ativo { get; set; }

        [JsonProperty("senha")]
        public string Senha { get; set; }

        [JsonProperty("empresaPermissaoAcesso")]
        public IEnumerable<string> EmpresaPermissaoAcesso { get; set; }

        [JsonProperty("message")]
        public string MensagemErro { get; set; }
    }
}
