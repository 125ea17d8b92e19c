using System;
using System.Threading;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    using Telvorix.Core.Domain.Models;

    /// <summary>
    /// Pull settings. A default CancellationToken cannot be cancelled, so set it to allow stopping
    /// the query.
    /// </summary>
    public class MessagePullingQueryConfigVM
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        /// <summary>
        /// Endpoint and AdmEndpoint are separate Uris and can point to different hosts.
        /// </summary>
        public Uri Endpoint { get; set; }

        /// <summary>
        /// Url para inserir fila do desktop
        /// </summary>
        public Uri AdmEndpoint { get; set; }

        public string NumeroCol { get; set; }

        /// <summary>
        /// Um token que pode ser utilizado para parar a query
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }
}
