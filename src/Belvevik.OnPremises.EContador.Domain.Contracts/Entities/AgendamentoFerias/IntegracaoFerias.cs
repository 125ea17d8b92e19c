/*
 * Holds one vacation record as IIntegracaoFeriasRepository stores it: company and employee codes,
 * acquisition and enjoyment periods, payment and bonus dates, and integration status and command.
 * Nullable dates let any of them be absent.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias
{
    public class IntegracaoFerias
    {
        public int FeriasId { get; set; }
        public string EmpresaCodigo { get; set; }
        public string FuncionarioCodigo { get; set; }
        public int FeriasIntegradorId { get; set; }
        public DateTime? AquisitivoDe { get; set; }
        public DateTime? AquisitivoAte { get; set; }
        public DateTime? UsufruidoDe { get; set; }
        public DateTime? UsufruidoAte { get; set; }
        public DateTime? Pagamento { get; set; }
        public DateTime? AbonoData { get; set; }
        public int AbonoDias { get; set; }
        public bool Adiantamento13 { get; set; }
        public string Anotacao { get; set; }
        public string Observacao { get; set; }

        /// <summary>
        /// These use FeriasStatus and FeriasComandos, whose alias names share the same underlying
        /// values.
        /// </summary>
        public FeriasStatus StatusIntegradorId { get; set; }
        public FeriasComandos IntegracaoComandoId { get; set; }
        public int EmpresaId { get; set; }
        public int FuncionarioId { get; set; }
    }
}
