/*
 * BtrMerge describes another file for the map builder: its selected fields, the Where fields used
 * to find one matching record, its path and its template.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// Outro arquivo cujos campos Selected completam a entidade lida, achado pelos campos Where.
    /// </summary>
    public class BtrMerge
    {
        public IEnumerable<BtrField> Selected { get; set; }

        public List<BtrField> Where { get; set; }

        public string Path { get; set; }

        public string Template { get; set; }
    }

    /// <summary>
    /// Describes a merge for TEntity through property expressions; Selecteds and Ons start as empty
    /// arrays, so they can be enumerated when never set.
    /// </summary>
    public class BtrMergeFilter<TEntity> where TEntity : class, new()
    {
        public string FileName { get; set; }

        public string Path { get; set; }

        public IEnumerable<Expression<Func<TEntity, object>>> Selecteds { get; set; } = new Expression<Func<TEntity, object>>[0];

        public IEnumerable<Expression<Func<TEntity, object>>> Ons { get; set; } = new Expression<Func<TEntity, object>>[0];
    }
}
