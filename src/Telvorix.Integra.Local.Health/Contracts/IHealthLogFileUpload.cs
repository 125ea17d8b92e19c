/*
 * Lets Program trigger a log upload directly, given a date filter and an optional day count.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.Enum;

namespace Telvorix.Integra.Local.Health.Contracts
{
    public interface IHealthLogFileUpload
    {
        Task UploadLogFiles(DateSelectionVM filtroUltimaAlteracao, int? diasPassados);
    }
}
