/*
 * Ends an update chain. The short overload picks the key number that the update uses.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update
{
    public interface IExecuteUpdateBuilder 
    {
        UpdateResult Execute(short keyNumber);

        UpdateResult Execute();
    }
}
