/*
 * Collects error notices (method and message) in an in-memory list that lasts as long as the
 * instance, stamping each with local time.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Errors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Domain.Errors
{
    public class NotificacaoErrosService : INotificacaoErrosService
    {
        private readonly List<NotificacoesErros> _lista = new List<NotificacoesErros>();

        public void Adicionar(string metodo, string mensagem)
        {
            _lista.Add(new NotificacoesErros
            {
                Metodo = metodo,
                Mensagem = mensagem,
                TimeStamp = DateTime.Now
            });
        }

        public IEnumerable<NotificacoesErros> Erros()
        {
            // Sorts on each enumeration, newest first. Notices with equal timestamps keep
            // insertion order because OrderByDescending is stable.
            return _lista.OrderByDescending(o => o.TimeStamp);
        }
    }
}
