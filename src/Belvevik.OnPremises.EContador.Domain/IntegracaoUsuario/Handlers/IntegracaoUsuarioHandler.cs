/*
 * Fans out user synchronisation into per-user bus commands. For each user the repository returns
 * for the given ProempConfig list, it loads that user's companies, builds an API request through
 * IUsuarioRequest, and sends an IntegracaoUsuarioRemoveCommand when the user is marked Excluir, or
 * an IntegracaoUsuarioIncludeCommand for any other command. This handler only reads and
 * dispatches; the API calls, status updates and integration logging happen in the per-user
 * handlers. Handle returns a completed Task of false for a null message or any exception raised
 * while reading or dispatching, and true otherwise.
 */
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoUsuario;
using Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Handlers
{
    public class IntegracaoUsuarioHandler : CommandHandler<IntegracaoUsuarioCommand>
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoUsuarioRepository _integracaoUsuarioRepository;
        private readonly IUsuarioRequest _usuarioRequest;
        /// <summary>
        /// Set once in the constructor and used as the source name for the start-of-run debug log.
        /// </summary>
        private string _typeName;
        public IntegracaoUsuarioHandler(IBusHandler bus,
                                        ILogging logging,
                                        IIntegracaoUsuarioRepository integracaoUsuarioRepository,
                                        IUsuarioRequest usuarioRequest)
                                        : base(bus)
        {

            _logging = logging;
            _integracaoUsuarioRepository = integracaoUsuarioRepository;
            _usuarioRequest = usuarioRequest;
            _typeName = _typeName = nameof(IntegracaoUsuarioHandler); ;
        }

        public override Task Handle(IntegracaoUsuarioCommand message)
        {
            // A null message is logged here directly, outside the try, and reported as false
            // without being thrown.
            if (message == null)
            {
                var typeName = GetType().Name;
                var ex = new ArgumentException($"{typeName} is required.");
                _logging.TrackException(typeName, ex);
                return Task.FromResult(false);
            }
            try
            {
                _logging.Debug(_typeName, "Iniciando integração de usuários.");

                var clienteConfig = message.Entity.ClienteConfig;
                // A null ListaProemp stays null instead of throwing here; it is still passed on to
                // the repository.
                var lstProemp = message.Entity.ListaProemp?.ToList();

                ProcessarIntegracaoUsuarios(clienteConfig, lstProemp);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Sends exactly one command for each user returned: the continue after the remove dispatch
        /// keeps an Excluir user from also getting an include command.
        /// </summary>
        private void ProcessarIntegracaoUsuarios(ClienteConfig clienteConfig, List<ProempConfig> lstProemp)
        {
            // ToList makes one pass over the repository result, so Count and the indexing below
            // work on that same list.
            var objIntegracaoUsuarios = _integracaoUsuarioRepository.GetUsuarios(lstProemp).ToList();
            for (int i = 0; i < objIntegracaoUsuarios.Count; i++)
            {
                var objEmpresas = _integracaoUsuarioRepository.GetUsuarioEmpresas(objIntegracaoUsuarios[i].Id).ToList();
                // The request is built from the user and its companies, so each command carries
                // the user's full company list.
                var apiRequest = _usuarioRequest.RetornarUsuarioRequest(objIntegracaoUsuarios[i], objEmpresas);

                // Only Excluir selects removal; any other command, Alterar included, goes to the
                // include handler.
                if (objIntegracaoUsuarios[i].IntegracaoComando == Contracts.Enums.ComandoIntegracao.Excluir)
                {
                    // Every command uses the first ProempConfig's id whatever entry the user came
                    // from; if lstProemp is null or empty and at least one user is returned,
                    // lstProemp[0] throws and Handle's catch returns false.
                    bus.SendCommand(new IntegracaoUsuarioRemoveCommand(
                        clienteConfig.CodigoCrm.ToString(),
                        clienteConfig.Cnpj.ToString(),
                        apiRequest,
                        objIntegracaoUsuarios[i].Id,
                        objIntegracaoUsuarios[i].IntegracaoComando,
                        lstProemp[0].ProempConfigId));
                    continue;
                }

                bus.SendCommand(new IntegracaoUsuarioIncludeCommand(
                    clienteConfig.CodigoCrm.ToString(),
                    clienteConfig.Cnpj.ToString(),
                    apiRequest,
                    objIntegracaoUsuarios[i].Id,
                    objIntegracaoUsuarios[i].IntegracaoComando,
                    lstProemp[0].ProempConfigId));
            }
        }
    }
}
