/*
 * Checks that client and ProEmp configuration exist, then hands the company and user integration
 * to other commands on the bus. Handle takes the first client configuration and the full ProEmp
 * list, and logs the first ProEmp's address. It then sends an IntegracaoEmpresaCommand followed by
 * an IntegracaoUsuarioCommand, each carrying the client configuration and every ProEmp entry.
 */
using Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands;
using Belvevik.OnPremises.EContador.Domain.IntegracaoUsuario.Commands;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Handlers
{
    public class IntegracaoCadastroHandler : CommandHandler<IntegracaoCadastroCommand>
    {
        private readonly ILogging _logging;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Fixed name used as the log source, set in the constructor instead of being computed with
        /// GetType().
        /// </summary>
        private string _typeName;
        public IntegracaoCadastroHandler(IBusHandler bus,
            ILogging logging,
            IClientConfigRepository clientConfigRepository,
            IProempConfigRepository proempConfigRepository,
            IUnitOfWork unitOfWork
        )
            : base(bus)
        {
            _logging = logging;
            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;
            _typeName = "IntegracaoCadastroHandler";
        }

        public override Task Handle(IntegracaoCadastroCommand message)
        {

            // A null message is logged and answered with false outside the try block, without
            // throwing.
            if (message == null)
            {
                var exception = new ArgumentException(_typeName + " is required.");
                _logging.TrackException(_typeName, exception);
                return Task.FromResult(false);

            }
            try
            {
                // Inicio - Cliente
                var clienteConfig = _clientConfigRepository.GetClienteConfig()?.FirstOrDefault();
                if (clienteConfig == null)
                {
                    _logging.TrackException(_typeName, "Os parâmetros de configuração do Cliente estão nulos.");
                    return Task.FromResult(false);
                }
                //Fim - Cliente

                //Inicio - ProEmp
                var lstProempConfig = _proempConfigRepository.GetProempConfig()?.ToList();

                if (lstProempConfig == null || lstProempConfig.Count == 0)
                {
                    _logging.TrackException(_typeName, "Os parâmetros de configuração da ProEmp estão nulos.");
                    return Task.FromResult(false);
                }
                // Only the first ProEmp's address is logged, although every entry is passed on.
                _logging.Debug(_typeName, "Proemp selecionada - " + lstProempConfig[0].Endereco.ToString());
                //Fim - ProEmp

                // Inicio - Processamento
                IntegrarEmpresas(clienteConfig, lstProempConfig);
                // Companies are dispatched before users; both commands receive the same client
                // configuration and ProEmp entries.
                IntegrarUsuarios(clienteConfig, lstProempConfig);
                // Fim - Processamento

                _logging.Debug(_typeName, "Integração de cadastros finalizada.");
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logging.TrackException(_typeName, e.Message); 
                return Task.FromResult(false);
            }
        }

        private void IntegrarEmpresas(ClienteConfig clienteConfig, IEnumerable<ProempConfig> lstProemp)
        {
            // The work is queued on the bus rather than done here, so Handle's true reflects only
            // the configuration checks and the dispatch calls.
            bus.SendCommand(new IntegracaoEmpresaCommand(clienteConfig,lstProemp));
        }

        private void IntegrarUsuarios(ClienteConfig clienteConfig, List<ProempConfig> lstProemp)
        {
            bus.SendCommand(new IntegracaoUsuarioCommand(clienteConfig, lstProemp));
        }
    }
}
