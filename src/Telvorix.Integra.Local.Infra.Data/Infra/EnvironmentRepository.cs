/*
 * Answers three read-only queries against CouchDB through the shared context: whether the server
 * responds, whether a named database exists and is compacting, and which design documents a
 * database holds. Each handler blocks on the async context call. It then reads only the JSON
 * fields it needs through anonymous-type deserialization, so every other field in the response is
 * ignored.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class EnvironmentRepository :
        Core.Domain.Interfaces.Queries.IQueryHandler<EnvironmentDataBaseConnectionTestModel, bool>,
        Core.Domain.Interfaces.Queries.IQueryHandler<EnvironmentDataBaseInfoRequestModel, EnvironmentDataBaseInfoModel>,
        Core.Domain.Interfaces.Queries.IQueryHandler<EnvironmentDataBaseDesignDocsRequestModel, IEnumerable<string>>
    {
        private readonly ICouchDBContext _couchDBContext;

        public EnvironmentRepository(ICouchDBContext couchDBContext)
        {
            _couchDBContext = couchDBContext
              ?? throw new ArgumentNullException(nameof(couchDBContext));
        }

        /// <summary>
        /// Succeeds only when the request completes without throwing; any failure surfaces as the
        /// exception itself rather than as a false result.
        /// </summary>
        public bool Handle(EnvironmentDataBaseConnectionTestModel query)
        {
            _couchDBContext
                .GetAsync(string.Empty)
                .GetAwaiter()
                .GetResult();

            return true;
        }

        public EnvironmentDataBaseInfoModel Handle(EnvironmentDataBaseInfoRequestModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            try
            {
                string jsonResult = _couchDBContext
                    .GetAsync(query.Database)
                    .GetAwaiter()
                    .GetResult();

                // Serves only as a shape template: every field other than compact_running is
                // skipped, and a missing field leaves the value false.
                var defineAnonymousType = new { compact_running = false };
                var dataBaseInfo = JsonConvert.DeserializeAnonymousType(
                    jsonResult,
                    defineAnonymousType);

                return new EnvironmentDataBaseInfoModel
                {
                    Exists = true,
                    CompactRunning = dataBaseInfo.compact_running
                };
            }
            catch (Exception exception)
            {
                // A missing database is detected by the status code in the exception message;
                // every other failure is rethrown with its original stack.
                if (exception.Message.Contains("404"))
                {
                    return new EnvironmentDataBaseInfoModel
                    {
                        Exists = false
                    };
                }
                throw;
            }
        }

        public IEnumerable<string> Handle(EnvironmentDataBaseDesignDocsRequestModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            // Key range covering every id that starts with "_design/": '0' sorts right after '/',
            // so "_design0" bounds the range just past those ids.
            string path = "_all_docs?startkey=\"_design/\"&endkey=\"_design0\"";

            string jsonResult = _couchDBContext
                .GetAsync(query.Database, path)
                .GetAwaiter()
                .GetResult();

            var defineAnonymousType = new { rows = new[] { new { id = string.Empty } } };
            var dataBaseInfo = JsonConvert.DeserializeAnonymousType(jsonResult, defineAnonymousType);

            return dataBaseInfo.rows.Select(r => r.id).ToArray();
        }
    }
}
