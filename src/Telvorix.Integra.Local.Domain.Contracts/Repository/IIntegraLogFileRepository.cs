/*
 * Contract for uploading a log file described by a LogFileUploadModel.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IIntegraLogFileRepository
    {
        Task Upload(LogFileUploadModel parametros);
    }
}
