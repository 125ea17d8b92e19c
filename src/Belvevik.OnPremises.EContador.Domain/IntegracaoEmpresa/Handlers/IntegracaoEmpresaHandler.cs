/*
 * Turns one company integration command into one bus command per pending company record. Handle
 * checks the message, takes the client configuration and the proemp list from the command entity,
 * and hands them to ProcessarIntegracaoEmpresas. For each proemp address, that method reads the
 * pending companies from the repository and builds an API request for each one. It then sends a
 * remove command when the record's command is Exclude, and an include command otherwise. Failures
 * are logged and reported as a false task result, not thrown.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EmpresaEntity = Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using EmpresaResource = Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoEmpresa;
using EmpresaViewModel = Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoEmpresa.Handlers
{
    public class IntegracaoEmpresaHandler : CommandHandler<IntegracaoEmpresaCommand>
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoEmpresaRepository _integracaoEmpresaRepository;
        private readonly EmpresaResource.IEmpresaRequest _empresaRequest;
        /// <summary>
        /// Source name passed to every logging call in this handler.
        /// </summary>
        private readonly string _typeName = "IntegracaoEmpresaHandler";

        public IntegracaoEmpresaHandler(IBusHandler bus,
            ILogging logging,
            IIntegracaoEmpresaRepository integracaoEmpresaRepository,
           EmpresaResource.IEmpresaRequest empresaRequest)
            : base(bus)
        {
            _logging = logging;
            _integracaoEmpresaRepository = integracaoEmpresaRepository;
            _empresaRequest = empresaRequest;
        }

        /// <summary>
        /// Does no awaiting: it returns an already completed task carrying true on success or false
        /// on failure, and the real work happens in the commands sent over the bus.
        /// </summary>
        public override Task Handle(IntegracaoEmpresaCommand message)
        {
            //Envia integração de empresa para a API API-CRM
            if (message == null)
            {
                // A null message is logged as an exception but not thrown, so the caller only sees
                // a false result.
                var messageError = new ArgumentException($"{_typeName} is required.");
                _logging.TrackException(_typeName, messageError);
                return Task.FromResult(false);
            }

            try
            {
                _logging.Debug(_typeName, $"Iniciando integração de empresas.");

                var clienteConfig = message.Entity.ClienteConfig;

                // When ListaProemp is null this stays null, and the Count call in
                // ProcessarIntegracaoEmpresas then throws; the catch below turns that into a false
                // result.
                var listaProemps = message.Entity.ListaProemp?.ToList();

                ProcessarIntegracaoEmpresas(clienteConfig, listaProemps);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Only the exception message is tracked, not the exception object.
                _logging.TrackException(_typeName, ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Sends one command per company record across all proemps, so two proemps with 3 and 0
        /// pending companies produce exactly 3 commands, and clienteConfig is shared by all of
        /// them.
        /// </summary>
        private void ProcessarIntegracaoEmpresas(EmpresaEntity.ClienteConfig clienteConfig, List<EmpresaEntity.ProempConfig> lstProemp)
        {
            for (var i = 0; i < lstProemp.Count(); i++)
            {
                var lstEmpresasIntegracao = _integracaoEmpresaRepository.GetEmpresas(lstProemp[i].Endereco).ToList();

                for (var j = 0; j < lstEmpresasIntegracao.Count(); j++)
                {
                    // The request is built before the branch because both the remove and the
                    // include command carry it.
                    EmpresaViewModel.ApiEmpresasRequest apiEmpresasRequest = _empresaRequest.RetornarEmpresaRequest(lstEmpresasIntegracao[j]);

                    // Only Exclude takes the remove path; every other command value, such as
                    // Include or Update, goes to the include handler.
                    if (lstEmpresasIntegracao[j].IntegracaoComando == Contracts.Enums.ComandoIntegracao.Exclude)
                    {
                        // CodigoCrm and Cnpj travel as strings, and EmpresaIntegracaoId and
                        // ProempConfigId let the receiving handler update the company's status and
                        // write its log entry.
                        bus.SendCommand(new IntegracaoEmpresaRemoveCommand(
                            clienteConfig.CodigoCrm.ToString(),
                            clienteConfig.Cnpj.ToString(),
                            apiEmpresasRequest,
                            lstEmpresasIntegracao[j].EmpresaIntegracaoId,
                            lstEmpresasIntegracao[j].IntegracaoComando,
                            lstProemp[i].ProempConfigId));
                        continue;
                    }
                    else
                    {
                        bus.SendCommand(new IntegracaoEmpresaIncludeCommand(
                             clienteConfig.CodigoCrm.ToString(),
                             clienteConfig.Cnpj.ToString(),
                             apiEmpresasRequest,
                             lstEmpresasIntegracao[j].EmpresaIntegracaoId,
                             lstEmpresasIntegracao[j].IntegracaoComando,
                             lstProemp[i].ProempConfigId));
                    }
                }
            }
        }
    }
}
