/*
 * One processing entry for status output. It mirrors MessageProcessingStartVM without the receiver
 * and thread fields and adds ElapsedTime. Newtonsoft.Json writes each property under the
 * Portuguese label given in its attribute.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{

    public class MessageProcessingVM
    {
        [JsonProperty("Data/hora de início")]
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Null while the entry is still running.
        /// </summary>
        [JsonProperty("Data/hora de conclusão")]
        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// Seconds as a double; for example, a start at 10:00:00 and an end at 10:00:02.5 gives
        /// 2.5. Nothing here derives it from the two times, so whoever fills it must keep the three
        /// fields consistent.
        /// </summary>
        [JsonProperty("Tempo de execução (segundos)")]
        public double ElapsedTime { get; set; }

        /// <summary>
        /// An int, so sizes above 2,147,483,647 bytes cannot be represented.
        /// </summary>
        [JsonProperty("Tamanho do arquivo (bytes)")]
        public int DataSize { get; set; }

        [JsonProperty("Identificação da mensagem")]
        public Guid Id { get; set; }

        [JsonProperty("Protocolo")]
        public Guid Protocol { get; set; }

        [JsonProperty("Sistema de destino")]
        public string SystemName { get; set; }

        [JsonProperty("Sistema de origem")]
        public string SourceSystemName { get; set; }

        [JsonProperty("Agrupador")]
        public string Grouper { get; set; }

        [JsonProperty("Propriedades")]
        public object Properties { get; set; }

        [JsonProperty("Sucesso")]
        public bool? Success { get; set; }

        [JsonProperty("Mensagens")]
        public IEnumerable<string> Messages { get; set; }
    }
}
