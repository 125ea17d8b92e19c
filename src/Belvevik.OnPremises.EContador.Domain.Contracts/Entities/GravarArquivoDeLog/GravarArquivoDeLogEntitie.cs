/*
 * Data holder for one communication log record: a file path, a status id, a timestamp and a
 * message. FilePath starts empty rather than null.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.GravarArquivoDeLog
{
    public class GravarArquivoDeLogEntitie
    {
        public int ComunicacaoLogId { get; set; }
        public string FilePath { get; set; } = string.Empty;
        public int  SituacaoId { get; set; }
        public DateTime  DataHora { get; set; }
        public string Mensagem { get; set; }
    }
}
