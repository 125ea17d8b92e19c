/*
 * Output row that adds company identity (code, legal name, CNPJ/CPF), employee identity (code,
 * name, CPF, admission) and HR division to the inherited period fields.
 * IPeriodoAquisitivoAppServiceHandler returns a sequence of these rows.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class FeriasPosicaoViewModel : FeriasPosicaoPeriodoViewModel
    {
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string EmpresaRazao { get; set; } = string.Empty;
        public string EmpresaCnpjCpf { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string FuncionarioNome { get; set; } = string.Empty;
        public string FuncionarioCpf { get; set; } = string.Empty;
        public DateTime FuncionarioAdmissao { get; set; }
        public string DivisaoRh { get; set; } = string.Empty;
    }
}
