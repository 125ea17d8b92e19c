/*
 * Forwards each application request to one domain service taken from a dependency container, then
 * returns the collected errors together with the result. The error service is resolved once, in
 * the constructor, while each domain service is resolved again on every call. Errors reach the
 * returned tuple only if the container gives the domain services the same INotificacaoErrosService
 * instance that this class holds.
 */
using Belvevik.Folha.Afastamento.Application.Interfaces;
using Belvevik.Folha.Afastamento.Domain.Entities.Errors;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Prontuario;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Infra.CrossCutting;
using System;
using System.Collections.Generic;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.Folha.Afastamento.Application.Implementations
{
    /// <summary>
    /// Classe responsável por ser o ponto de entrada que dispara as regras de negócio
    /// </summary>
    public class AfastamentoAppService : IAfastamentoAppService
    {
        /// <summary>
        /// Created by this class itself rather than injected, so every AfastamentoAppService
        /// instance builds its own container.
        /// </summary>
        private readonly CoreInjector _container;

        /// <summary>
        /// Kept for the lifetime of this object and read after every operation.
        /// </summary>
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public AfastamentoAppService()
        {
            // The container has to exist before the next line can resolve anything from it, so
            // these two steps must stay in this order.
            _container = DependencyInjector.ContainerInit();

            _notificacaoErrosService = _container.GetService<INotificacaoErrosService>();
        }

        /// <summary>
        /// Every method below follows the same pattern: resolve the service, call it, then read the
        /// errors.
        /// </summary>
        public (IEnumerable<NotificacoesErros> Erros, IEnumerable<ProntuarioViewModel> Prontuarios) Anteriores(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime periodoInicial)
        {
            // Any exception thrown by the service passes straight through to the caller, because
            // there is no catch here and so no tuple is returned.
            IEnumerable<ProntuarioViewModel> retorno = _container.GetService<IProntuarioService>().Anteriores(dirG, dirP, empresaCodigo, funcionarioCodigo, ocorrenciaCodigo, periodoInicial);

            // Errors are read only after the service has returned, so any error recorded during
            // that call is included.
            return (_notificacaoErrosService.Erros(), retorno);
        }

        public (IEnumerable<NotificacoesErros> Erros, AfastamentoInformacao AfastamentoInformacao) AvosDecimoPerdido(PatronalParam patronalParam)
        {
            AfastamentoInformacao retorno = _container.GetService<IPatronalService>().AvosDecimoPerdido(patronalParam);

            return (_notificacaoErrosService.Erros(), retorno);
        }

        public (IEnumerable<NotificacoesErros> Erros,  IEnumerable<ProntuarioViewModel> Prontuario) Historico(string dirG, string dirP, string identificador)
        {
            IEnumerable<ProntuarioViewModel> retorno = _container.GetService<IProntuarioService>().Historico(dirG, dirP, identificador);

            return (_notificacaoErrosService.Erros(), retorno);
        }

        public (IEnumerable<NotificacoesErros> Erros, IEnumerable<string> Ocorrencias) OcorrenciasOficiais(string dirG, string dirP)
        {
            IEnumerable<string> retorno = _container.GetService<IProntuarioService>().OcorrenciasOficiais(dirG, dirP);

            return (_notificacaoErrosService.Erros(), retorno);
        }

        public (IEnumerable<NotificacoesErros> Erros, AfastamentoInformacao RetornarPerdaFerias) PerdaFerias(PerdaFeriasParam perdaFeriasParam)
        {
            // Exposed under the name PerdaFerias, but it calls RetornarPerdaFerias; the tuple
            // element also carries that name.
            AfastamentoInformacao retorno = _container.GetService<IPerdaFeriasService>().RetornarPerdaFerias(perdaFeriasParam);

            return (_notificacaoErrosService.Erros(), retorno);
        }

        public (IEnumerable<NotificacoesErros> Erros, PatronalInformacaoViewModel PatronalInformacao) RetornarQtdDiasMes(PatronalParam patronalParam)
        {
            PatronalInformacaoViewModel retorno = _container.GetService<IPatronalService>().RetornarQtdDiasMes(patronalParam);

            return (_notificacaoErrosService.Erros(), retorno);
        }
    }
}
