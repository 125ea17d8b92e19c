/*
 * Holds the data that IIntegracaoPrevisaoFeriasRepository.RetornaDadosAutomacao returns for one
 * employee. CondicaoFuncionario is a plain int here, not the enum of that name.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias
{
    public class AutomacaoPrevisaoFerias
    {
        public string CodigoOperador { get; set; }
        public string EmpresaExternoId { get; set; }
        public string Razao { get; set; }
        public string CnpjCpf { get; set; }
        public string FuncionarioExternoId { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
        public int CondicaoFuncionario { get; set; }
        public decimal HoraBase { get; set; }
        public string DepartamentoExternoId { get; set; }
        public DateTime Admissao { get; set; }
        public DateTime DataAtual { get; set; }
    }
}
