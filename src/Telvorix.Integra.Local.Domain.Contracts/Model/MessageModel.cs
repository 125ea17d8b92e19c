/*
 * One message record, carrying routing Guids, timestamps, a try count, a result, a compression
 * label and raw Data. Database and PluginQueue never return null or empty: each getter falls back
 * to a fixed name, and the PluginQueue setter also normalizes names into the plugin- prefix form.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageModel
    {
        /// <summary>
        /// Fallback Database value whenever nothing or an empty string has been set.
        /// </summary>
        private readonly string _legacyDatabaseName = "telvorix-integra-messages";

        /// <summary>
        /// Fallback PluginQueue value and the prefix used to build queue names.
        /// </summary>
        private readonly string _nullOrEmptyPluginQueue = "plugin";

        private string _database;
        // DO NOT CREATE JSON DEFAULT VALUE

        // DEFAULT VALUE DEFAULT IS DONE BY CLIENT CODE
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling =
                    Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public string Database
        {
            get
            {
                // Because the getter substitutes the fallback, serializing an unset instance
                // writes telvorix-integra-messages rather than null.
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

        private string _pluginQueue;
        // DO NOT CREATE JSON DEFAULT VALUE

        // DEFAULT VALUE DEFAULT IS DONE BY CLIENT CODE
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling =
                    Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public string PluginQueue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._pluginQueue))
                {
                    return this._pluginQueue;
                }

                return this._nullOrEmptyPluginQueue;
            }
            set
            {
                // Null, empty, or names already starting with plugin (invariant culture
                // comparison) are kept; others get the prefix. Example: orders becomes
                // plugin-orders, plugin-orders stays, and pluginx also stays because only the
                // start is compared.
                this._pluginQueue = string.IsNullOrEmpty(value) || value.StartsWith(this._nullOrEmptyPluginQueue, global::System.StringComparison.InvariantCulture) == true
                    ? value
                    : $"{this._nullOrEmptyPluginQueue}-{value}";
            }
        }

        /// <summary>
        /// Each new instance gets a fresh Guid; a deserialized or assigned value replaces it.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Rev { get; set; }

        public string Direction { get; set; }

        public int TryNumber { get; set; }

        public Guid Protocol { get; set; }

        public Guid Offer { get; set; }

        public Guid? OfferReturn { get; set; }

        public Guid System { get; set; }

        public string SystemName { get; set; }

        public Guid Type { get; set; }

        public string Plugin { get; set; }

        public string Grouper { get; set; }

        public Guid SourceSystem { get; set; }

        public string SourceSystemName { get; set; }

        public DateTime CreationDateTime { get; set; }

        public DateTime ReceivingDateTime { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public object Properties { get; set; }

        public bool Queued { get; set; }

        public DateTime QueuedDateTime { get; set; }

        public MessageResultModel Result { get; set; }

        public string Compression { get; set; }

        public byte[] Data { get; set; }

        public object Attachments { get; set; }
    }
}
