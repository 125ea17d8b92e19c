/*
 * One entry of a PostVM item list, serialized to JSON by Sender along with its parent.
 */
using System;

namespace Telvorix.Integra.Helper.ViewModel
{
    public class PostItemVM
    {
        public PostItemVM()
        {
        }

        public Guid OfertaGuid { get; set; }
        public Guid SistemaDestinoGuid { get; set; }
        public string Agrupador { get; set; }
        public Guid? Protocolo { get; set; } = default;
        public object Propriedades { get; set; }
        /// <summary>
        /// Json.NET writes byte arrays as base64 strings in the request body.
        /// </summary>
        public byte[] Data { get; set; }
        public string Compressao { get; set; }
    }
}
