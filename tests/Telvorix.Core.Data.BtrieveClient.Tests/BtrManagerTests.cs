/*
 * Tests the Btrieve client manager against a file layout saved in a temporary directory. The
 * constructor serializes a BtrFile definition as the template the manager reads. Manager opens the
 * data file from that template, creating it if needed, and Seed adds four employee records that
 * most tests query, update or remove. xUnit builds a new instance per test, so each test gets its
 * own directory, which Dispose deletes. The ContextManager field carries the transaction state
 * that all managers of one test share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Contratcts;
using Telvorix.Core.Data.BtrieveClient.Helper;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;
using Xunit;

namespace Telvorix.Core.Data.BtrieveClient.Tests
{
    /// <summary>
    /// Its properties match the Field names given in the constructor's layout.
    /// </summary>
    public class Funcionario
    {
        public string Empresa { get; set; }
        public string Codigo { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Stored in six characters, left-padded with '0', so 1500 is written as "001500". That is
        /// why the salary filters below use six-digit literals.
        /// </summary>
        public int Salario { get; set; }
        public string Ativo { get; set; }
    }

    /// <summary>
    /// The client's jobs through BtrManager, as 037-039 and 046 call it, on the engine stand-in (stubs/btrieve).
    /// </summary>
    public class BtrManagerTests : IDisposable
    {
        /// <summary>
        /// Template is the name the layout is saved under. FileName is the data file the manager
        /// creates and reads.
        /// </summary>
        private const string Template = "FUNC.DIR", FileName = "FUNC.BTR";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "btr-" + Guid.NewGuid().ToString("N"));
        private readonly ContextManager _context = new ContextManager();

        public BtrManagerTests()
        {
            Directory.CreateDirectory(_dir);
            // The helper reuses the position as Order, so fields sort in their record order.
            var field = new Func<string, string, short, short, BtrField>((name, dic, pos, size) =>
                new BtrField { Field = name, FieldName = dic, Position = pos, Size = size, Order = pos });
            var salario = field("Salario", "SAL", 29, 6);
            salario.Pad = PadPosition.Left;
            salario.PaddingChar = '0';
            // Positions are 1-based and contiguous: 3+5+20+6+1 = 35 bytes, matching BufferSize.
            // Key 1 joins EMP and COD, which is why keys such as "00100002" appear later. Key 2 on
            // the name allows duplicates.
            var file = new BtrFile
            {
                FileName = FileName, BufferSize = 35, PageSize = 512, NumberKeys = 2,
                Fields = new List<BtrField> { field("Empresa", "EMP", 1, 3), field("Codigo", "COD", 4, 5), field("Nome", "NOME", 9, 20), salario, field("Ativo", "ATIVO", 35, 1) },
                Index = new List<BtrIndex> { new BtrIndex { Order = 1, Field = "EMP+COD" }, new BtrIndex { Order = 2, Field = "NOME(Nome)", Duplicate = true, Modificable = true } }
            };
            // Written to _dir, which both Path and PathConfig point to in Manager.
            new XmlSerializerHelper().Save(file, _dir, Template, ".DIR");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Every call builds a new manager over the same file and the same _context.
        /// </summary>
        private IBtrManager Manager() =>
            BtrManager.Initialize(new BtrOptions { FileName = FileName, Path = _dir, PathConfig = _dir, Template = Template }, _context)
                .CreateIfNotExists();

        private static Funcionario F(string empresa, string codigo, string nome, int salario, string ativo) =>
            new Funcionario { Empresa = empresa, Codigo = codigo, Nome = nome, Salario = salario, Ativo = ativo };

        private IBtrManager Seed()
        {
            var manager = Manager();
            // Three records belong to company 001 and one to 002. ANA appears under both
            // companies, which the secondary-key test relies on.
            manager.Save(F("001", "00001", "ANA", 1500, "S"), F("001", "00002", "BIA", 2500, "N"),
                         F("002", "00001", "ANA", 3500, "S"), F("001", "00003", "CAIO", 4500, "S"));
            return manager;
        }

        [Fact]
        public void Select_with_extended_get_returns_the_matching_records()
        {
            var found = Seed().Select<Funcionario>(FileName)
                .Where(f => f.Empresa, BtrOperator.Equal, "001", FieldDefinition.E_STRING)
                .And(f => f.Ativo, BtrOperator.Equal, "S", FieldDefinition.E_STRING)
                .Get().ToList();

            // BIA is excluded because Ativo is "N", and the 002 record is excluded by company,
            // leaving 00001 and 00003.
            Assert.Equal(new[] { "00001:ANA:1500", "00003:CAIO:4500" }, found.Select(f => $"{f.Codigo}:{f.Nome}:{f.Salario}"));
            // CreateIfNotExists left the data file on disk in _dir.
            Assert.True(File.Exists(Path.Combine(_dir, FileName)));
        }

        [Fact]
        public void Operators_and_or_and_top_are_applied()
        {
            var manager = Seed();

            // The padded values compare as text: "003500" and "004500" are at or above "003500",
            // while "001500" and "002500" are not.
            var ge = manager.Select<Funcionario>(FileName).Where(f => f.Salario, BtrOperator.GreaterThanOrEqual, "003500").Get();
            // Or joins the two conditions, matching BIA (2500) and the 002 ANA (3500).
            var or = manager.Select<Funcionario>(FileName).Where(f => f.Salario, BtrOperator.Equal, "002500").Or(f => f.Salario, BtrOperator.Equal, "003500").Get();
            // Get(2) stops after two of the three records of company 001.
            var top = manager.Select<Funcionario>(FileName).Where(f => f.Empresa, BtrOperator.Equal, "001").Get(2);

            Assert.Equal(new[] { 3500, 4500 }, ge.Select(f => f.Salario).OrderBy(s => s));
            Assert.Equal(new[] { 2500, 3500 }, or.Select(f => f.Salario).OrderBy(s => s));
            Assert.Equal(2, top.Count());
        }

        [Fact]
        public void Get_without_top_reads_every_batch()
        {
            var manager = Manager();
            // A thousand records make the extended get return more than one batch. Salaries from 1
            // to 1000 still fit the six-character field.
            manager.Save(Enumerable.Range(1, 1000).Select(i => F("009", i.ToString("D5"), "N" + i, i, "S")).ToArray());

            var all = manager.Select<Funcionario>(FileName).Where(f => f.Empresa, BtrOperator.Equal, "009").Get().ToList();

            Assert.Equal(1000, all.Count);
            // Salaries come back as 1..1000 in order, so batches are joined without gaps, repeats
            // or reordering.
            Assert.Equal(Enumerable.Range(1, 1000), all.Select(f => f.Salario));
        }

        [Fact]
        public void UseKeys_reads_by_the_key_the_conditions_fill()
        {
            // With UseKeys, a read goes through the key whose fields the conditions fill. Empresa
            // with Codigo fills key 1, and Nome fills key 2.
            var manager = Seed().UseKeys();

            var byPrimary = manager.Select<Funcionario>(FileName)
                .Where(f => f.Empresa, BtrOperator.Equal, "001").And(f => f.Codigo, BtrOperator.Equal, "00002").Get().ToList();
            var bySecond = manager.Select<Funcionario>(FileName).Where(f => f.Nome, BtrOperator.Equal, "ANA").Get().Select(f => f.Salario).ToList();
            // A full key value with no record gives an empty result, not an exception.
            var missing = manager.Select<Funcionario>(FileName)
                .Where(f => f.Empresa, BtrOperator.Equal, "001").And(f => f.Codigo, BtrOperator.Equal, "00009").Get();

            Assert.Equal("BIA", Assert.Single(byPrimary).Nome);
            // The duplicate-allowing key 2 yields both ANA records.
            Assert.Equal(new[] { 1500, 3500 }, bySecond);
            Assert.Empty(missing);
        }

        [Fact]
        public void Save_of_a_key_that_exists_throws_the_engine_status()
        {
            var manager = Seed();

            // Record 001/00001 was already added by Seed.
            var error = Assert.Throws<BtrException>(() => manager.Save(F("001", "00001", "ANA", 1500, "S")));

            Assert.Equal(BtrStatus.DuplicateKeyValue, error.Status);
        }

        [Fact]
        public void Update_and_remove_by_key()
        {
            var manager = Seed();

            manager.Update(new[] { F("001", "00002", "BEATRIZ", 2600, "S") });
            // Record 00099 does not exist. The final assertion shows that removing it changes
            // nothing, and neither does updating the missing 00098 on the next line.
            manager.Remove(new[] { F("001", "00001", null, 0, null), F("001", "00099", null, 0, null) });
            manager.Update(new[] { F("001", "00098", "NOVO", 1, "S") });

            var rest = manager.Select<Funcionario>(FileName).Where(f => f.Empresa, BtrOperator.Equal, "001").Get()
                .Select(f => $"{f.Codigo}:{f.Nome}:{f.Salario}:{f.Ativo}");
            Assert.Equal(new[] { "00002:BEATRIZ:2600:S", "00003:CAIO:4500:S" }, rest);
        }

        [Fact]
        public void Update_builder_sets_fields_on_the_records_the_filter_finds()
        {
            var manager = Seed();

            // Even gives the value for the field chosen with OnSet. The filter finds 00002 (2500)
            // and 00003 (4500), and Success lists their key values as Empresa+Codigo.
            var result = manager.Update<Funcionario>().OnSet(f => f.Ativo).Even("N")
                .Where(f => f.Empresa, BtrOperator.Equal, "001").And(f => f.Salario, BtrOperator.GreaterThanOrEqual, "002500").Execute();

            Assert.Equal(new[] { "00100002", "00100003" }, result.Success.OrderBy(k => k));
            Assert.Empty(result.Errors);
            var inactive = manager.Select<Funcionario>(FileName).Where(f => f.Ativo, BtrOperator.Equal, "N").Get();
            // Only BIA and CAIO are inactive now. Both ANA records keep "S".
            Assert.Equal(new[] { "BIA", "CAIO" }, inactive.Select(f => f.Nome));
        }

        [Fact]
        public void Update_query_fills_the_set_placeholders_before_the_where_ones()
        {
            var manager = Seed();

            // Placeholders are filled in order: the set ? takes "BEATRIZ" and the where ? takes
            // "00002".
            var result = manager.ExecuteNonQuery("update FUNC.BTR set Nome=? where Codigo=?;", "BEATRIZ", "00002");

            Assert.Equal(new[] { "00100002" }, result.Success);
            var found = manager.Select<Funcionario>(FileName).Where(f => f.Codigo, BtrOperator.Equal, "00002").Get();
            // The salary is untouched because only Nome was set.
            Assert.Equal(new[] { "BEATRIZ:2500" }, found.Select(f => $"{f.Nome}:{f.Salario}"));
        }

        [Fact]
        public void A_file_that_does_not_exist_answers_file_not_found()
        {
            // CreateIfNotExists is not called, so NONE.BTR never exists. The error surfaces when
            // ToList enumerates the result.
            var manager = BtrManager.Initialize(new BtrOptions { FileName = "NONE.BTR", Path = _dir, PathConfig = _dir, Template = Template }, _context);

            var error = Assert.Throws<BtrException>(() => manager.Select<Funcionario>("NONE.BTR").Where(f => f.Empresa, BtrOperator.Equal, "001").Get().ToList());

            Assert.Equal(BtrStatus.FileNotFound, error.Status);
        }

        [Fact]
        public void Update_builder_cuts_a_value_longer_than_the_field()
        {
            var manager = Seed();

            // The 24-character value is cut to the 20-character Nome field, giving "BEATRIZ DE
            // SOUZA MOR". Ativo stays "N" from Seed.
            manager.Update<Funcionario>().OnSet(f => f.Nome).Even("BEATRIZ DE SOUZA MOREIRA")
                .Where(f => f.Codigo, BtrOperator.Equal, "00002").Execute();

            var found = manager.Select<Funcionario>(FileName).Where(f => f.Codigo, BtrOperator.Equal, "00002").Get();
            Assert.Equal(new[] { "BEATRIZ DE SOUZA MOR:2500:N" }, found.Select(f => $"{f.Nome}:{f.Salario}:{f.Ativo}"));
        }

        [Fact]
        public void Rollback_undoes_the_writes_of_the_transaction()
        {
            var manager = Seed();

            // The transaction lives on the shared _context, so the manager's Save and Remove run
            // inside it.
            _context.BeginTransaction();
            manager.Save(F("003", "00001", "DANI", 1, "S"));
            manager.Remove(new[] { F("001", "00001", null, 0, null) });
            _context.RollBack();

            // Diferente "" matches every record with a non-empty name, which here is all of them.
            // The list shows the added 003 record gone and 001/00001 back.
            var all = manager.Select<Funcionario>(FileName).Where(f => f.Nome, BtrOperator.Diferente, "").Get();
            Assert.Equal(new[] { "00100001", "00100002", "00100003", "00200001" }, all.Select(f => f.Empresa + f.Codigo).OrderBy(k => k));
            // RollBack also ends the transaction.
            Assert.False(_context.IsTransaction());
        }
    }
}
