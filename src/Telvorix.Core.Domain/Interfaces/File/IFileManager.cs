/*
 * Async contract for reading, saving and deleting byte-array files addressed by container and file
 * name.
 */
using System.Threading.Tasks;

namespace Telvorix.Core.Domain.Interfaces.File
{
    public interface IFileManager
    {
        Task<byte[]> ReadAsync(string containerName, string fileName);
        Task SaveAsync(string containerName, string fileName, byte[] content);
        Task DeleteAsync(string containerName, string fileName);
    }
}
