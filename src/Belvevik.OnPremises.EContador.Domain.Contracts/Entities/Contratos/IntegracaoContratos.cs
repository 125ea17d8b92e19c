/*
 * Carries a contract record for integration: company and employee external ids, contract type,
 * expiry and extension dates, and the integration command and status. Vencimento and Prorrogacao
 * expose the two dates as text and accept text back.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Contratos
{
    public class IntegracaoContratos
    {
        public int ContratoId { get; set; }
        public string EmpresaCodigo { get; set; }
        public string EmpresaExternoId { get; set; }
        public string FuncionarioExternoId { get; set; }
        public int TipoContrato { get; set; }
        public DateTime VencimentoContrato { get; set; }
        public string Vencimento
        {
            get
            {
                // Always writes seven fractional-second digits and appends the literal -03:00
                // offset, whatever the DateTime's Kind.
                return this.VencimentoContrato.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
            }
            set
            {
                DateTime data;
                // TryParse uses the current culture. Text it cannot parse is ignored, and the
                // previous date stays, which is initially DateTime.MinValue.
                if (DateTime.TryParse(value, out data))
                    this.VencimentoContrato = data;
            }
        }
        public DateTime ProrrogacaoContrato { get; set; }
        public string Prorrogacao
        {
            get
            {
                // Same fixed format and offset as Vencimento.
                return this.ProrrogacaoContrato.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
            }
            set
            {
                DateTime data;
                if (DateTime.TryParse(value, out data))
                    this.ProrrogacaoContrato = data;
            }
        }

        public ComandoIntegracao IntegracaoComandoId { get; set; }
        public StatusIntegracao SituacaoIntegracaoId { get; set; }
    }
}
