/*
 * Starts the sender as a single machine-wide instance, works out which database server to use,
 * builds the dependency container and hands control to the Guardian runner. The server name comes
 * from the ServerName app setting unless a Pervasive configuration XML, found through a registry
 * UNC path, names a different one. The Perva helpers read the registry, wait for that file and
 * extract its server element.
 */
using Microsoft.Win32;
using Belvevik.Guardian.Client.Extensions;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC;
using Belvevik.OnPremises.EContador.Infra.CrossCutting.IoC.Extensions;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive;
using System;
using System.Configuration;
using System.Threading;
using System.Xml;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using System.Reflection;
using System.Security.Permissions;

namespace Belvevik.OnPremises.EContador.Sender
{
    public static class Program
    {       
        /// <summary>
        /// Entry point. The Global\ prefix makes the mutex name visible across all sessions on the
        /// machine, so a console copy and a service copy exclude each other.
        /// </summary>
        [MTAThread]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
        public static void Main(string[] args)
        {
            const string appGuid = "DF77D3A5-4ED9-465A-943F-5DA1B29D51D9";
            using (var _mutex = new Mutex(false, $@"Global\{appGuid}"))
            {
                // Se outra instância da aplicação estiver em execução, sai do método Main.
                if (!_mutex.WaitOne(0, false))
                {
                    // WaitOne(0) does not block. An interactive run shows the message and waits
                    // for Enter before exiting, while a non-interactive run returns silently.
                    if (Environment.UserInteractive)
                    {
                        Console.WriteLine("Já existe uma instância do serviço em execução. Pressione ENTER para finalizar...");
                        Console.ReadLine();
                    }

                    return;
                }
                else
                {
                    Process(args);
                }
            }

        }

        private static void Process(string[] args)
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // Setting reader used here and passed to AddGuardian. A missing or empty Log:Path
            // yields the application base directory; any other key returns the raw value, which
            // may be null.
            string Configuration(string name)
            {
                var value = ConfigurationManager.AppSettings[name];
                if (name == "Log:Path" && string.IsNullOrEmpty(value))
                {
                    return path;
                }
                return value;
            }

            var serverName = Configuration("ServerName");
            // This call may block for up to about 90 seconds while waiting for the XML file. A
            // non-blank server name from the file overrides ServerName.
            var serverPervaXml = RetornarServidorPerva();
            if (!string.IsNullOrWhiteSpace(serverPervaXml))
            {
                serverName = serverPervaXml;
            }

            var _guardianRunner = DependencyInjector
                .ContainerInit()
                .AddApplication()
                .AddBus()
                .AddDomain()
                .AddFolhaPosicaoFerias()
                .AddRepository(serverName, Configuration("DSN"))
                .Register<IUnitOfWork, UnitOfWork>()
                .AddGuardian(Assembly.GetCallingAssembly(), Configuration)
                .GetService<IGuardianRunner>();



            // Interactive sessions get RunInteractive with the command-line arguments; other
            // sessions call Run.
            if (Environment.UserInteractive)
                _guardianRunner.RunInteractive(args);
            else
                _guardianRunner.Run();
        }

        private const string _arquivoConfiguracaoPerva = @"\PrGeral\Arquivos\ConfiguracaoPerva.XML";
        private const string _keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Belvevik\DIR_P";
        private const string _valueName = @"UNC";

        private const int _nextSleepMillisecondsPerva = 30000;
        private const int _indexMaxTentativa = 3;
        private const int _tentativaExcedida = 4;

        private static string RetornarServidorPerva()
        {
            var registroUnc = RetornarRegistroUncDirP();
            if (string.IsNullOrWhiteSpace(registroUnc))
            {
                return string.Empty;
            }

            int index = 1;
            var arquivoXml = registroUnc + _arquivoConfiguracaoPerva;
            // Trace: at index 1 a missing file sleeps 30 s and index becomes 2, then 3, then 4,
            // which returns empty. That gives at most three existence checks and 90 s of waiting.
            while (!System.IO.File.Exists(arquivoXml) && index <= _indexMaxTentativa)
            {
                Thread.Sleep(_nextSleepMillisecondsPerva);

                index++;

                if (index == _tentativaExcedida)
                {
                    return string.Empty;
                }
            }

            return RetornarServidorArquivoXml(arquivoXml);
        }


        private static string RetornarRegistroUncDirP()
        {
            // Registry.GetValue returns null when the key is absent and the empty default when
            // only the value is absent; the caller treats both as blank.
            return (string)Registry.GetValue(_keyName, _valueName, string.Empty);
        }

        private static string RetornarServidorArquivoXml(string arquivoXml)
        {
            var xmlDoc = new XmlDocument();
            // A null resolver stops the load from fetching external DTDs or entities that the file
            // references.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(arquivoXml);
            var configuracoes = xmlDoc.SelectNodes("Configuracao");
            if (configuracoes == null || configuracoes.Count == 0) return string.Empty;
            var configuracao = configuracoes.Item(0);
            var servidor = configuracao["ServidorPerva"];
            // Null when the ServidorPerva child is missing; the caller treats that as blank and
            // keeps ServerName.
            var linkServidor = servidor?.InnerText;
            return (linkServidor);
        }
    }
}
