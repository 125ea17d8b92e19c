/*
 * Builds the dependency container that tests resolve app services from, starts a local HTTP server
 * that records calls and serves queued items, and offers static helpers over the ODBC database.
 * Tests call Reset in their constructors to clear both sides, then seed rows with Sql and preload
 * downloads with Put. They run a service obtained through Get and assert with Rows and Received.
 * The database and server are shared by the test classes in the "EContador" collection, which
 * xUnit runs one after another rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Odbc;
using System.Linq;
using System.Net.Http;
using Belvevik.Guardian.Client.Extensions;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using EContadorWeb;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    /// <summary>
    /// The Sender's container as 050 Program builds it, over the Pervasive stand-in (stubs/pervasive, PostgreSQL behind
    /// 127.0.0.1:5432) and the eContador stand-in started here on 127.0.0.1:5091.
    /// </summary>
    public sealed class EContadorFixture : IDisposable
    {
        public const string Connection =
            "Driver={Pervasive ODBC Client Interface};ServerName=127.0.0.1;dbq=BELVEVIKECONT;UID=belvevikecont;PWD=belvevikecont;";

        /// <summary>
        /// Created and disposed with the fixture, so one server serves the whole collection.
        /// </summary>
        private readonly EContadorWebServer _server = new EContadorWebServer();

        public EContadorFixture()
        {
            // Started before the container is built, so the server is already listening when a
            // test resolves and runs a service.
            _server.Start("http://127.0.0.1:5091/");
            // The repository gets ServerName and DSN from app settings. AddGuardian receives this
            // test assembly and the Configuration delegate for all other settings.
            Injector = DependencyInjector.ContainerInit()
                .AddApplication()
                .AddBus()
                .AddDomain()
                .AddFolhaPosicaoFerias()
                .AddRepository(ConfigurationManager.AppSettings["ServerName"], ConfigurationManager.AppSettings["DSN"])
                .Register<IUnitOfWork, UnitOfWork>()
                .AddGuardian(typeof(EContadorFixture).Assembly, Configuration);
        }

        /// <summary>The settings as 050 Program reads them: Log:Path defaults to the program's folder.</summary>
        public static string Configuration(string name)
        {
            var value = ConfigurationManager.AppSettings[name];
            // Only Log:Path gets a fallback, to the base directory when missing or empty. Any
            // other missing key comes back null, because AppSettings returns null for unknown
            // keys.
            return name == "Log:Path" && string.IsNullOrEmpty(value) ? AppDomain.CurrentDomain.BaseDirectory : value;
        }

        public CoreInjector Injector { get; }

        public T Get<T>() where T : class => Injector.GetService<T>();

        public static void Sql(params string[] statements)
        {
            // All statements share one connection and run in order. The first one that throws
            // stops the rest.
            using (var connection = new OdbcConnection(Connection))
            {
                connection.Open();
                foreach (var statement in statements)
                    using (var command = new OdbcCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        public static List<object[]> Rows(string query)
        {
            var rows = new List<object[]>();
            using (var connection = new OdbcConnection(Connection))
            {
                connection.Open();
                using (var reader = new OdbcCommand(query, connection).ExecuteReader())
                    while (reader.Read())
                    {
                        // GetValues fills the row with values boxed as the driver returns them,
                        // with DBNull for SQL nulls. Tests compare these rows against object
                        // arrays.
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        /// <summary>The calls the eContador stand-in received at paths ending in <paramref name="end"/>: their bodies.</summary>
        public static List<JObject> Received(string end)
        {
            // Blocks on the request. The "/" prefix means "contratos" matches a path ending in
            // /contratos but not /xcontratos. A suffix such as "agendamentos-ferias/confirmar" may
            // span segments. Where and Select keep the order the server lists calls in.
            using (var client = new HttpClient())
                return JArray.Parse(client.GetStringAsync("http://127.0.0.1:5091/_stub/received").Result)
                    .Where(r => ((string) r["path"]).EndsWith("/" + end)).Select(r => (JObject) r["body"]).ToList();
        }

        public static void Put(string queue, JArray items)
        {
            // EnsureSuccessStatusCode throws if the server answers with a non-success status.
            using (var client = new HttpClient())
                client.PostAsync("http://127.0.0.1:5091/_stub/" + queue, new StringContent(items.ToString())).Result.EnsureSuccessStatusCode();
        }

        /// <summary>Empties the eContador stand-in and the integration tables and writes the customer's configuration and one company 0001.</summary>
        public static void Reset()
        {
            // The server is cleared through the same POST helper, using "reset" with an empty
            // array.
            Put("reset", new JArray());
            var tables = new[]
            {
                "clienteconfig", "proempconfig", "empresa", "usuario", "permissaoemp", "funcionarios", "contratos", "eventos", "ferias",
                "previsaoferias", "notificacaorescisao", "motivodesligamento", "integracaolog", "comunicacaolog", "documento",
                "parametrosdoc", "tipodocumento", "extensao", "sistema", "titulodocumento"
            };
            // RESTART IDENTITY makes generated ids start at 1 in every test, and seeded rows rely
            // on this: documento uses empresaid 1, permissaoemp points at usuario 1, and eventos
            // are looked up by eventoid 2. One ordered Sql call runs every truncate before the
            // inserts.
            Sql(tables.Select(t => $"TRUNCATE belvevikecont.{t} RESTART IDENTITY").Concat(new[]
            {
                "TRUNCATE cproemp50.prg_empresa_btr", "TRUNCATE cproemp50.prg_uf", "TRUNCATE cproemp50.prg_cnae2007",
                "TRUNCATE cproemp50folha.folgpsfuncionario", "TRUNCATE cproemp50folha.folgpsfunccompl",
                "TRUNCATE cbelvevik.proope", "TRUNCATE cbelvevik.proopecpl",
                "INSERT INTO belvevikecont.clienteconfig(codigocliente, codigocrm, cnpj) VALUES (77, 4321, 12345678000199)",
                @"INSERT INTO belvevikecont.proempconfig(proemp, endereco, enderecologicoproemp, enderecologicobelvevikwin, belvevikwin)
                  VALUES ('CPROEMP50', 'C:\PROEMP50', 'proemp50', 'belvevikwin', 'C:\BELVEVIK')",
                "INSERT INTO cproemp50.prg_uf VALUES ('SP', '35')",
                "INSERT INTO cproemp50.prg_cnae2007 VALUES ('6920601', 'Atividades de contabilidade')",
                @"INSERT INTO cproemp50.prg_empresa_btr VALUES ('0001', 'Padaria Boa Massa Ltda', 'SP', 'Boa Massa', '11222333000181',
                  'contato@boamassa.com.br', '123456', '998877', '01310100', 'S', 'Av', 'Paulista', '1000', 'sala 2', 'Bela Vista',
                  '6920601', '11', '33334444', '1', 'J', '50308')"
            }).ToArray());
        }

        public void Dispose() => _server.Dispose();
    }

    /// <summary>
    /// Binds the fixture to the collection name the test classes use. xUnit creates it once for the
    /// collection and disposes it after the collection's last test.
    /// </summary>
    [CollectionDefinition("EContador")]
    public class EContadorCollection : ICollectionFixture<EContadorFixture> { }
}
