/*
 * Delegate giving an async result plus an out flag saying whether it handled the call.
 */
using System.Threading.Tasks;

namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public delegate Task<TResult> CoucbDBContextMultiDatabaseActionHandler<TResult>(out bool handled);
}
