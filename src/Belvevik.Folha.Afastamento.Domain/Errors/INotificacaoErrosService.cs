/*
 * Collects errors while a request runs; AfastamentoAppService returns Erros() next to every
 * result.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Errors;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Errors
{
    public interface INotificacaoErrosService
    {
        void Adicionar(string metodo, string mensagem);

        IEnumerable<NotificacoesErros> Erros();
    }
}
