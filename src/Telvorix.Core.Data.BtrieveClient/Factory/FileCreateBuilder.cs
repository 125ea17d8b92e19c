/*
 * Generates a metadata description for each requested ".BTR" file by reading field rows and header
 * rows from two database tables over OLE DB. Create parses the argument list for protection flags
 * and a password, makes sure the target directory exists, and then, for each matching file name,
 * loads its fields and passes them to CreateBtrFile. CreateBtrFile reads the header row, rebuilds
 * up to Total key definitions from its numbered columns, attaches the fields and saves the result
 * with the ".DIR" extension through the serializer helper. Every query goes through GetEntities,
 * which maps rows onto entities with Cast and logs errors instead of throwing them.
 */
using BtrIndex = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrIndex;
using BtrFile = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrFile;
using BtrField = Telvorix.Core.Data.BtrieveClient.Metadata.Mapping.BtrField;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telvorix.Core.Data.BtrieveClient.Helper;

namespace Telvorix.Core.Data.BtrieveClient.Factory
{
    public class FileCreateBuilder
    {
        /// <summary>
        /// Number of key slots in the header table; each slot i has one numbered column for every
        /// prefix in _campos, for example cmpCompChave0 through cmpCompChave11.
        /// </summary>
        private const int Total = 12;
        private readonly string _connectionString;
        private readonly Action<string> _log;
        private readonly XmlSerializerHelper _xmlSerializer;
        private readonly byte[] _bytes = { 0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C };
        private readonly string _extension = ".BTR";
        /// <summary>
        /// Column prefixes for each key slot, in the order CreateBtrFile relies on: index 0 is the
        /// key field, 1 the duplicate flag and 2 the modifiable flag.
        /// </summary>
        private readonly string[] _campos = { "cmpCompChave", "cmpDuplicata", "cmpModificavel" };

        public FileCreateBuilder(string connectionString, Action<string> log)
        {
            _connectionString = connectionString;
            // With no logger supplied, progress messages go to the console.
            _log = log ?? Console.WriteLine;
            _xmlSerializer = new XmlSerializerHelper();
        }

        public void Create(string pathName, params string[] files)
        {
            // Flags are matched on a lowercased copy of the arguments, so "-P" and "-p" count the
            // same.
            var cs = files.Select(f => f.ToLower(CultureInfo.InstalledUICulture)).ToArray();

            var isProtected = cs.Intersect(new[] { "-p" }).Any();
            var containsPassword = cs.Intersect(new[] { "-s" }).Any();

            var password = string.Empty;

            if (isProtected)
            {
                if (containsPassword)
                {
                    // Returns the first argument after "-s" that is not "-s" itself; for {"-p",
                    // "-s", "abc", "X.BTR"} the password is "abc". It is read only when "-p" is
                    // also present.
                    password = files
                        .SkipWhile(p => p.ToLower(CultureInfo.InstalledUICulture) != "-s")
                        .FirstOrDefault(p => p.ToLower(CultureInfo.InstalledUICulture) != "-s");
                }

                if (string.IsNullOrEmpty(password))
                {
                    // With protection on but no usable password, the fixed byte array is converted
                    // to ASCII and used instead.
                    password = Encoding.ASCII.GetString(_bytes);
                }
            }

            var fullName = this.CreateDirectory(pathName);

            // Only arguments whose original text contains ".BTR" are processed; the match is
            // case-sensitive, so flags and other words are skipped.
            foreach (var file in files.Where(f => f.Contains(_extension)))
            {
                // Deletes any existing file at the directory path joined directly with the file
                // name before the file is rebuilt.
                this.FileExists(fullName, file);

                var builder = new StringBuilder();
                builder.Append("SELECT DISTINCT ");
                builder.Append(" [cmpOrdemDoCampo] as [Order],");
                builder.Append(" [cmpNomeCampo] AS [FieldName],");
                builder.Append(" IIF([cmpPosSubcmp] IS NULL,[cmpNomePropriedade],[cmpSQLNomeDoCampo]) as [Field], ");
                builder.Append(" [cmpTamanho] as [Size], ");
                builder.Append(" IIF([cmpPosSubcmp] IS NULL,[cmpPosCmp],[cmpPosSubcmp]) as [Position] ");
                builder.Append(" FROM [tabArquivosCampos]  ");
                builder.Append(" WHERE [cmpNomePropriedade] IS NOT NULL ");
                // Escape doubles single quotes so the file name stays inside the SQL string
                // literal.
                builder.AppendFormat(" AND [cmpNomeArquivo2]= '{0}'", Escape(file));

                var fields = this.Create(
                    file,
                    builder.ToString(),
                    e => !string.IsNullOrEmpty(e.Field),
                    Cast<BtrField>);

                // No field rows, which includes a failed query, means that file is reported as not
                // found and gets no output.
                if (fields.Any())
                {
                    this.CreateBtrFile(fields.ToArray(), file, fullName, password, isProtected);
                }
                else
                {
                    _log("Arquivo: " + file + " não encontrado.");
                }
            }
        }

        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Copies each column into the public property with the exact same name. Columns with no
        /// matching property and DBNull values are skipped. Bool properties go through
        /// Convert.ToBoolean, which lets the 'True'/'False' text produced for IsProtected be set.
        /// </summary>
        private static TEntity Cast<TEntity>(DataRow row) where TEntity : class, new()
        {
            var model = new TEntity();
            var type = typeof(TEntity);
            Parallel.For(0, row.Table.Columns.Count, i =>
            {
                var column = row.Table.Columns[i];
                var property = type.GetProperty(column.ColumnName);
                var value = row[column.ColumnName];
                if (property != null && value != DBNull.Value)
                {
                    if (property.PropertyType == typeof(bool))
                    {
                        value = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    }

                    property.SetValue(model, value);
                }
            });

            return model;
        }

        private void CreateBtrFile(IEnumerable<BtrField> fields, string fileName, string path, string password, bool isProtected)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT ");

            // Adds 12 × 3 = 36 numbered key columns, each followed by a comma so the literal
            // columns after them join the list correctly.
            for (var i = 0; i < Total; i++)
            {
                foreach (var column in _campos)
                {
                    builder.Append(string.Format("[{0}{1}],", column, i));
                }
            }

            // IsProtected and Owner are not read from the table; they are written into the query
            // as string literals so that Cast maps them like ordinary columns.
            builder.AppendFormat(" '{0}' as [IsProtected],", isProtected);
            builder.AppendFormat(" '{0}' as [Owner],", Escape(password));
            builder.Append("[cmpNomeArquivo3] AS [FileName], ");
            builder.Append("[cmpTamanhoPagina] AS [PageSize], ");
            builder.Append("[cmpTamBuffer] AS [BufferSize] ");
            builder.Append(" FROM ");
            builder.Append(" [tabArquivosHeader] ");
            builder.Append(" WHERE ");
            builder.AppendFormat(" [cmpNomeArquivo3] = '{0}'", Escape(fileName));

            var file = this
                .Create(
                    fileName,
                    builder.ToString(),
                    e => !string.IsNullOrEmpty(e.FileName),
                    row =>
                    {
                        var btrFile = Cast<BtrFile>(row);

                        var queue = new ConcurrentQueue<BtrIndex>();
                        var order = (byte)0;
                        for (var pos = 0; pos < Total; pos++)
                        {
                            var fieldName = string.Format("{0}{1}", _campos[0], pos);
                            var duplicateName = string.Format("{0}{1}", _campos[1], pos);
                            var modificableName = string.Format("{0}{1}", _campos[2], pos);

                            // Slots whose columns the result lacks are skipped, so fewer key
                            // columns in the table shrink the index list without an error.
                            if (!row.Table.Columns.Contains(fieldName))
                            {
                                continue;
                            }

                            var field = row[fieldName];
                            var duplicate = (bool)row[duplicateName];
                            var modificable = (bool)row[modificableName];

                            // A slot with a null key field defines no key. Order counts only the
                            // filled slots, so if slots 0 and 3 are filled they get orders 1 and 2
                            // and NumberKeys becomes 2.
                            if (field == DBNull.Value)
                            {
                                continue;
                            }

                            order++;
                            var queueObject = new BtrIndex
                            {
                                Order = order,
                                Field = field.ToString(),
                                Duplicate = duplicate,
                                Modificable = modificable,
                            };

                            queue.Enqueue(queueObject);
                        }

                        // Sorting by Order keeps the index list in slot order.
                        btrFile.Index = queue.ToArray().OrderBy(o => o.Order).ToList();
                        btrFile.NumberKeys = order;

                        return btrFile;
                    }).FirstOrDefault();

            file.Fields = fields.ToList();
            this.Save(file, fileName, path, ".DIR");

            _log(new string('-', 10));
        }

        /// <summary>
        /// Runs the query and filters the entities with the predicate. The result is materialised
        /// into an array so that the logged count and the returned set are the same.
        /// </summary>
        private IEnumerable<TEntity> Create<TEntity>(
            string fileName,
            string query,
            Func<TEntity, bool> predicate,
            Func<DataRow, TEntity> cast) where TEntity : class, new()
        {
            _log("Buscando arquivo " + fileName);
            var array = GetEntities(query, cast)
                .Where(predicate)
                .ToArray();

            _log(string.Format("{0}: Total de registros encontrados {1}", fileName, array.Length));
            return array;
        }

        /// <summary>
        /// Writes the entity through the serializer helper, then reads the same file back with
        /// Read.
        /// </summary>
        private void Save<TEntity>(TEntity entity, string fileName, string path, string extension) where TEntity : class, new()
        {
            _log("Salvando registros do arquivo " + fileName);
            _xmlSerializer.Save(entity, path, fileName, extension);

            _log("Recuperando registros do arquivo " + fileName);
            _xmlSerializer.Read<TEntity>(path, fileName);
        }

        /// <summary>
        /// A query that throws is logged and leaves the table empty or partly filled, so the caller
        /// sees zero or fewer rows rather than an exception.
        /// </summary>
        private IEnumerable<TEntity> GetEntities<TEntity>(string query, Func<DataRow, TEntity> cast) where TEntity : class, new()
        {
            using (var connection = new OleDbConnection(_connectionString))
            using (var table = new DataTable())
            {
                try
                {
                    var adapter = new OleDbDataAdapter(query, connection);
                    adapter.Fill(table);
                }
                catch (Exception ex)
                {
                    _log(ex.ToString());
                }

                // Every row is passed through the caller's mapping delegate, which may be Cast or
                // a custom builder such as the one in CreateBtrFile.
                return table.Select().Select(d => cast(d));
            }
        }

        /// <summary>
        /// Creates the directory when it is missing and returns its absolute path, which later
        /// calls use as the base for file paths.
        /// </summary>
        private string CreateDirectory(string pathName)
        {
            var info = new DirectoryInfo(pathName);

            _log("Verificando diretorio");
            if (!info.Exists)
            {
                _log("Criando diretorio");
                info.Create();
            }

            return info.FullName;
        }

        private void FileExists(string pathFullName, string fileName)
        {
            var path = pathFullName + fileName;

            _log("Verificando arquivo");
            if (File.Exists(path))
            {
                _log("Deletetando arquivo");
                File.Delete(path);
            }
        }
    }
}
