/*
 * Collects the field and value pairs for an update. OnSet resolves an entity member to a field of
 * the BtrFile and queues a new UpdateValue. Even adds a value to the most recently queued one and
 * returns the WhereUpdateBuilder this instance created, so calls go OnSet then Even.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using BtrCondition = Telvorix.Core.Data.BtrieveClient.Metadata.BtrCondition;
using BtrFile = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrFile;
using BtrField = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrField;
using UpdateResult = Telvorix.Core.Data.BtrieveClient.Metadata.UpdateResult;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Update
{
    public class EvenUpdateBuilder<TEntity> : IEvenUpdateBuilder<TEntity> where TEntity : class, new()
    {
        private readonly ConcurrentQueue<Metadata.UpdateValue> _updateValues;
        private readonly WhereUpdateBuilder<TEntity> _whereUpdateBuilder;
        private readonly BtrFile _file;

        /// <summary>
        /// Returns a snapshot array of the queued values in the order they were set.
        /// </summary>
        internal IEnumerable<Metadata.UpdateValue> UpdateValues
        {
            get { return _updateValues.ToArray(); }
        }

        public EvenUpdateBuilder(
            BtrFile file,
            Func<IEnumerable<Metadata.UpdateValue>, IEnumerable<BtrCondition>, short, UpdateResult> execute)
        {
            _file = file;
            _updateValues = new ConcurrentQueue<Metadata.UpdateValue>();
            // Passes itself, the file and the execute callback to the where builder that Even
            // hands back.
            _whereUpdateBuilder = new WhereUpdateBuilder<TEntity>(this, _file, execute);
        }

        public IWhereUpdateBuilder<TEntity> Even(string value)
        {
            // Last() throws InvalidOperationException if OnSet has not yet queued a value.
            _updateValues.Last().AddValue(value);
            return _whereUpdateBuilder;
        }

        internal IEvenUpdateBuilder<TEntity> OnSet(Expression<Func<TEntity, object>> prop)
        {
            var name = prop.GetMemberName();
            // Compares the member name with each field name after trimming its surrounding spaces;
            // an unknown name raises ArgumentNullException with the name in its message.
            var field = _file.Fields.FirstOrDefault(c => c.Field.Trim() == name);

            if (field == null)
            {
                throw new ArgumentNullException("Campo " + name + " não encontrado");
            }

            _updateValues.Enqueue(new Metadata.UpdateValue(field));
            return this;
        }
    }
}
