/*
 * Collects the where conditions for an update and then runs it. Each Where finds the matching
 * field of the file by its trimmed name, builds a BtrCondition from it, queues that condition and
 * returns an AndUpdateBuilder. Execute passes three things to the execute delegate: the set values
 * gathered by EvenUpdateBuilder, the queued conditions in insertion order, and a key number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Update
{
    internal class WhereUpdateBuilder<TEntity> : IWhereUpdateBuilder<TEntity> where TEntity : class, new()
    {
        private readonly EvenUpdateBuilder<TEntity> _evenUpdateBuilder;
        private readonly BtrFile _file;
        private readonly Func<IEnumerable<UpdateValue>, IEnumerable<BtrCondition>, short, UpdateResult> _execute;
        private readonly Queue<BtrCondition> _conditions;
        private readonly AndUpdateBuilder<TEntity> _andUpdateBuilder;

        public WhereUpdateBuilder(EvenUpdateBuilder<TEntity> evenUpdateBuilder, 
                                  BtrFile file,
                                  Func<IEnumerable<UpdateValue>, IEnumerable<BtrCondition>, short, UpdateResult> execute)
        {            
            _evenUpdateBuilder = evenUpdateBuilder;
            _file = file;
            _execute = execute;
            _conditions = new Queue<BtrCondition>();
            // SetCondition is passed in so that the AndUpdateBuilder can change the Condicao of
            // the most recently queued condition.
            _andUpdateBuilder = new AndUpdateBuilder<TEntity>(this, SetCondition);
        }

        /// <summary>
        /// Returns null if no execute delegate was supplied.
        /// </summary>
        public UpdateResult Execute(short keyNumber) => _execute?.Invoke(_evenUpdateBuilder.UpdateValues, _conditions, keyNumber);
        public UpdateResult Execute() => this.Execute(0);

        public IEvenUpdateBuilder<TEntity> OnSet(Expression<Func<TEntity, object>> prop) => _evenUpdateBuilder.OnSet(prop);

        public IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value, FieldDefinition definition, Condition condition)
        {
            var name = prop.GetMemberName();
            // Stored names are trimmed before comparison, so a padded field named "CODE  " matches
            // a member named CODE.
            var field = _file.Fields.FirstOrDefault(c => c.Field.Trim() == name);
            // An unknown member name throws ArgumentNullException, with the field name in the
            // message.
            if (field == null)
                throw new ArgumentNullException($"Campo {name} não encontrado");
            _conditions.Enqueue(field.Where(@operator, value, definition, condition));
            return _andUpdateBuilder;
        }
        
        /// <summary>
        /// A new condition is marked Condition.End until SetCondition replaces that value. The
        /// shortest overload also defaults the definition to LString.
        /// </summary>
        public IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value, FieldDefinition definition) => Where(prop, @operator, value, definition, Condition.End);

        public IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value) => Where(prop, @operator, value, FieldDefinition.LString);

        private void SetCondition(Condition condition)
        {
            // With an empty queue this does nothing. Last walks the whole queue to reach the
            // newest item.
            if(_conditions.Any())
                _conditions.Last().Condicao = condition;
        }
    }
}
