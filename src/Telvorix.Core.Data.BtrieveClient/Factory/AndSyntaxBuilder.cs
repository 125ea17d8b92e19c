/*
 * Fluent continuation of a search. Each And or Or call first passes its connective to the owner's
 * setCondition delegate, then hands the property expression, operator, value and field definition
 * to the owner's where delegate, so all condition state stays with the object that built this one.
 * Every Get and GetAsync overload funnels into one private Get, which calls the complement
 * delegate with the optional projection, a row limit (0 when omitted) and an async flag.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Factory
{
	public class AndSyntaxBuilder<TEntity> : IAndSyntaxBuilder<TEntity>, ISearchBuilder<TEntity> where TEntity : class, new()
	{
		/// <summary>
		/// Adds one condition. Its returned builder is ignored and this instance is returned
		/// instead, so chained calls keep using the same delegates.
		/// </summary>
		private readonly Func<Expression<Func<TEntity, object>>, BtrOperator, string, FieldDefinition, IAndSyntaxBuilder<TEntity>> _where;
		private readonly Action<Condition> _setCondition;
		private readonly Func<Func<TEntity, TEntity>, int, bool, IEnumerable<TEntity>> _complement;

		public AndSyntaxBuilder(Func<Expression<Func<TEntity, object>>, BtrOperator, string, FieldDefinition, IAndSyntaxBuilder<TEntity>> where, Action<Condition> setCondition, Func<Func<TEntity, TEntity>, int, bool, IEnumerable<TEntity>> complement)
		{
			this._where = where;
			this._setCondition = setCondition;
			this._complement = complement;
		}

		public IAndSyntaxBuilder<TEntity> And(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value, FieldDefinition definition)
		{
			// The connective is recorded before the condition it introduces is added, and the
			// owner's delegates receive them in that order.
			this._setCondition(Condition.And);
			this._where(prop, @operator, value, definition);

			return this;
		}

		public IAndSyntaxBuilder<TEntity> And(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value)
		{
			// Without a definition, the value is treated as FieldDefinition.LString.
			return this.And(prop, @operator, value, FieldDefinition.LString);
		}

		public IAndSyntaxBuilder<TEntity> Or(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value, FieldDefinition definition)
		{
			this._setCondition(Condition.Or);
			this._where(prop, @operator, value, definition);

			return this;
		}

		public IAndSyntaxBuilder<TEntity> Or(Expression<Func<TEntity, object>> prop, BtrOperator @operator, string value)
		{
			return this.Or(prop, @operator, value, FieldDefinition.LString);
		}

		public IEnumerable<TEntity> Get()
		{
			return this.Get(null);
		}

		public IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement)
		{
			return this.Get(complement, 0);
		}

		public IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement, int top)
		{
			return this.Get(complement, top, false);
		}

		public IEnumerable<TEntity> Get(int top)
		{
			return this.Get(null, top);
		}

		public IEnumerable<TEntity> GetAsync()
		{
			return this.GetAsync(null);
		}

		public IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement)
		{
			return this.GetAsync(complement, 0);
		}

		/// <summary>
		/// Differs from Get only by passing true as the async flag; the result is still returned as
		/// an IEnumerable.
		/// </summary>
		public IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement, int top)
		{
			return this.Get(complement, top, true);
		}

		public IEnumerable<TEntity> GetAsync(int top)
		{
			return this.GetAsync(null, top);
		}

		private IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement, int top, bool isAsync)
		{
			return this._complement(complement, top, isAsync);
		}
	}
}
