/*
 * Fluent builder that describes one file operation. Each Set method returns the builder so calls
 * can chain, and the read-only properties expose what was set. The update, insert, remove and
 * reader delegates registered on IQueryBuilder receive this builder, so they read its state
 * through these properties. Merges and Join are ConcurrentDictionary maps keyed by string, so
 * entries can be added from several threads. Build closes the chain and returns nothing.
 */
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IEntitiesBuilder
    {
        String FileName { get; }

        string TemplateName { get; }

        String PathName { get; }

        IEnumerable<BtrField> Selected { get; }

        IEnumerable<BtrCondition> Conditions { get; }

        ConcurrentDictionary<string, BtrMerge> Merges { get; }

        ConcurrentDictionary<String, Func<Object, String, Object>> Join { get; }

        Int32 Top { get; }

        BtrFile File { get; }

        /// <summary>
        /// Int16, the same width as the short key number taken by IExecuteUpdateBuilder.Execute.
        /// </summary>
        Int16 KeyNumber { get; }

        String Key { get; }

        Boolean IsAsync { get; }

        BtrCommandType CommandType { get; }

        string CreatePath();

        Func<TEntity, TEntity> GetComplement<TEntity>();

        BtrDataBuffer CreateDataBuffer(Int32 numberOfRecords);


        IEntitiesBuilder SetFileName(String fileName);

        IEntitiesBuilder SetTemplate(String templateName);

        IEntitiesBuilder SetPathName(String pathName);

        IEntitiesBuilder SetSelected(IEnumerable<BtrField> selected);

        IEntitiesBuilder SetCondition(IEnumerable<BtrCondition> conditions);

        IEntitiesBuilder SetMerge(ConcurrentDictionary<String, BtrMerge> merge);

        IEntitiesBuilder SetJoin(ConcurrentDictionary<String, Func<Object, String, Object>> join);

        IEntitiesBuilder SetComplement<TEntity>(Func<TEntity, TEntity> complement) where TEntity : class, new();

        IEntitiesBuilder SetTop(Int32 top);

        IEntitiesBuilder SetCommandType(BtrCommandType commandType);

        IEntitiesBuilder SetAsync(Boolean isAsync);

        void Build();
    }
}
