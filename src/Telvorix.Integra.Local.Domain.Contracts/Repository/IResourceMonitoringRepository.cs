/*
 * Two-level key/value store for monitoring data, in which a session key maps to string keys with
 * object values. GetValue takes a default value, and SetValues writes several pairs into one
 * session at once.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IResourceMonitoringRepository
    {
        IEnumerable<KeyValuePair<string, IEnumerable<KeyValuePair<string, object>>>> GetAll();

        IEnumerable<KeyValuePair<string, object>> GetSession(string sessionKey);

        object GetValue(string sessionKey, string key, object defaultValue);

        void SetValue(string sessionKey, string key, object value);

        void SetValues(string sessionKey, params KeyValuePair<string, object>[] keyValuePairs);
    }
}
