/*
 * Maps a vacation-forecast record by its snake_case keys, in one type that also receives the
 * timestamp, status, error, message and path fields of an error body.
 */
using System;
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias
{
    public class ApiPrevisaoFeriasResponse
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("funcionarioId")]
        public long FuncionarioId { get; set; }

        [JsonProperty("empresaId")]
        public long EmpresaId { get; set; }

        /// <summary>
        /// AquisitivoDe, AquisitivoAte and Vencimento are not nullable, so a missing key leaves
        /// DateTime.MinValue, while LimiteConcessao stays null.
        /// </summary>
        [JsonProperty("aquisitivo_de")]
        public DateTime AquisitivoDe { get; set; }

        [JsonProperty("aquisitivo_ate")]
        public DateTime AquisitivoAte { get; set; }

        [JsonProperty("vencimento")]
        public DateTime Vencimento { get; set; }

        [JsonProperty("limite_concessao")]
        public DateTime? LimiteConcessao { get; set; }

        [JsonProperty("timestamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// The "message" key fills MensagemError; on an error body the ids read 0.
        /// </summary>
        [JsonProperty("message")]
        public string MensagemError { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
