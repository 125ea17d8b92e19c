/*
 * Bulk detail query for several message Ids in one database, with flags for including and
 * decompressing Data and for a database marked unknown.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageQueryDetailBulkModel
    {
        /// <summary>
        /// Database falls back to this name when unset or empty; an assigned empty string stays
        /// stored but still reads back as this name.
        /// </summary>
        private readonly string _legacyDatabaseName = "telvorix-integra-messages";

        private string _database;
        // DO NOT CREATE JSON DEFAULT VALUE

        // DEFAULT VALUE DEFAULT IS DONE BY CLIENT CODE
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling =
                    Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public string Database
        {
            get
            {
                if (!string.IsNullOrEmpty(this._database))
                {
                    return this._database;
                }

                return this._legacyDatabaseName;
            }
            set
            {
                this._database = value;
            }
        }

        public bool IsUnknownDatabase { get; set; }

        public IEnumerable<Guid> Ids { get; set; }

        public bool IncludeData { get; set; }

        public bool DecompressData { get; set; }
    }
}
