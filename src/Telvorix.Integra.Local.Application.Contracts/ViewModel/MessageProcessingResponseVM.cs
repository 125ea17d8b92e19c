/*
 * Status snapshot of a processing service, written by Newtonsoft.Json with Portuguese labels as
 * the JSON keys. Both in-flight items and recently processed items use MessageProcessingVM.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageProcessingResponseVM
    {
        /// <summary>
        /// The JSON keys contain spaces and accents, and clients must match them exactly. Renaming
        /// a C# property does not change the output key.
        /// </summary>
        [JsonProperty("Nome do serviço")]
        public string Name { get; set; }

        [JsonProperty("Status do serviço")]
        public string Status { get; set; }

        [JsonProperty("Data e hora de início")]
        public DateTime Since { get; set; }

        [JsonProperty("Quantidade máxima de threads")]
        public int ThreadsMax { get; set; }

        [JsonProperty("Quantidade de threads atual")]
        public int ThreadsCount { get; set; }

        [JsonProperty("Quantidade de processamentos iniciados")]
        public long ProcessingCount { get; set; }

        [JsonProperty("Em processamento")]
        public IEnumerable<MessageProcessingVM> Processing { get; set; }

        [JsonProperty("Últimos processados")]
        public IEnumerable<MessageProcessingVM> History { get; set; }
    }
}
