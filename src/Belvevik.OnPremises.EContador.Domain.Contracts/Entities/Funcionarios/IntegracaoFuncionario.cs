/*
 * Gathers one employee as IIntegracaoFuncionarioRepository returns it. It holds company,
 * department and union external ids, personal and document data, address, contacts, role,
 * experience dates, salary and work schedule, plus the integration command and status. Many dates
 * are plain strings, while leave and experience dates are nullable DateTime values.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios
{
    public class IntegracaoFuncionario
    {
        /// <summary>
        /// Horarios starts as an empty instance so schedule fields can be filled without a null
        /// check. Assigning null afterwards removes that guarantee.
        /// </summary>
        public IntegracaoFuncionario()
        {
            Horarios = new Horarios();
        }

        /// <summary>
        /// A long id, matching the long that IIntegracaoFuncionarioRepository.Update takes.
        /// </summary>
        public long FuncionarioId { get; set; }
        public string EmpresaCodigo { get; set; }
        public string EmpresaExternoId { get; set; }
        public string DepartamentoExternoId { get; set; }
        public string SindicatoExternoId { get; set; }
        public string ExternoId { get; set; }
        public string Codigo { get; set; }
        public string Cpf { get; set; }
        public string Nome { get; set; }
        /// <summary>
        /// Admission appears twice, as DataAdmissao and as text in Admissao. Nothing here keeps the
        /// two in sync.
        /// </summary>
        public DateTime DataAdmissao { get; set; }
        public string Admissao { get; set; }
        public string Demissao { get; set; }
        public string Nascimento { get; set; }
        public string FormaDePagamento { get; set; }
        /// <summary>
        /// Null means no leave or return date is recorded.
        /// </summary>
        public DateTime? Afastamento { get; set; }
        public DateTime? Retorno { get; set; }
        public string AfastamentoDescricao { get; set; }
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
        public DateTime? VencimentoExperiencia { get; set; }
        public DateTime? ProrrogacaoExperiencia { get; set; }
        public string Estabilidade { get; set; }
        /// <summary>
        /// Salary is a float, not a decimal.
        /// </summary>
        public float SalarioBase { get; set; }
        /// <summary>
        /// JornadaCodigo with EmpresaCodigo matches the arguments of
        /// IGpsJornSemanalRepository.RetornarHorario, which returns a Horarios like the one below.
        /// </summary>
        public string JornadaCodigo { get; set; }
        public Horarios Horarios { get; set; }

        public ComandoIntegracao IntegracaoComandoId { get; set; }
        public StatusIntegracao SituacaoIntegracaoId { get; set; }
    }
}
