/*
 * Declares the application-level entry points for leave (afastamento) queries. Each operation
 * returns a named tuple that pairs the errors reported during the call with that call's result.
 * Because of this, callers get both the diagnostics and the data from a single invocation. The
 * dirG and dirP string parameters are passed through unchanged to the matching domain services
 * declared elsewhere in this document.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Errors;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Entities.Prontuario;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Application.Interfaces
{
    /// <summary>
    /// Implemented by AfastamentoAppService, which hands each call to one domain service and then
    /// reads the shared error list.
    /// </summary>
    public interface IAfastamentoAppService
    {
        (IEnumerable<NotificacoesErros> Erros, IEnumerable<ProntuarioViewModel> Prontuarios) Anteriores(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime periodoInicial);

        (IEnumerable<NotificacoesErros> Erros, AfastamentoInformacao AfastamentoInformacao) AvosDecimoPerdido(PatronalParam patronalParam);

        (IEnumerable<NotificacoesErros> Erros, IEnumerable<ProntuarioViewModel> Prontuario) Historico(string dirG, string dirP, string identificador);

        (IEnumerable<NotificacoesErros> Erros, IEnumerable<string> Ocorrencias) OcorrenciasOficiais(string dirG, string dirP);

        (IEnumerable<NotificacoesErros> Erros, AfastamentoInformacao RetornarPerdaFerias) PerdaFerias(PerdaFeriasParam perdaFeriasParam);

        (IEnumerable<NotificacoesErros> Erros, PatronalInformacaoViewModel PatronalInformacao) RetornarQtdDiasMes(PatronalParam patronalParam);
    }
}
