/*
 * Holds one vacation-forecast row: company and employee ids, acquisition period, due date and
 * grant deadline. The dates are nullable, so any of them may be absent.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias
{
    public class IntegracaoPrevisaoFerias
    {
        public int Id { get; set; }
        public string EmpresaExternoId { get; set; }
        public string FuncionarioExternoId { get; set; }
        public DateTime? AquisitivoDe { get; set; }
        public DateTime? AquisitivoAte { get; set; }
        public DateTime? Vencimento { get; set; }
        public DateTime? ConcederAte { get; set; }
        public int EmpresaId { get; set; }
        public int FuncionarioId { get; set; }
    }
}
