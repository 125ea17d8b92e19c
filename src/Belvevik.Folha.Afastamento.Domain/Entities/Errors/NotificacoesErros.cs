/*
 * Holds one error entry: when it happened, the reporting method and the message.
 */
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Errors
{
    public class NotificacoesErros
    {
        public DateTime TimeStamp { get; set; }

        public string Metodo { get; set; } = string.Empty;

        public string Mensagem { get; set; } = string.Empty;
    }
}
