/*
 * Maps a company record and an error body into one type, so a single deserialization serves both.
 * The data fields use camelCase keys. The timestamp, status, error, path and message keys share
 * the object with them, so on an error response the company fields stay at their defaults.
 */
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    public class ApiEmpresasResponse
    {
        /// <summary>
        /// Id is kept as text here, while other responses in this namespace use int or long ids.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("externoId")]
        public string ExternoId { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("uf")]
        public string Uf { get; set; }

        [JsonProperty("nomeFantasia")]
        public string NomeFantasia { get; set; }

        [JsonProperty("cpfCnpj")]
        public string CpfCnpj { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// A missing "ativa" key leaves this false.
        /// </summary>
        [JsonProperty("ativa")]
        public bool Ativa { get; set; }

        [JsonProperty("inscricaoEstadual")]
        public string InscricaoEstadual { get; set; }

        [JsonProperty("inscricaoMunicipal")]
        public string InscricaoMunicipal { get; set; }

        [JsonProperty("cep")]
        public string Cep { get; set; }

        [JsonProperty("codMunicipio")]
        public string CodMunicipio { get; set; }

        [JsonProperty("integra")]
        public string Integra { get; set; }

        [JsonProperty("endereco")]
        public string Endereco { get; set; }

        [JsonProperty("enderecoNumero")]
        public string EnderecoNumero { get; set; }

        [JsonProperty("enderecoComplemento")]
        public string EnderecoComplemento { get; set; }

        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [JsonProperty("atividade")]
        public string Atividade { get; set; }

        [JsonProperty("cnae")]
        public string Cnae { get; set; }

        [JsonProperty("cei")]
        public string Cei { get; set; }

        [JsonProperty("cadastro")]
        public string Cadastro { get; set; }

        [JsonProperty("telefone")]
        public string Telefone { get; set; }

        /// <summary>
        /// A missing key leaves this false, as with Ativa.
        /// </summary>
        [JsonProperty("controlaTransferenciaEntreTomadores")]
        public bool ControlaTransferenciaEntreTomadores { get; set; }

        [JsonProperty("usuarioPermissaoAcesso")]
        public string UsuarioPermissaoAcesso { get; set; }

        /// <summary>
        /// The "message" key lands in Mensagem, so callers check this field instead of a property
        /// named Message.
        /// </summary>
        [JsonProperty("message")]
        public string Mensagem { get; set; }

        [JsonProperty("regimeTributario")]
        public string RegimeTributario { get; set; }

        /// <summary>
        /// TimeStamp and Status are strings, so no date or number parsing is done on error bodies.
        /// </summary>
        [JsonProperty("timestamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
