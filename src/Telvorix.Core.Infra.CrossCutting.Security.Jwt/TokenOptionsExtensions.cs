/*
 * Builds the string key JwtTokenManager uses for its static token, lock and status-code
 * dictionaries.
 */
using System;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Infra.CrossCutting.Security.Jwt
{
    public static class TokenOptionsExtensions
    {
        public static string GetCacheKey(this JwtTokenOptions tokenOptions)
        {
            if (tokenOptions == null)
            {
                throw new ArgumentNullException(nameof(tokenOptions));
            }

            // Null members concatenate as empty strings.
            return tokenOptions.Address + tokenOptions.ClientId + tokenOptions.Scope;
        }
    }
}
