/*
 * Contract for a keyed cache whose entries are stored with a time span, read with the try pattern
 * and removed by key.
 */
using System;

namespace Telvorix.Core.Domain.Interfaces.Caches
{
    public interface ICache
    {

        TResult CreateOrUpdate<TResult>(string key, TResult result, TimeSpan timeSpan);

        TResult Create<TResult>(string key, TResult result, TimeSpan timeSpan);

        bool TryGetValue<TResult>(string key, out TResult result);

        bool Remove(string key);
    }
}
