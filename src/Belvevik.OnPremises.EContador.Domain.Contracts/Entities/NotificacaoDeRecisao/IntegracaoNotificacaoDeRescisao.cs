/*
 * Termination notice record received for integration. Its text fields start as empty strings, so a
 * field left unset fails the notice validator's 1-character minimum instead of being null.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.NotificacaoDeRecisao
{
    public class IntegracaoNotificacaoDeRescisao
    {
        public int NotificacaoId { get; set; }
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string Documento { get; set; } = string.Empty;
        public string TipoAviso { get; set; } = string.Empty;
        public DateTime? SolicitacaoData { get; set; }
        public bool Simulacao { get; set; }
        public int TipoDesligamento { get; set; }
        public int StatusNotificacao { get; set; }
        public string Emissor { get; set; } = string.Empty;
    }
}
