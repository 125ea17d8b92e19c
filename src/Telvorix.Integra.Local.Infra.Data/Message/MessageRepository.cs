/*
 * Keeps messages as CouchDB JSON documents through the multi-database helper. The current database
 * name comes from the current date, and all message databases, legacy one included, are found by
 * one name pattern. Writes serialize the model with the message contract resolver and leave out
 * nulls, and any Data goes into an attachment. The revision CouchDB returns is stored on the model
 * for the next update or delete. Bulk reads group ids by database and can fetch the attachment and
 * unzip gzip data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Infra.Data.Message.Contract;
using Telvorix.Integra.Local.Infra.Data.Message.ContractResolver;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    /// <summary>
    /// Repositório de mensagens: uma base de dados CouchDB por mês (telvorix-integra-messages-yyyyMM),
    /// documentos em camelCase e o dado da mensagem no anexo data.bin.
    /// </summary>
    public class MessageRepository : IMessageRepository
                                   , IQueryHandler<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>
                                   , IQueryHandler<MessageQueryDataSizeModel, int>
                                   , IQueryHandler<MessageDatabasesMarkCacheForUpdateModel, bool>
    {
        /// <summary>
        /// This must equal the name the contract resolver writes for the attachment, or reads will
        /// not find the data.
        /// </summary>
        private const string AttachmentName = "data.bin";
        /// <summary>
        /// Compared with a message's Compression value to decide whether read data is decompressed.
        /// </summary>
        private const string GzipCompression = "gzip";

        private readonly ICoucbDBContextMultiDatabaseHelper _couchDBContextMultiDatabaseHelper;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IGZipCompression _gzipCompression;
        /// <summary>
        /// NullValueHandling.Ignore keeps null properties out of the documents, so the null Rev set
        /// by Add is not sent at all.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = MessageSerializeContractResolver.Instance,
            NullValueHandling = NullValueHandling.Ignore
        };

        public MessageRepository(ICoucbDBContextMultiDatabaseHelper couchDBContextMultiDatabaseHelper, IDateTimeRepository dateTimeRepository, IGZipCompression gzipCompression)
        {
            _couchDBContextMultiDatabaseHelper = couchDBContextMultiDatabaseHelper ?? throw new ArgumentNullException(nameof(couchDBContextMultiDatabaseHelper));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _gzipCompression = gzipCompression ?? throw new ArgumentNullException(nameof(gzipCompression));
        }

        public string DatabaseLegacyName => "telvorix-integra-messages";

        /// <summary>
        /// The doubled braces give a literal {6}, so the pattern matches the legacy name alone or
        /// followed by a dash and exactly six digits, but not five.
        /// </summary>
        public string DatabasePattern => $"^{DatabaseLegacyName}(-\\d{{6}})?$";

        private ICouchDBContext Context => _couchDBContextMultiDatabaseHelper.Context;

        /// <summary>
        /// Passed to the helper as a method group, so the name is computed when the helper needs
        /// it; the suffix is the year and month of GetNow.
        /// </summary>
        public string GetCurrentDatabaseName() => $"{DatabaseLegacyName}-{_dateTimeRepository.GetNow():yyyyMM}";

        public string CreateCurrentDatabaseIfNotExists()
        {
            // Blocks on the async helper. result.Value true marks a newly created database, and
            // only then is MessageDatabaseCreated raised.
            var result = _couchDBContextMultiDatabaseHelper.CreateCurrentDatabaseIfNotExistsAsync(DatabasePattern, GetCurrentDatabaseName).GetAwaiter().GetResult();
            if (result.Value)
            {
                MessageDatabaseCreated.Raise(new MessageDatabaseCreatedEventModel { Database = result.Database });
            }

            return result.Database;
        }

        public async Task DeleteOldestDatabasesAsync(int purgeMessageDataBasesToKeepCount)
        {
            // ToList materializes the result once, so Any and the event see the same list; the
            // event fires only when at least one database was deleted.
            var deleted = (await _couchDBContextMultiDatabaseHelper.DeleteOlderDatabasesAsync(DatabasePattern, purgeMessageDataBasesToKeepCount, GetCurrentDatabaseName).ConfigureAwait(false)).ToList();
            if (deleted.Any())
            {
                MessageDatabaseDeleted.Raise(new MessageDatabaseDeletedEventModel { Databases = deleted });
            }
        }

        public int Add(MessageModel entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // A message still pointing at the legacy database is moved to the current one before
            // posting.
            if (entity.Database == DatabaseLegacyName)
            {
                entity.Database = CreateCurrentDatabaseIfNotExists();
            }

            // Rev is cleared so POST creates a new document instead of sending an old revision;
            // since nulls are ignored, it is left out of the JSON.
            entity.Rev = null;
            string result = Context.PostAsync(entity.Database, string.Empty, Serialize(entity)).GetAwaiter().GetResult();
            // The rev from CouchDB's response is kept on the model; Update and Remove rely on it
            // being current.
            entity.Rev = JObject.Parse(result).Value<string>("rev");
            // Returns 1 for every call that returns normally; failures surface as exceptions from
            // the blocked call.
            return 1;
        }

        public int Update(MessageModel entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // PUT by id replaces the document. The serialized Rev must be the latest one from Add,
            // Update or a read, or CouchDB rejects the write as a conflict.
            string result = Context.PutAsync(entity.Database, entity.Id.ToString(), Serialize(entity)).GetAwaiter().GetResult();
            entity.Rev = JObject.Parse(result).Value<string>("rev");
            return 1;
        }

        public int Remove(MessageModel entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // Needs the Rev from the last write or read, for the same reason as Update.
            Context.DeleteAsync(entity.Database, entity.Id.ToString(), entity.Rev).GetAwaiter().GetResult();
            return 1;
        }

        public MessageModel GetById(int id) => throw new NotSupportedException("As mensagens são identificadas por Guid.");

        public IEnumerable<MessageModel> Handle(MessageQueryDetailBulkModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // Null Ids are treated as empty, giving an empty result without any CouchDB request.
            var ids = (query.Ids ?? Enumerable.Empty<Guid>()).Select(id => id.ToString()).ToList();
            if (!ids.Any())
            {
                return Enumerable.Empty<MessageModel>();
            }

            // With an unknown database the helper locates each id, and ids it cannot place get a
            // null database and are dropped. Otherwise all ids go into one group under
            // query.Database; for example, ids a and b with query.Database "x" give a single group
            // "x" holding both.
            var idsByDatabase = query.IsUnknownDatabase
                ? _couchDBContextMultiDatabaseHelper.FindDatabasesForIdsAsync(DatabasePattern, ids, GetCurrentDatabaseName).GetAwaiter().GetResult()
                    .Where(item => item.Database != null)
                    .GroupBy(item => item.Database, item => item.Value)
                : ids.GroupBy(_ => query.Database);

            var messages = new List<MessageModel>();
            foreach (var databaseIds in idsByDatabase)
            {
                // One _all_docs request per database, with the ids as keys; include_docs asks for
                // the full documents.
                string json = Context.PostAsync(databaseIds.Key, "_all_docs?include_docs=true", JsonConvert.SerializeObject(new { keys = databaseIds })).GetAwaiter().GetResult();
                // Rows for ids that are missing or deleted carry no doc and are skipped, so the
                // result can hold fewer messages than ids.
                foreach (var message in JsonConvert.DeserializeObject<MessagesContract>(json, _jsonSerializerSettings).Rows.Select(row => row.Doc).Where(doc => doc != null))
                {
                    // Database is set from the group key, so a later Update or Remove targets the
                    // database where the document was found.
                    message.Database = databaseIds.Key;
                    // Data is fetched only when the query asks for it and the document lists a
                    // data.bin attachment; otherwise Data stays as deserialized.
                    if (query.IncludeData && (message.Attachments as JObject)?[AttachmentName] != null)
                    {
                        message.Data = Context.GetAttachmentAsync(message.Database, message.Id.ToString(), AttachmentName).GetAwaiter().GetResult();
                        // Decompression needs both DecompressData and the gzip marker. Compression
                        // is then cleared, so the model matches its now raw Data.
                        if (query.DecompressData && message.Compression == GzipCompression)
                        {
                            message.Data = _gzipCompression.Decompress(message.Data);
                            message.Compression = null;
                        }
                    }

                    messages.Add(message);
                }
            }

            return messages;
        }

        public int Handle(MessageQueryDataSizeModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // Returns the size reported for the data.bin attachment of one message, in the given
            // database.
            return Context.GetAttachmentSizeAsync(query.Database, query.Id.ToString(), AttachmentName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Cache marking is delegated to the helper for every database matching the pattern.
        /// </summary>
        public bool Handle(MessageDatabasesMarkCacheForUpdateModel query) => _couchDBContextMultiDatabaseHelper.MarkCacheForUpdate(DatabasePattern);

        private string Serialize(MessageModel entity)
        {
            // Only non-null Data becomes an attachment. A model without Data keeps whatever
            // Attachments it already had, such as the value from a read.
            if (entity.Data != null)
            {
                // Attachments on the model itself is replaced, so serializing changes the object
                // that was passed in.
                entity.Attachments = new MessageAttachmentsContract(entity.Data);
            }

            return JsonConvert.SerializeObject(entity, _jsonSerializerSettings);
        }
    }
}
