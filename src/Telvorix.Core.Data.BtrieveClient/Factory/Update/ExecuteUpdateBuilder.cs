/*
 * Implements IExecuteUpdateBuilder over a context manager, file name, path and BtrFile kept from
 * construction. Execute returns a new UpdateResult built from 0 for any key number, and the
 * parameterless overload passes key 0.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using UpdateResult = Telvorix.Core.Data.BtrieveClient.Metadata.UpdateResult;

using BtrFile = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrFile;
namespace Telvorix.Core.Data.BtrieveClient.Factory.Update
{
    public class ExecuteUpdateBuilder : IExecuteUpdateBuilder
    {
        private readonly IContextManager _contextManager;
        private readonly string _fileName;
        private readonly string _path;
        private readonly BtrFile _file;

        public ExecuteUpdateBuilder(IContextManager contextManager, string fileName, string path, BtrFile file)
        {
            _contextManager = contextManager;
            _fileName = fileName;
            _path = path;
            _file = file;
        }

        public UpdateResult Execute(short keyNumber)
        {
            return new UpdateResult(0);
        }

        public UpdateResult Execute()
        {
            return Execute(0);
        }
    }
}
