/*
 * Collects operations as delegates to run later. Each Add method registers a callback that
 * receives an IEntitiesBuilder (plus UpdateValue items for update and insert) and returns this
 * builder for chaining. The two Execute methods return the delegates' result types.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata;
using System;
using System.Collections.Generic;
using System.Data;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IQueryBuilder
    {
        IQueryBuilder AddUpdate(Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> update);

        IQueryBuilder AddInsert(Func<IEntitiesBuilder, IEnumerable<UpdateValue>, ExecuteResult> insert);

        IQueryBuilder AddRemove(Func<IEntitiesBuilder, ExecuteResult> remove);

        IQueryBuilder AddReader(Func<IEntitiesBuilder, DataTable> reader);

        ExecuteResult ExecuteNonQuery();

        DataTable ExecuteReader();
    }
}
