/*
 * Argument bag for a multi-database get. It carries a database name pattern, a command, skip,
 * limit and descending-order values, totals, and JSON serializer settings.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public class CouchDBContextMultiDatabaseHelperGetArgs<TInput, TOutput>
    {
        public string DatabasePattern { get; set; }

        public string Command { get; set; }

        public int Skip { get; set; }

        public int Limit { get; set; }

        public bool OrderDesc { get; set; }

        public IEnumerable<int> Totals { get; set; }

        public JsonSerializerSettings JsonSerializerSettings { get; set; }

        /// <summary>
        /// Maps one TInput value to a sequence of TOutput, so each input can yield zero, one or
        /// many outputs.
        /// </summary>
        public Func<TInput, IEnumerable<TOutput>> ResultSelect { get; set; }
    }
}
