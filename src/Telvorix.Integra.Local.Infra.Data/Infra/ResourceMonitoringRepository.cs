/*
 * Keeps in-memory monitoring values grouped by session key, with each session a thread-safe map
 * from key to object that is created on its first write. Readers get lazily projected sequences,
 * writers overwrite existing values, and nothing is ever removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class ResourceMonitoringRepository : IResourceMonitoringRepository
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _data = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

        /// <summary>
        /// The result is evaluated lazily over the live dictionaries, so enumerating it later
        /// reflects writes made in between. ConcurrentDictionary enumeration does not throw on
        /// concurrent changes, but it is not a snapshot.
        /// </summary>
        public IEnumerable<KeyValuePair<string, IEnumerable<KeyValuePair<string, object>>>> GetAll()
        {
            return _data.Select(session =>
            {
                var data = session.Value.Select(e => new KeyValuePair<string, object>(e.Key, e.Value));
                return new KeyValuePair<string, IEnumerable<KeyValuePair<string, object>>>(session.Key, data);
            });
        }

        public IEnumerable<KeyValuePair<string, object>> GetSession(string sessionKey)
        {
            if (!_data.TryGetValue(sessionKey, out var sessionData))
            {
                // An unknown session gives an empty sequence rather than null.
                return new KeyValuePair<string, object>[0];
            }

            return sessionData.Select(e => new KeyValuePair<string, object>(e.Key, e.Value));
        }

        /// <summary>
        /// Returns defaultValue when either the session or the key is missing, without creating the
        /// session.
        /// </summary>
        public object GetValue(string sessionKey, string key, object defaultValue)
        {
            if (_data.TryGetValue(sessionKey, out var sessionData) && sessionData.TryGetValue(key, out var value))
            {
                return value;
            }

            return defaultValue;
        }

        public void SetValue(string sessionKey, string key, object value)
        {
            // The session map is created on first use. An existing value for the key is replaced,
            // so the last writer wins.
            var sessionData = _data.GetOrAdd(sessionKey, _ => new ConcurrentDictionary<string, object>());
            sessionData.AddOrUpdate(key, value, (oldKey, oldValue) => value);
        }

        /// <summary>
        /// Each pair is written separately, so readers may see some pairs before the rest, and a
        /// key repeated in the array ends with its last value. A null array throws, while an empty
        /// one still creates the session.
        /// </summary>
        public void SetValues(string sessionKey, params KeyValuePair<string, object>[] keyValuePairs)
        {
            if (keyValuePairs == null)
            {
                throw new ArgumentNullException(nameof(keyValuePairs));
            }

            var sessionData = _data.GetOrAdd(sessionKey, _ => new ConcurrentDictionary<string, object>());
            foreach (var kv in keyValuePairs)
            {
                sessionData.AddOrUpdate(kv.Key, kv.Value, (oldKey, oldValue) => kv.Value);
            }
        }
    }
}
