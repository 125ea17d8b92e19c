/*
 * Request body of contracts, each linking company and employee external ids to a type, a due date
 * and an extension date. The list starts empty.
 */
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Contratos
{
   public  class ApiContratosRequest
    {
        public IList<Contrato> Contratos { get; set; } = new List<Contrato>();
    }

    public class Contrato
    {
        public string EmpresaExternoId { get; set; }
        public string FuncionarioExternoId { get; set;  }
        public int TipoContrato { get; set; }
        public string Vencimento { get; set; }
        public string Prorrogacao { get; set; }
    }
}
