/*
 * Holds one company integration row as a plain settable property bag: an int identifier, the
 * integration command and status enums, and the company's registration, address and tax fields,
 * with no validation.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities
{
    /// <summary>
    /// Empresa do Belvevik Win pendente de integração (linha de belvevikecont.empresa com o cadastro da empresa).
    /// </summary>
    public class EmpresaIntegracao
    {
        public int EmpresaIntegracaoId { get; set; }
        public string ProempCodigo { get; set; }
        public string EmpresaCodigo { get; set; }
        /// <summary>
        /// The command and the status use the enums imported from the Enums namespace, so unknown
        /// numeric values are not rejected here.
        /// </summary>
        public ComandoIntegracao IntegracaoComando { get; set; }
        public StatusIntegracao Situacao { get; set; }
        public string ExternoId { get; set; }
        public string Uf { get; set; }
        public string Nome { get; set; }
        public string NomeFantasia { get; set; }
        public string CpfCnpj { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Ativa and ControlaTransferenciaEntreTomadores are the only booleans; every other field
        /// except the id and the two enums is a string, so values such as CpfCnpj or Cep keep their
        /// text form.
        /// </summary>
        public bool Ativa { get; set; }
        public string InscricaoEstadual { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string Cep { get; set; }
        public string Integra { get; set; }
        public string Endereco { get; set; }
        public string EnderecoNumero { get; set; }
        public string EnderecoComplemento { get; set; }
        public string Bairro { get; set; }
        public string Atividade { get; set; }
        public string Cnae { get; set; }
        public string Cei { get; set; }
        public string Telefone { get; set; }
        public bool ControlaTransferenciaEntreTomadores { get; set; }
        public string UsuarioPermissaoAcesso { get; set; }
        public string RegimeTributario { get; set; }
        public string Personalidade { get; set; }
        public string CodigoMunicipio { get; set; }
    }
}
