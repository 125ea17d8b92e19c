/*
 * Contract for storing API endpoint descriptions, checking whether one is known, checking a user
 * context's permission for it, and listing matching descriptions.
 */
using System.Collections.Generic;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Domain.Interfaces.Security
{
    public interface IApiSecurity
    {
        void Save(ApiDescriptionViewModel api);
        bool Has(ApiDescriptionViewModel api);
        bool Haspermission(ApiDescriptionViewModel api, IUserContext userContext);
        IEnumerable<ApiDescriptionViewModel> Get(ApiDescriptionViewModel api);
    }
}
