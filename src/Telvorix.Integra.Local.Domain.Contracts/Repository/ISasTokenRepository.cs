/*
 * Contract that returns a SAS token as a Uri for the given SasTokenModel.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface ISasTokenRepository
    {
        Task<Uri> GetSasToken(SasTokenModel parametros);
    }
}
