/*
 * Input for requesting a SAS token: a cancellation token, the web Adm endpoint and JWT token
 * options.
 */
using System.Threading;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class SasTokenModel
    {
        public CancellationToken CancellationToken { get; set; }

        public System.Uri WebAdmEndpoint { get; set; }

        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
