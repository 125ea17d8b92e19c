/*
 * Row of the integration log: the command id, a message and a timestamp. It also holds nullable
 * ids for whichever user, company, config, document, contract, employee, vacation forecast,
 * vacation or event the entry concerns.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities
{
    public class LogIntegracao
    {
        public long IntegracaoLogId { get; set; }

        public int IntegracaoComandoId { get; set; }

        public int? UsuarioId { get; set; }

        public int? EmpresaId { get; set; }

        public int? ProempConfigId { get; set; }

        public string Mensagem { get; set; }

        public DateTime DataHora { get; set; }

        public int? DocumentoId { get; set; }

        public int? ContratoId { get; set; }

        public int? FuncionarioId { get; set; }

        public int? PrevisaoFeriasId { get; set; }

        public int? FeriasId { get; set; }

        public int? EventosId { get; set; }
    }
}
