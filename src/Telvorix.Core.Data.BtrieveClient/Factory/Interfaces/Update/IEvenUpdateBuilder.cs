/*
 * Even gives the string value for the member picked by ISetUpdateBuilder.OnSet, then returns to
 * IWhereUpdateBuilder.
 */
using System;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update
{
    public interface IEvenUpdateBuilder<TEntity> where TEntity : class, new()
    {
        IWhereUpdateBuilder<TEntity> Even(String value);
    }
}
