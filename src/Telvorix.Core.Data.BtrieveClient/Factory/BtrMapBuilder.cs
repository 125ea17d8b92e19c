/*
 * Turns raw Btrieve read buffers into typed entities, DataTables or key strings, using the
 * selected fields of an IEntitiesBuilder. Records splits each buffer into per-record lists of
 * field values, both for the packed extended-read layout and for whole records read by key. Fill
 * then sets the properties whose names match the trimmed field names. For entities, Merge reads
 * one more record per merge file through the reader given to SetRecover, then the builder's joins
 * and complement run in turn. Each Map method calls put when it ends; for the iterator methods
 * that is when enumeration finishes or is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Factory
{
    /// <summary>
    /// Converte as respostas do btrieve em entidades pelo dicionário. Uma resposta da leitura estendida traz
    /// (u16 quantidade, por registro: u16 tamanho, u32 posição, campos selecionados em sequência); a leitura
    /// por chave traz o registro inteiro, com cada campo na sua posição.
    /// </summary>
    public class BtrMapBuilder : IBtrMapBuilder
    {
        /// <summary>
        /// Sizes in the extended-read layout: the record count takes 2 bytes at the start of the
        /// buffer, and each record is preceded by a 6-byte header (2-byte length, 4-byte position).
        /// </summary>
        private const int CountLength = 2, RecordHeader = 6;
        private readonly ManagerFileBuilder _fileBuilder;
        /// <summary>
        /// Reader that Merge uses to fetch the merged record into the entity; until SetRecover is
        /// called, merges are skipped.
        /// </summary>
        private Func<IEntitiesBuilder, object, object> _recover;

        public BtrMapBuilder(ManagerFileBuilder fileBuilder) => _fileBuilder = fileBuilder;

        public IBtrMapBuilder SetRecover(Func<IEntitiesBuilder, object, object> builder)
        {
            _recover = builder;
            return this;
        }

        public IEnumerable<TEntity> Map<TEntity>(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, Action put) where TEntity : class, new()
        {
            // This is an iterator, so nothing runs, put included, until the caller enumerates. Put
            // runs once enumeration finishes or the enumerator is disposed, and not at all if the
            // sequence is never enumerated.
            try
            {
                var complement = entitiesBuilder.GetComplement<TEntity>();
                foreach (var values in Records(buffers, entitiesBuilder))
                {
                    var entity = Fill(new TEntity(), values);
                    entity = Merge(entity, entitiesBuilder);
                    // Joins run after merges, so a join can use values a merge filled in; each
                    // join gets the entity and its key and returns the entity to carry on with.
                    foreach (var join in entitiesBuilder.Join ?? Enumerable.Empty<KeyValuePair<string, Func<object, string, object>>>())
                        entity = (TEntity)join.Value(entity, join.Key);

                    // The complement, when the builder has one for TEntity, runs last, and its
                    // result is what the caller receives.
                    yield return complement == null ? entity : complement(entity);
                }
            }
            finally
            {
                put?.Invoke();
            }
        }

        public TEntity Map<TEntity>(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, TEntity entity, Action put) where TEntity : class, new()
        {
            try
            {
                // Only the first record of the first buffer is read; Records is lazy, so later
                // buffers are never pulled.
                var values = Records(buffers, entitiesBuilder).FirstOrDefault();
                // With no record the caller's entity comes back unchanged; otherwise its matching
                // properties are overwritten. Merges, joins and the complement are not applied
                // here.
                return values == null ? entity : Fill(entity, values);
            }
            finally
            {
                put?.Invoke();
            }
        }

        public DataTable Map(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, Action put)
        {
            try
            {
                var table = new DataTable(entitiesBuilder.FileName);
                // One string column per selected field, in selection order, which is also the
                // order of the values in each row. Two fields with the same trimmed name make
                // Columns.Add throw DuplicateNameException.
                foreach (var field in entitiesBuilder.Selected)
                    table.Columns.Add(field.Field.Trim(), typeof(string));

                foreach (var values in Records(buffers, entitiesBuilder))
                    table.Rows.Add(values.Select(v => (object)v.Value.Trim(' ', '\0')).ToArray());

                return table;
            }
            finally
            {
                put?.Invoke();
            }
        }

        public IEnumerable<string> MapKeys(IEnumerable<byte[]> buffers, Action put)
        {
            try
            {
                // Every buffer is walked with the extended-read layout, and each record is
                // returned whole as text, without its header and without splitting it into fields.
                foreach (var buffer in buffers)
                    foreach (var record in Extended(buffer))
                        yield return Encoding.Default.GetString(buffer, record.Item1, record.Item2);
            }
            finally
            {
                put?.Invoke();
            }
        }

        /// <summary>
        /// Valor de cada campo selecionado, registro a registro (cada buffer é lido antes do próximo,
        /// a leitura por chave reaproveita o mesmo array).
        /// </summary>
        private static IEnumerable<List<KeyValuePair<BtrField, string>>> Records(IEnumerable<byte[]> buffers, IEntitiesBuilder builder)
        {
            // Copied to an array once so that every record is read in the same field order.
            var selected = builder.Selected.ToArray();
            foreach (var buffer in buffers)
            {
                // A record read by key fills the buffer whole, so each field is read at its own
                // dictionary position, which is 1-based (Position 1 is byte 0). ToList decodes the
                // strings now, before the next buffer, because the same array may be refilled.
                if (builder.CommandType != BtrCommandType.GetExtended)
                {
                    yield return selected.Select(f => Value(f, buffer, f.Position - 1)).ToList();
                    continue;
                }

                // In an extended read only the selected fields come back, packed end to end, so
                // offsets add up: for fields of size 4 and 10 in a record starting at byte 8, they
                // are read at bytes 8 and 12.
                foreach (var record in Extended(buffer))
                {
                    var offset = record.Item1;
                    var values = new List<KeyValuePair<BtrField, string>>();
                    foreach (var field in selected)
                    {
                        values.Add(Value(field, buffer, offset));
                        offset += field.Size;
                    }

                    yield return values;
                }
            }
        }

        private static IEnumerable<Tuple<int, int>> Extended(byte[] buffer)
        {
            // Walks the headers, with the count at byte 0 and the first header at byte 2. For a
            // count of 2 and a first record 10 bytes long, it yields (8, 10); the next header is
            // then at 2 + 6 + 10 = 18, and the second record starts at 24.
            var count = BitConverter.ToUInt16(buffer, 0);
            var offset = CountLength;
            for (var i = 0; i < count; i++)
            {
                var length = BitConverter.ToUInt16(buffer, offset);
                yield return Tuple.Create(offset + RecordHeader, (int)length);
                offset += RecordHeader + length;
            }
        }

        private static KeyValuePair<BtrField, string> Value(BtrField field, byte[] buffer, int offset)
        {
            // When a field runs past the end of the buffer, its size is cut to the bytes that are
            // left, so the value comes out shorter. Bytes are decoded with Encoding.Default.
            var size = Math.Max(0, Math.Min(field.Size, buffer.Length - offset));
            return new KeyValuePair<BtrField, string>(field, Encoding.Default.GetString(buffer, offset, size));
        }

        private static TEntity Fill<TEntity>(TEntity entity, IEnumerable<KeyValuePair<BtrField, string>> values)
        {
            var type = entity.GetType();
            foreach (var value in values)
            {
                // Lookup is by the trimmed field name and is case-sensitive; fields with no
                // writable property of that name are ignored.
                var prop = type.GetProperty(value.Key.Field.Trim());
                if (prop != null && prop.CanWrite)
                    prop.SetValue(entity, prop.ConvertStringToValue(value.Value.Trim(' ', '\0'), value.Key));
            }

            return entity;
        }

        /// <summary>
        /// Completa a entidade com os campos de cada arquivo de merge, lido pela chave dos campos Where.
        /// </summary>
        private TEntity Merge<TEntity>(TEntity entity, IEntitiesBuilder builder) where TEntity : class, new()
        {
            // With no merge files, or no reader set through SetRecover, the entity is returned as
            // read.
            if (builder.Merges == null || _recover == null)
                return entity;

            var type = typeof(TEntity);
            foreach (var merge in builder.Merges)
            {
                // Each Where field becomes an equality condition on the entity's current value of
                // the property with that name. A missing property, or a conversion that gives
                // null, compares against an empty string, and a field without a Definition is
                // treated as LString.
                var conditions = merge.Value.Where.Select(f =>
                {
                    var prop = type.GetProperty(f.Field.Trim());
                    var value = prop?.ConvertValueToString(prop.GetValue(entity)) ?? string.Empty;
                    return f.Where(BtrOperator.Igual, value, f.Definition ?? FieldDefinition.LString, Condition.And);
                }).ToList();
                // The conditions are chained with And, and the last one is marked End to close the
                // filter; an empty Where adds no condition at all.
                if (conditions.Any())
                    conditions.Last().Condicao = Condition.End;

                // merge.Key is the name of the merge file, and SetTop(1) limits the read to one
                // matching record.
                var mergeBuilder = EntitiesBuilder.Create(_fileBuilder)
                    .SetFileName(merge.Key)
                    .SetTemplate(merge.Value.Template)
                    .SetPathName(merge.Value.Path)
                    .SetSelected(merge.Value.Selected)
                    .SetCondition(conditions)
                    .SetTop(1);
                // The reader gets the entity and returns the one to carry on with, so each merge
                // file builds on the result of the one before.
                entity = (TEntity)_recover(mergeBuilder, entity);
            }

            return entity;
        }
    }
}
