/*
 * Sends locally queued payroll events to the remote events API and records each outcome. Handle
 * checks that client and ProEmp configuration exist, then passes the first entry of each to
 * IntegrarEventos. For every event from RetornaIntegracoes, IntegrarEventos converts it and calls
 * CadastrarOuAtualizar. In a transaction per event, it then stores Processado or Erro and
 * dispatches an IntegracaoLogCommand on the bus.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.EventosFolhaNet.Commands;
using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;



namespace Belvevik.OnPremises.EContador.Domain.EventosFolhaNet.Handlers
{
    public class IntegracaoEventosHandler : CommandHandler<IntegracaoEventosCommand>
    {
        private readonly ILogging _logging;
        private readonly IClientConfigRepository _clientConfigRepository;
        private readonly IProempConfigRepository _proempConfigRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IApiEventosRepository _apiEventosRepository;
        private readonly IIntegracaoEventosRepository _integracaoEventosRepository;
        private readonly IEventoRequest _eventoRequest;
       
        public IntegracaoEventosHandler(IBusHandler bus,
            ILogging logging,
            IClientConfigRepository clientConfigRepository,
            IProempConfigRepository proempConfigRepository,
            IUnitOfWork unitOfWork,
            IApiEventosRepository apiEventosRepository,
            IIntegracaoEventosRepository integracaoEventosRepository,
            IEventoRequest eventoRequest
            )
            : base(bus)
        {
            _logging = logging;
            _clientConfigRepository = clientConfigRepository;
            _proempConfigRepository = proempConfigRepository;
            _unitOfWork = unitOfWork;
            _apiEventosRepository = apiEventosRepository;
            _integracaoEventosRepository = integracaoEventosRepository;
            _eventoRequest = eventoRequest;
        }

        /// <summary>
        /// Returns Task.FromResult of a bool. A missing client or ProEmp configuration gives false.
        /// Any exception, including the null-message check and failures inside IntegrarEventos, is
        /// caught, logged by message, and also gives false.
        /// </summary>
        public override Task Handle(IntegracaoEventosCommand message)
        {
            try
            {
                if (message == null)
                    throw new ArgumentException(GetType().Name + " is required.");



                // Inicio - Cliente
                var clienteConfig = _clientConfigRepository.GetClienteConfig().ToList();
                // Unlike the vacation integration, a missing client configuration counts as a
                // failure here.
                if (!clienteConfig.Any())
                    return Task.FromResult(false);

                // Fim - Cliente

                // Inicio - Proemp
                var proempConfig = _proempConfigRepository.GetProempConfig().ToList();
                if (!proempConfig.Any())
                    return Task.FromResult(false);
                // Fim - Proemp


                _logging.Debug(GetType().Name, "Iniciando integração de eventos.");

                #region Baixar Eventos
                IntegrarEventos(clienteConfig.FirstOrDefault(), proempConfig.FirstOrDefault());
                #endregion


                _logging.Debug(GetType().Name, "Integração de eventos finalizada.");

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e.Message);
                return Task.FromResult(false);
            }
        }

        #region IntegrarEventos
        /// <summary>
        /// Has no exception handling of its own: an exception on any event propagates to Handle,
        /// and the remaining events of this run are skipped.
        /// </summary>
        private void IntegrarEventos(ClienteConfig clienteConfig, ProempConfig proempConfig)
        {
           

            foreach (IntegracaoEventos evento in _integracaoEventosRepository.RetornaIntegracoes())
            {

                    _logging.Success(GetType().Name, "Integrando Evento: " + evento.EventoCodigo + "-" + evento.EventoDescricao+ " ...");
                    var api = _eventoRequest.ConverterEntidade(evento);
                    
                    // The API call happens before the transaction opens, so it is outside the unit
                    // of work.
                    var request = _apiEventosRepository.CadastrarOuAtualizar(clienteConfig.CodigoCrm.ToString(), clienteConfig.Cnpj.ToString(), api);
                    
                    // Only a Status of exactly 200 counts as success; a 201 or 204, for example,
                    // is stored as Erro.
                    var statusIntegracao =  (request.Status == 200) ? StatusIntegracao.Processado : StatusIntegracao.Erro;

                    // Each event gets its own transaction, so events already committed keep their
                    // status if a later one throws.
                    _unitOfWork.BeginTransaction();
                    //  Atualizar logo após o envio
                    _integracaoEventosRepository.Atualizar(statusIntegracao, evento.EventoId);
                    //  Adicionar Log
                    Log((int)evento.IntegracaoComandoId, proempConfig.ProempConfigId, request.Message, evento.EventoId);

                    _unitOfWork.Commit();
                    
                
               
            }
        }
        #endregion



        /// <summary>
        /// Sends an IntegracaoLogCommand with the event's command id, the ProEmp id, the API
        /// message and the event id in the last slot; every other slot is null.
        /// </summary>
        private void Log(int idComandoIntegracao, int idProemp, string mensagem,int? idEvento)
        {
            bus.SendCommand(new IntegracaoLogCommand(
                idComandoIntegracao
                , null
                , null
                , idProemp
                , mensagem
                ,null
                ,null
                ,null
                ,null
                ,null
                ,idEvento));
        }

        



    }

}
