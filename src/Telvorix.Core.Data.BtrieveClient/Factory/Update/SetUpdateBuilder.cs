/*
 * Starts an update chain: the constructor builds an EvenUpdateBuilder, which in turn builds the
 * WhereUpdateBuilder and passes along the file and the execute callback that receives values,
 * conditions and key number. OnSet forwards to that single EvenUpdateBuilder, so repeated calls
 * queue into the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using BtrCondition = Telvorix.Core.Data.BtrieveClient.Metadata.BtrCondition;

using BtrFile = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrFile;
namespace Telvorix.Core.Data.BtrieveClient.Factory.Update
{
    public class SetUpdateBuilder<TEntity> : ISetUpdateBuilder<TEntity> where TEntity : class, new()
    {
        private readonly EvenUpdateBuilder<TEntity> _evenBuilder;

        public SetUpdateBuilder(
            BtrFile file,
            Func<IEnumerable<UpdateValue>, IEnumerable<BtrCondition>,  short, UpdateResult> execute)
        {
            _evenBuilder = new EvenUpdateBuilder<TEntity>(file, execute);
        }

        public IEvenUpdateBuilder<TEntity> OnSet(Expression<Func<TEntity, object>> prop)
        {
            return _evenBuilder.OnSet(prop);
        }
    }
}
