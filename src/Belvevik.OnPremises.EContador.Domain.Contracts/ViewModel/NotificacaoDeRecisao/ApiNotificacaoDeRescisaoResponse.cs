using Newtonsoft.Json;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao
{
    /// <summary>
    /// Solicitacao is a non-nullable DateTime, so a missing "solicitacao" gives DateTime.MinValue,
    /// and a JSON null makes deserialization throw. TipoDesligamentoId and Simulacao fall back to 0
    /// and false when absent, so the same type can also hold an error body. In that case only
    /// timestamp, status, error, message and path are filled, and MensagemError receives the
    /// "message" key.
    /// </summary>
    public class ApiNotificacaoDeRescisaoResponse
    {
        /// <summary>
        /// Gets or sets the empresa externo identifier.
        /// </summary>
        /// <value>
        /// The empresa externo identifier.
        /// </value>
        [JsonProperty("empresaExternoId")]
        public string EmpresaExternoId { get; set; }

        /// <summary>
        /// Gets or sets the funcionario externo identifier.
        /// </summary>
        /// <value>
        /// The funcionario externo identifier.
        /// </value>
        [JsonProperty("funcionarioExternoId")]
        public string FuncionarioExternoId { get; set; }

        /// <summary>
        /// Gets or sets the documento.
        /// </summary>
        /// <value>
        /// The documento.
        /// </value>
        [JsonProperty("documento")]
        public string Documento { get; set; }

        /// <summary>
        /// Gets or sets the tipo aviso previo.
        /// </summary>
        /// <value>
        /// The tipo aviso previo.
        /// </value>
        [JsonProperty("tipoAvisoPrevio")]
        public string TipoAvisoPrevio { get; set; }

        /// <summary>
        /// Gets or sets the emissor.
        /// </summary>
        /// <value>
        /// The emissor.
        /// </value>
        [JsonProperty("emissor")]
        public string Emissor { get; set; }

        /// <summary>
        /// Gets or sets the solicitacao.
        /// </summary>
        /// <value>
        /// The solicitacao.
        /// </value>
        [JsonProperty("solicitacao")]
        public DateTime Solicitacao { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ApiNotificacaoDeRescisaoResponse"/> is simulacao.
        /// </summary>
        /// <value>
        ///   <c>true</c> if simulacao; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("simulacao")]
        public bool Simulacao { get; set; }

        /// <summary>
        /// Gets or sets the tipo desligamento identifier.
        /// </summary>
        /// <value>
        /// The tipo desligamento identifier.
        /// </value>
        [JsonProperty("tipoDesligamentoId")]
        public int TipoDesligamentoId { get; set; }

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
        /// Gets or sets the mensagem error.
        /// </summary>
        /// <value>
        /// The mensagem error.
        /// </value>
        [JsonProperty("message")]
        public string MensagemError { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
