using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios
{
    /// <summary>
    /// Every field is a string, including id, status and timestamp. Json.NET turns numeric JSON
    /// values into their text, so nothing is parsed as a number or date. "EmpresaId" is mapped with
    /// a capital E while the other keys are lowercase. Json.NET's case-insensitive fallback still
    /// matches "empresaId". On an error body the employee fields stay null and only the error
    /// fields are filled.
    /// </summary>
    public class ApiFuncionariosResponse
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the codigo.
        /// </summary>
        /// <value>
        /// The codigo.
        /// </value>
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        /// <summary>
        /// Gets or sets the nome.
        /// </summary>
        /// <value>
        /// The nome.
        /// </value>
        [JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Gets or sets the PIS.
        /// </summary>
        /// <value>
        /// The PIS.
        /// </value>
        [JsonProperty("pis")]
        public string Pis { get; set; }

        /// <summary>
        /// Gets or sets the empresa identifier.
        /// </summary>
        /// <value>
        /// The empresa identifier.
        /// </value>
        [JsonProperty("EmpresaId")]
        public string EmpresaId { get; set; }

        /// <summary>
        /// Gets or sets the departamento identifier.
        /// </summary>
        /// <value>
        /// The departamento identifier.
        /// </value>
        [JsonProperty("departamentoId")]
        public string DepartamentoId { get; set; }

        /// <summary>
        /// Gets or sets the foto identifier.
        /// </summary>
        /// <value>
        /// The foto identifier.
        /// </value>
        [JsonProperty("fotoId")]
        public string FotoId { get; set; }

        /// <summary>
        /// Gets or sets the externoid.
        /// </summary>
        /// <value>
        /// The externoid.
        /// </value>
        [JsonProperty("externoid")]
        public string Externoid { get; set; }

        /// <summary>
        /// Gets or sets the CPF.
        /// </summary>
        /// <value>
        /// The CPF.
        /// </value>
        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        [JsonProperty("timestamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the mensagem.
        /// </summary>
        /// <value>
        /// The mensagem.
        /// </value>
        [JsonProperty("message")]
        public string Mensagem { get; set; }
    }
}
