/*
 * Writes collections of entities to an open Btrieve connection. Inserts go in one batch, updates
 * go one record at a time by key, and deletes go as one list of keys. The caller's toRecord turns
 * each entity into a record string for the given record length, and that string is space-padded to
 * the length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient.Contratcts;

namespace Telvorix.Core.Data.BtrieveClient
{
    /// <summary>
    /// Gravações de entidades num arquivo aberto, registro a registro pela chave.
    /// </summary>
    internal static class BtrContext
    {
        public static void Save<TEntity>(IBtrConnection connection, IEnumerable<TEntity> entities, Func<TEntity, ushort, string> toRecord)
        {
            var command = connection.CreateCommand(string.Empty, 0, 0);
            // The command supplies the record length when it calls this function. PadRight fills
            // short records with spaces but leaves longer ones as they are.
            command.Save(length => entities.Select(e => toRecord(e, length).PadRight(length)).ToArray());
        }

        public static void Update<TEntity>(IBtrConnection connection, IEnumerable<TEntity> entities, Func<TEntity, string> key, short keyNumber, Func<TEntity, ushort, string> toRecord)
        {
            // Here the length is the file's record length from SizeBuffer, cast to ushort.
            var length = (ushort)connection.SizeBuffer().RecLen;
            var command = connection.CreateCommand(string.Empty, keyNumber, 0);
            // One update call per entity, which finds the record by that entity's key under
            // keyNumber.
            foreach (var entity in entities)
                command.Update(new[] { key(entity) }, _ => toRecord(entity, length).PadRight(length));
        }

        public static void Remove<TEntity>(IBtrConnection connection, IEnumerable<TEntity> entities, Func<TEntity, string> key, short keyNumber)
        {
            // All keys are collected first and removed in a single call.
            connection.CreateCommand(string.Empty, keyNumber, 0).Remove(entities.Select(key).ToArray());
        }
    }
}
