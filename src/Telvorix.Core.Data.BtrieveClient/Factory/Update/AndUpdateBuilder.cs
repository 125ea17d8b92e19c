/*
 * Chains further conditions onto an update's where clause. Each And or Or first reports its
 * connector through the setCondition callback given at construction. It then adds the new
 * condition through WhereUpdateBuilder.Where, and Execute hands off to that same
 * WhereUpdateBuilder.
 */
using System;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Update
{
    internal class AndUpdateBuilder<TEntity> : IAndUpdateBuilder<TEntity>, IExecuteUpdateBuilder where TEntity : class, new()
    {
        private readonly WhereUpdateBuilder<TEntity> _whereUpdateBuilder;
        private readonly Action<Condition> _setCondition;

        public AndUpdateBuilder(WhereUpdateBuilder<TEntity> whereUpdateBuilder, Action<Condition> setCondition)
        {
            _whereUpdateBuilder = whereUpdateBuilder;
            _setCondition = setCondition;
        }

        /// <summary>
        /// The connector is reported through _setCondition before Where adds the new condition; the
        /// Or overload follows the same order.
        /// </summary>
        public IAndUpdateBuilder<TEntity> And(Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value,
            FieldDefinition definition)
        {
            _setCondition(Condition.And);
            return _whereUpdateBuilder.Where(prop, @operator, value, definition);
        }

        /// <summary>
        /// Defaults the field definition to LString; the Or overload at the end does the same.
        /// </summary>
        public IAndUpdateBuilder<TEntity> And(Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value)
        {
            return this.And(prop, @operator, value, FieldDefinition.LString);
        }

        public UpdateResult Execute(short keyNumber)
        {
            return _whereUpdateBuilder.Execute(keyNumber);
        }

        /// <summary>
        /// Uses key number 0 when none is given.
        /// </summary>
        public UpdateResult Execute()
        {
            return this.Execute(0);
        }

        public IAndUpdateBuilder<TEntity> Or(Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value,
            FieldDefinition definition)
        {
            _setCondition(Condition.Or);
            return _whereUpdateBuilder.Where(prop, @operator, value, definition);
        }

        public IAndUpdateBuilder<TEntity> Or(Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value)
        {
            return this.Or(prop, @operator, value, FieldDefinition.LString);
        }
    }
}
