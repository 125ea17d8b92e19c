/*
 * Carries one employee's data for the API: links to company, department and union by external
 * identifier, then personal, document, address and job fields, a base salary and the nested
 * working schedule.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios
{
    /// <summary>
    /// Corpo enviado à API do eContador para cadastrar, atualizar ou excluir um funcionário
    /// (mapeado pelo AutoMapper a partir de IntegracaoFuncionario: mesmos nomes).
    /// </summary>
    public class ApiFuncionariosCadastroRequest
    {
        /// <summary>
        /// These three identifiers link the employee to its company, department and union as plain
        /// strings, with no check that they are set.
        /// </summary>
        public string EmpresaExternoId { get; set; }
        public string DepartamentoExternoId { get; set; }
        public string SindicatoExternoId { get; set; }
        public string ExternoId { get; set; }
        public string Codigo { get; set; }
        public string Cpf { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Admissao, Demissao, Nascimento and the other dates are strings, so their format is
        /// whatever the mapper or caller writes.
        /// </summary>
        public string Admissao { get; set; }
        public string Demissao { get; set; }
        public string Nascimento { get; set; }
        public string FormaDePagamento { get; set; }
        public string Afastamento { get; set; }
        public string Retorno { get; set; }
        public string Email { get; set; }
        public string EstadoCivil { get; set; }
        public string Nacionalidade { get; set; }
        public string Naturalidade { get; set; }
        public string Pis { get; set; }
        public string CarteiraDeTrabalho { get; set; }
        public string EmissaoCarteiraDeTrabalho { get; set; }
        public string Serie { get; set; }
        public string Identidade { get; set; }
        public string EmissaoIdentidade { get; set; }
        public string Cep { get; set; }
        public string Rua { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string NomeFuncao { get; set; }
        public string Telefone { get; set; }
        public string TelefoneCelular { get; set; }
        public string Sexo { get; set; }
        public string OrgaoEmissorIdentidade { get; set; }
        public string VencimentoExperiencia { get; set; }
        public string ProrrogacaoExperiencia { get; set; }
        public string Estabilidade { get; set; }
        /// <summary>
        /// SalarioBase is a float, the only numeric field, and float keeps about seven significant
        /// digits: 123456.78 survives, but 1234567.89 is stored as 1234567.875.
        /// </summary>
        public float SalarioBase { get; set; }
        /// <summary>
        /// Horarios nests the schedule as an object rather than as flat fields.
        /// </summary>
        public Horarios Horarios { get; set; }
    }
}
