using System;
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet
{
    /// <summary>
    /// One type reads both an event body and an error body ("status", "error", "message", "path").
    /// On an error body EventoId and the type ids read as 0 and EventoAtivo as false. TimeStamp is
    /// a non-nullable DateTime, so a missing "timestamp" gives DateTime.MinValue. A JSON null or an
    /// unparsable date there makes deserialization throw. Status is an int, so a non-numeric
    /// "status" also throws. The other responses keep these fields as strings.
    /// </summary>
    public class ApiEventosReponse
    {
        /// <summary>
        /// Gets or sets the evento identifier.
        /// </summary>
        /// <value>
        /// The evento identifier.
        /// </value>
        [JsonProperty("id")]
        public int EventoId { get; set; }

        /// <summary>
        /// Gets or sets the evento codigo.
        /// </summary>
        /// <value>
        /// The evento codigo.
        /// </value>
        [JsonProperty("externoid")]
        public string EventoCodigo { get; set; }

        /// <summary>
        /// Gets or sets the evento descricao.
        /// </summary>
        /// <value>
        /// The evento descricao.
        /// </value>
        [JsonProperty("nome")]
        public string EventoDescricao { get; set; }

        /// <summary>
        /// Gets or sets the evento complemento.
        /// </summary>
        /// <value>
        /// The evento complemento.
        /// </value>
        [JsonProperty("complemento")]
        public string EventoComplemento { get; set; }

        /// <summary>
        /// Gets or sets the evento observacao.
        /// </summary>
        /// <value>
        /// The evento observacao.
        /// </value>
        [JsonProperty("observacao")]
        public string EventoObservacao { get; set; }

        /// <summary>
        /// Gets or sets the type of the evento tipo unidade.
        /// </summary>
        /// <value>
        /// The type of the evento tipo unidade.
        /// </value>
        [JsonProperty("tipounidadeId")]
        public int EventoTipoUnidade { get; set; }

        /// <summary>
        /// Gets or sets the type of the evento tipo natureza.
        /// </summary>
        /// <value>
        /// The type of the evento tipo natureza.
        /// </value>
        [JsonProperty("tiponaturezaId")]
        public int EventoTipoNatureza { get; set; }

        /// <summary>
        /// Gets or sets the type of the evento.
        /// </summary>
        /// <value>
        /// The type of the evento.
        /// </value>
        [JsonProperty("tipoeventoId")]
        public int EventoTipo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ApiEventosReponse"/> is evento ativo.
        /// </summary>
        /// <value>
        ///   <c>true</c> if evento ativo; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty("ativo")]
        public bool EventoAtivo { get; set; }

        /// <summary>
        /// Gets or sets the type configuracao.
        /// </summary>
        /// <value>
        /// The type configuracao.
        /// </value>
        [JsonProperty("tipoConfiguracao")]
        public string TipoConfiguracao { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        [JsonProperty("timestamp")]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        [JsonProperty("message")]
        public string Message { get; set; }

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
