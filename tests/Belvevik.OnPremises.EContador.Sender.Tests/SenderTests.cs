/*
 * Builds the container for the Sender's assembly in each test and checks two things. First, the
 * chain resolves the runner and seven distinct agent types. Second, GuardianService started
 * interactively sends a pending company and updates its row. It uses its own local HTTP server and
 * database user rather than EContadorFixture, and seeds and polls the database through private Sql
 * and Scalar helpers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Odbc;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Belvevik.Guardian.Client.Extensions;
using Belvevik.Guardian.Client.Services;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Roots;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using Belvevik.OnPremises.EContador.Sender.Agents;
using EContadorWeb;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Xunit;

namespace Belvevik.OnPremises.EContador.Sender.Tests
{
    /// <summary>
    /// The container as 050 Program builds it for the Sender's assembly, over the Pervasive stand-in's database
    /// econtadorsender and the eContador stand-in on 127.0.0.1:5092.
    /// </summary>
    public sealed class SenderTests : IDisposable
    {
        private const string Connection =
            "Driver={Pervasive ODBC Client Interface};ServerName=127.0.0.1;dbq=BELVEVIKECONT;UID=econtadorsender;PWD=econtadorsender;";

        /// <summary>
        /// Uses a different port from EContadorFixture's server. This class is outside the
        /// "EContador" collection, so both servers can be up at the same time.
        /// </summary>
        private readonly EContadorWebServer _server = new EContadorWebServer();
        private readonly CoreInjector _injector;

        public SenderTests()
        {
            _server.Start("http://127.0.0.1:5092/");
            // Same chain as EContadorFixture, except that AddGuardian receives the Sender's
            // Program assembly.
            _injector = DependencyInjector.ContainerInit()
                .AddApplication()
                .AddBus()
                .AddDomain()
                .AddFolhaPosicaoFerias()
                .AddRepository(ConfigurationManager.AppSettings["ServerName"], ConfigurationManager.AppSettings["DSN"])
                .Register<IUnitOfWork, UnitOfWork>()
                .AddGuardian(typeof(Program).Assembly, Configuration);
        }

        /// <summary>
        /// Same rule as EContadorFixture.Configuration: only a missing or empty Log:Path falls back
        /// to the base directory.
        /// </summary>
        private static string Configuration(string name)
        {
            var value = ConfigurationManager.AppSettings[name];
            return name == "Log:Path" && string.IsNullOrEmpty(value) ? AppDomain.CurrentDomain.BaseDirectory : value;
        }

        [Fact]
        public void TheProgramChainResolvesTheRunnerAndTheSevenAgents()
        {
            Assert.IsType<GuardianRunner>(_injector.GetService<IGuardianRunner>());
            var agents = _injector.GetService<IEnumerable<IGuardianAgent>>().Select(a => a.GetType()).ToList();
            // Distinct counts types, so two registrations of one agent type count once.
            Assert.Equal(7, agents.Distinct().Count());
            Assert.Contains(typeof(SenderAgendamentoFerias), agents);
        }

        [Fact]
        public void TheServiceSendsAPendingCompanyInItsFirstCycle_AndMarksTheRow()
        {
            // Table names are unqualified here, while the cproemp50 ones carry their schema. A
            // single TRUNCATE empties them all and restarts identities.
            Sql("TRUNCATE clienteconfig, proempconfig, empresa, usuario, permissaoemp, funcionarios, contratos, eventos, ferias, previsaoferias, " +
                "notificacaorescisao, integracaolog, comunicacaolog, documento, cproemp50.prg_empresa_btr, cproemp50.prg_uf, cproemp50.prg_cnae2007 RESTART IDENTITY",
                "INSERT INTO clienteconfig(codigocliente, codigocrm, cnpj) VALUES (77, 4321, 12345678000199)",
                @"INSERT INTO proempconfig(proemp, endereco, enderecologicoproemp, enderecologicobelvevikwin, belvevikwin)
                  VALUES ('CPROEMP50', 'C:\PROEMP50', 'proemp50', 'belvevikwin', 'C:\BELVEVIK')",
                "INSERT INTO cproemp50.prg_uf VALUES ('SP', '35')",
                "INSERT INTO cproemp50.prg_cnae2007 VALUES ('6920601', 'Atividades de contabilidade')",
                @"INSERT INTO cproemp50.prg_empresa_btr VALUES ('0001', 'Padaria Boa Massa Ltda', 'SP', 'Boa Massa', '11222333000181',
                  'contato@boamassa.com.br', '123456', '998877', '01310100', 'S', 'Av', 'Paulista', '1000', 'sala 2', 'Bela Vista',
                  '6920601', '11', '33334444', '1', 'J', '50308')",
                "INSERT INTO empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0)");
            var service = _injector.GetService<GuardianService>();

            service.StartInteractive(new string[0]);
            try
            {
                // Polls every 100 ms, at most 100 times (about ten seconds), until situacaoid
                // leaves 0. A timeout does not throw here; the assertions below catch it.
                // Convert.ToInt32 of a null scalar gives 0, so a missing row also keeps the loop
                // waiting.
                for (var i = 0; i < 100 && Convert.ToInt32(Scalar("SELECT situacaoid FROM empresa")) == 0; i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // Sits in finally so the service stops even if a poll query throws.
                service.StopInteractive();
            }

            using (var client = new HttpClient())
            {
                var received = JArray.Parse(client.GetStringAsync("http://127.0.0.1:5092/_stub/received").Result);
                Assert.Equal("0001", (string) received.Single(r => ((string) r["path"]).EndsWith("/empresa/cadastrar"))["body"]["ExternoId"]);
            }
            // Both values go into one string so a failure shows them together. The row is expected
            // at integracaocomandoid 0 and situacaoid 1.
            Assert.Equal("0 1", $"{Scalar("SELECT integracaocomandoid FROM empresa")} {Scalar("SELECT situacaoid FROM empresa")}");
        }

        private static void Sql(params string[] statements)
        {
            using (var connection = new OdbcConnection(Connection))
            {
                connection.Open();
                foreach (var statement in statements)
                    using (var command = new OdbcCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when the query returns
        /// no rows.
        /// </summary>
        private static object Scalar(string query)
        {
            using (var connection = new OdbcConnection(Connection))
            {
                connection.Open();
                using (var command = new OdbcCommand(query, connection))
                    return command.ExecuteScalar();
            }
        }

        public void Dispose() => _server.Dispose();
    }
}
