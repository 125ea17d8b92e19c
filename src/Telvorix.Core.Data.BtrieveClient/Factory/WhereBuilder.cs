/*
 * Builds a search over one entity type from a chain of conditions. Where resolves a member to a
 * field of the file held by the IEntitiesBuilder, queues the condition that field produces and
 * returns an AndSyntaxBuilder. That syntax builder is wired back to Where, SetCondition and Get,
 * so the whole chain adds to this instance's queue. Every Get and GetAsync overload ends in the
 * private Get, which configures the entities builder and passes it to the function given at
 * construction.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using BtrCondition = Telvorix.Core.Data.BtrieveClient.Metadata.BtrCondition;

using BtrField = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrField;
namespace Telvorix.Core.Data.BtrieveClient.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Extensions;
    using Metadata.Enums;
    using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;

    public sealed class WhereBuilder<TEntity> : IWhereBuilder<TEntity>, ISearchBuilder<TEntity> where TEntity : class, new()
    {
        private readonly Queue<BtrCondition> _conditions;
        private readonly IAndSyntaxBuilder<TEntity> _syntaxBuilder;
        private readonly Func<IEntitiesBuilder, IEnumerable<TEntity>> _builder;
        private readonly IEntitiesBuilder _entitiesBuilder;

        public WhereBuilder(Func<IEntitiesBuilder, IEnumerable<TEntity>> builder, IEntitiesBuilder entitiesBuilder)
        {
            _builder = builder;
            _entitiesBuilder = entitiesBuilder;
            _conditions = new Queue<BtrCondition>();
            // Hands its own methods to the syntax builder, so conditions added later in the chain
            // land in the same _conditions queue.
            _syntaxBuilder = new AndSyntaxBuilder<TEntity>(Where, SetCondition, Get);
        }

        public IAndSyntaxBuilder<TEntity> Where(
            Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value,
            FieldDefinition definition,
            Condition condition)
        {
            var name = prop.GetMemberName();
            // Field names are trimmed before comparing with the member name; no match raises
            // ArgumentNullException naming the field.
            var field = _entitiesBuilder.File.Fields.FirstOrDefault(c => c.Field.Trim() == name);

            if (field == null)
            {
                throw new ArgumentNullException("Campo " + name + " não encontrado");
            }

            _conditions.Enqueue(field.Where(@operator, value, definition, condition));

            return _syntaxBuilder;
        }

        public IAndSyntaxBuilder<TEntity> Where(
            Expression<Func<TEntity, object>> prop,
            BtrOperator @operator,
            string value,
            FieldDefinition definition)
        {
            // Each condition starts as End; SetCondition, which the syntax builder receives, can
            // later replace the connector of the last queued condition.
            return this.Where(prop, @operator, value, definition, Condition.End);
        }

        public IAndSyntaxBuilder<TEntity> Where(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value)
        {
            // Defaults the field definition to LString.
            return this.Where(prop, @operator, value, FieldDefinition.LString);
        }

        public IEnumerable<TEntity> Get()
        {
            // The cast selects the overload taking a complement; no complement and top 0 follow
            // from there.
            return Get((Func<TEntity, TEntity>)null);
        }

        public IEnumerable<TEntity> Get(int top)
        {
            return Get(null, top);
        }

        public IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement)
        {
            return Get(complement, 0);
        }

        public IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement, int top)
        {
            return Get(complement, top, false);
        }

        /// <summary>
        /// The GetAsync overloads differ from Get only by passing true as the async flag to the
        /// private Get, and still return IEnumerable.
        /// </summary>
        public IEnumerable<TEntity> GetAsync()
        {
            return GetAsync((Func<TEntity, TEntity>)null);
        }

        public IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement)
        {
            return GetAsync(complement, 0);
        }

        public IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement, int top)
        {
            return Get(complement, top, true);
        }

        public IEnumerable<TEntity> GetAsync(int top)
        {
            return GetAsync(null, top);
        }

        /// <summary>
        /// Sets complement, top and async flag on the entities builder, passes the condition queue
        /// last, and returns whatever _builder produces.
        /// </summary>
        private IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement, int top, bool isAsync)
        {
            return _builder(_entitiesBuilder
                .SetComplement(complement)
                .SetTop(top)
                .SetAsync(isAsync)
                .SetCondition(_conditions));
        }

        /// <summary>
        /// Sets the connector on the most recent condition; with no condition queued, it does
        /// nothing.
        /// </summary>
        private void SetCondition(Condition condition)
        {
            if (_conditions.Any())
            {
                _conditions.Last().Condicao = condition;
            }
        }
    }
}
