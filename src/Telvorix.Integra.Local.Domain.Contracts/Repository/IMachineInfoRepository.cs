/*
 * Machine info contract: GetInfo returns a MachineInfoModel synchronously, and
 * UploadIfRequiredAsync takes an endpoint, numeroCol and JWT options.
 */
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using System;
using System.Threading.Tasks;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMachineInfoRepository
    {
        MachineInfoModel GetInfo();

        Task UploadIfRequiredAsync(Uri admEndpoint, string numeroCol, JwtTokenOptions jwtTokenOptions);
    }
}
