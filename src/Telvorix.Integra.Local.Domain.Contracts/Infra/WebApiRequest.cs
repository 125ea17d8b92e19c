/*
 * Carries the JWT token options and the AdmEndpoint address for a web API call.
 */
using System;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Infra
{
    public class WebApiRequest
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri AdmEndpoint { get; set; }
    }
}
