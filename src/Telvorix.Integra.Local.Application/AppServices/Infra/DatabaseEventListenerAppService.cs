/*
 * Keeps database-related caches in step across the Integra service processes through named pipes.
 * When one of three domain events fires in this process, its registered handler first marks the
 * local caches for update through queries on the bus. It then serializes the same command with its
 * arguments and sends it to each other listed process. A command arriving from another process
 * goes through OnEvent and ExecuteCommand, which only update the local caches and do not forward
 * it again, so a notification travels a single hop. StartListening registers the handlers before
 * starting the base listener, and StopListening and Dispose release them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class DatabaseEventListenerAppService : NamedPipeEventListenerAppService, IDatabaseEventListernerAppService
    {
        /// <summary>
        /// Suffix handed to the base constructor; the memory listener passes its own ".Memory"
        /// suffix, so the two listeners are built with distinct values.
        /// </summary>
        private const string _pipeNameSufix = ".Database";
        /// <summary>
        /// Upper-cased once, so SendCommandToAllIntegraProcesses can skip this process with a plain
        /// ordinal comparison against the upper-case names in the list below.
        /// </summary>
        private readonly string _currentProcessNameUpperCase = GetCurrentProccessName().ToUpperInvariant();

        // Definir os nomes de todos os serviços da solução Integra que receberão a notificação que o banco de dados foi criado/deletado.
        private readonly IEnumerable<string> _integraProcessesNamesUperCase = new string[]
        {
            "TELVORIX.INTEGRA.LOCAL.API",
            "TELVORIX.INTEGRA.LOCAL.SENDER",
            "TELVORIX.INTEGRA.LOCAL.RECEIVER",
            "TELVORIX.INTEGRA.LOCAL.HEALTH"
        };

        /// <summary>
        /// Carries the mark-cache-for-update queries; their bool replies are never read in this
        /// class.
        /// </summary>
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// Handles returned by Register. StopListening and Dispose dispose them, and StopListening
        /// also resets them to null.
        /// </summary>
        private IDisposable _messageDatabaseCreatedRegistrationRemover;
        private IDisposable _messageDatabaseDeletedRegistrationRemover;
        private IDisposable _queueDatabaseCreatedRegistrationRemover;
        /// <summary>
        /// Makes Dispose(bool) release the registrations at most once.
        /// </summary>
        private bool _disposedValue;

        public DatabaseEventListenerAppService(IBusQueryHandler busQueryHandler, IIntegraLogger logger) : base(_pipeNameSufix, logger)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Each handler updates this process's caches first and then broadcasts the same command to
        /// the other processes. For the message database events the args are forwarded, but
        /// HandleMessageDatabasesUpdated uses only the command.
        /// </summary>
        public override void StartListening(CancellationToken cancellationToken)
        {
            _messageDatabaseCreatedRegistrationRemover = DomainEvents.MessageDatabaseCreated.Register(args =>
            {
                HandleMessageDatabasesUpdated(DatabaseNotificationCommand.MessageDatabaseCreated);
                SendCommandToAllIntegraProcesses(DatabaseNotificationCommand.MessageDatabaseCreated, args);
            });
            _messageDatabaseDeletedRegistrationRemover = DomainEvents.MessageDatabaseDeleted.Register(args =>
            {
                HandleMessageDatabasesUpdated(DatabaseNotificationCommand.MessageDatabaseDeleted);
                SendCommandToAllIntegraProcesses(DatabaseNotificationCommand.MessageDatabaseDeleted, args);
            });
            _queueDatabaseCreatedRegistrationRemover = DomainEvents.QueueDatabaseCreated.Register(args =>
            {
                // Round-trips the args through the same JSON shape that is sent over the pipe, so
                // local and remote queue notifications are read by one parser.
                HandleQueueDatabaseUpdated(BuildNotificationCommandRequest(DatabaseNotificationCommand.QueueDatabaseCreated, args));
                SendCommandToAllIntegraProcesses(DatabaseNotificationCommand.QueueDatabaseCreated, args);
            });

            base.StartListening(cancellationToken);
        }

        /// <summary>
        /// Stops the base listener before removing the handlers. Nulling the fields lets a later
        /// StartListening register afresh and makes a following Dispose skip them.
        /// </summary>
        public override void StopListening()
        {
            base.StopListening();

            _messageDatabaseCreatedRegistrationRemover?.Dispose();
            _messageDatabaseDeletedRegistrationRemover?.Dispose();
            _queueDatabaseCreatedRegistrationRemover?.Dispose();

            _messageDatabaseCreatedRegistrationRemover = null;
            _messageDatabaseDeletedRegistrationRemover = null;
            _queueDatabaseCreatedRegistrationRemover = null;
        }

        /// <summary>
        /// Expects a JSON object whose "Command" member, matched case-sensitively, holds an
        /// integer. The whole original string is passed on so the queue handler can read its Args.
        /// Invalid JSON makes JObject.Parse throw, while a payload with no Command only logs a
        /// warning.
        /// </summary>
        protected override void OnEvent(string data, Action<string> callback)
        {
            var dataAsJObject = JObject.Parse(data);
            bool dataHasCommand = dataAsJObject.TryGetValue("Command", StringComparison.Ordinal, out JToken tokenCommand);

            if (!dataHasCommand)
            {
                _logger.Warning(GetType().Name, "Comando não identificado.");
                return;
            }

            // The integer is cast without a range check; a value matching no case reaches the
            // default branch of ExecuteCommand and is logged there.
            var command = (DatabaseNotificationCommand)tokenCommand.Value<int>();
            ExecuteCommand(command, data);
        }

        /// <summary>
        /// Base disposal runs first. The registrations are disposed only on the disposing path, and
        /// only on the first call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!_disposedValue)
            {
                if (disposing)
                {
                    _messageDatabaseCreatedRegistrationRemover?.Dispose();
                    _messageDatabaseDeletedRegistrationRemover?.Dispose();
                    _queueDatabaseCreatedRegistrationRemover?.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Wraps the command and its args in one object, so the receiving OnEvent can read Command
        /// and, for queue databases, Args from the same JSON.
        /// </summary>
        private static string BuildNotificationCommandRequest<TArgs>(DatabaseNotificationCommand serviceCommand, TArgs args)
        {
            return JsonConvert.SerializeObject(new DatabaseNotificationCommandArgs<TArgs>
            {
                Command = serviceCommand,
                Args = args
            });
        }

        /// <summary>
        /// Handles only the local cache side. Unlike the domain event handlers it never forwards,
        /// so a received command does not bounce between processes.
        /// </summary>
        private void ExecuteCommand(DatabaseNotificationCommand command, string commandJson)
        {
            switch (command)
            {
                case DatabaseNotificationCommand.MessageDatabaseCreated:
                case DatabaseNotificationCommand.MessageDatabaseDeleted:
                    HandleMessageDatabasesUpdated(command);
                    break;
                case DatabaseNotificationCommand.QueueDatabaseCreated:
                    HandleQueueDatabaseUpdated(commandJson);
                    break;
                default:
                    _logger.Warning(GetType().Name, $"Comando desconhecido: {command}");
                    break;
            }
        }

        /// <summary>
        /// Builds two mark-for-update requests, one for the message database cache and one for the
        /// generic query cache, with flags taken from the command. MessageDatabaseCreated gives
        /// DatabaseCreated true and DatabaseDeleted false, and MessageDatabaseDeleted gives the
        /// reverse; any other command would leave both false.
        /// </summary>
        private void HandleMessageDatabasesUpdated(DatabaseNotificationCommand command)
        {
            var messageDatabasesMarkCacheForUpdateModel = new MessageDatabasesMarkCacheForUpdateModel
            {
                DatabaseCreated = command == DatabaseNotificationCommand.MessageDatabaseCreated,
                DatabaseDeleted = command == DatabaseNotificationCommand.MessageDatabaseDeleted
            };
            _busQueryHandler.SendQuery<MessageDatabasesMarkCacheForUpdateModel, bool>(messageDatabasesMarkCacheForUpdateModel);

            var messageGenericQueryMarkCacheForUpdateModel = new MessageGenericQueryMarkCacheForUpdateModel
            {
                DatabaseCreated = command == DatabaseNotificationCommand.MessageDatabaseCreated,
                DatabaseDeleted = command == DatabaseNotificationCommand.MessageDatabaseDeleted
            };
            _busQueryHandler.SendQuery<MessageGenericQueryMarkCacheForUpdateModel, bool>(messageGenericQueryMarkCacheForUpdateModel);
        }

        /// <summary>
        /// Reads the payload as DatabaseNotificationCommandArgs of QueueDatabaseCreatedEventModel
        /// and forwards only its Database. A payload without Args makes the member access throw.
        /// </summary>
        private void HandleQueueDatabaseUpdated(string commandJson)
        {
            var databaseNotificationCommand = JsonConvert.DeserializeObject<DatabaseNotificationCommandArgs<QueueDatabaseCreatedEventModel>>(commandJson);
            var queueDatabaseMarkCacheForUpdateModel = new QueueDatabaseMarkCacheForUpdateModel
            {
                Database = databaseNotificationCommand.Args.Database
            };
            _busQueryHandler.SendQuery<QueueDatabaseMarkCacheForUpdateModel, bool>(queueDatabaseMarkCacheForUpdateModel);
        }

        /// <summary>
        /// Serializes a fresh payload for each target and skips the entry equal to this process.
        /// With four names, a listed process sends three notifications and an unlisted one sends
        /// four.
        /// </summary>
        private void SendCommandToAllIntegraProcesses<TArgs>(DatabaseNotificationCommand serviceCommand, TArgs args)
        {
            foreach (string integraProcessName in _integraProcessesNamesUperCase)
            {
                if (_currentProcessNameUpperCase == integraProcessName)
                    continue; // Não envia o evento para si mesmo.

                SendEvent(BuildNotificationCommandRequest(serviceCommand, args), integraProcessName);
            }
        }
    }
}
