namespace Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoEmpresa
{
    using System.Collections.Generic;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoEmpresa;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;

    /// <summary>
    /// Camada que define as propriedades que serao usadas para fazer a interface entre as propriedades do Belvevik RM e API do ContadorVirtual.
    /// </summary>
    public class EmpresaRequest : IEmpresaRequest
    {
        /// <summary>
        /// Filled once per instance; maps source regime codes to eContador tags, with several codes
        /// sharing a tag.
        /// </summary>
        private Dictionary<string, string> _dictRegimeTributario;

        /// <summary>
        /// Criando uma instancia de Empresa Request que irá iniciar o dictionary RegimeTributario que contem as informações necessarias para a conversao do código de RT.
        /// </summary>
        public EmpresaRequest()
        {
            PreencherDictionaryRegimeTributario();
        }

        ///<summary>
        /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
        /// Retornando assim a model utilizada na integração com a API.
        /// </summary>
        /// <param name="empresa">Model do Belvevik Win da Empresa.</param>
        /// <returns>Retorna a ApiEmpresasRequest com as propriedades necessarias para fazer a chamada da API criar e/ou retornar sobre uma empresa.</returns>
        public ApiEmpresasRequest RetornarEmpresaRequest(EmpresaIntegracao empresa)
        {
            if (empresa == null)
            {
                // A null company yields an empty request in which Ativa keeps its default, false.
                return new ApiEmpresasRequest();
            }

            // Ativa is always true whatever the source says. Cep loses its hyphens ('12345-678'
            // becomes '12345678') and throws when null.
            return new ApiEmpresasRequest
            {
                ExternoId = empresa.ExternoId,
                Ativa = true,
                Atividade = empresa.Atividade,
                Bairro = empresa.Bairro,
                Cei = empresa.Cei,
                Cep = empresa.Cep.Replace("-", string.Empty),
                Cnae = empresa.Cnae,
                ControlaTransferenciaEntreTomadores = empresa.ControlaTransferenciaEntreTomadores,
                CpfCnpj = empresa.CpfCnpj,
                Email = empresa.Email,
                Endereco = empresa.Endereco,
                EnderecoComplemento = empresa.EnderecoComplemento,
                EnderecoNumero = empresa.EnderecoNumero,
                InscricaoEstadual = empresa.InscricaoEstadual,
                InscricaoMunicipal = empresa.InscricaoMunicipal,
                Integra = empresa.Integra,
                Nome = empresa.Nome,
                NomeFantasia = empresa.NomeFantasia,
                Telefone = empresa.Telefone,
                Uf = empresa.Uf,
                UsuarioPermissaoAcesso = empresa.UsuarioPermissaoAcesso,
                RegimeTributario = RetornarTagRegimeTributario(empresa.RegimeTributario, empresa.Personalidade),
                CodMunicipio = empresa.CodigoMunicipio
            };
        }

        /// <summary>
        /// Função para converter o Regime Tributario do formato da Tabela do Belvevik Win para o formato do Contador Virtual.
        /// </summary>
        /// <param name="regimeTributario">Id que será convertido.</param>
        /// <param name="personalidadeId">Personalidade da Empresa contida em EmpresaIntegracao - Personalidade.</param>
        /// <returns>Id do Regime Tributario no formato do EContador.</returns>
        private string RetornarTagRegimeTributario(string regimeTributario, string personalidadeId)
        {
            string convertIdRegimeTributario = string.Empty;

            // A physical person always gets TagRegimeTributarioEContador8, whatever its regime
            // code.
            if (personalidadeId == IntegracaoResource.PersonalidadeFisica)
            {
                return IntegracaoResource.TagRegimeTributarioEContador8;
            }

            // TryGetValue throws ArgumentNullException for a null regime; an unknown code falls
            // through to empty.
            if (_dictRegimeTributario.TryGetValue(regimeTributario, out convertIdRegimeTributario))
            {
                return convertIdRegimeTributario;
            }

            return string.Empty;
        }

        /// <summary>
        /// Atribuido ao Dictionary todos os Regimes Tributarios da tabela do Belvevik Win e seu respectivo ID do EContador.
        /// </summary>
        private void PreencherDictionaryRegimeTributario()
        {
            // Lucro Real and its estimated form share one tag, as do the two Lucro Presumido
            // variants and the two Simples Nacional sizes. A repeated key would throw during
            // construction.
            _dictRegimeTributario = new Dictionary<string, string>
            {
                { IntegracaoResource.IndicadorRegimeLucroReal, IntegracaoResource.TagRegimeTributarioEContador1 },
                { IntegracaoResource.IndicadorRegimeLucroRealEstimado, IntegracaoResource.TagRegimeTributarioEContador1 },
                { IntegracaoResource.IndicadorRegimeLucroPresumidoCompetencia, IntegracaoResource.TagRegimeTributarioEContador2 },
                { IntegracaoResource.IndicadorRegimeLucroPresumidoCaixa, IntegracaoResource.TagRegimeTributarioEContador2 },
                { IntegracaoResource.IndicadorRegimeSimplesNacionalME, IntegracaoResource.TagRegimeTributarioEContador3 },
                { IntegracaoResource.IndicadorRegimeSimplesNacionalEPP, IntegracaoResource.TagRegimeTributarioEContador3 },
                { IntegracaoResource.IndicadorRegimeLucroArbitrado, IntegracaoResource.TagRegimeTributarioEContador4 },
                { IntegracaoResource.IndicadorRegimeImune, IntegracaoResource.TagRegimeTributarioEContador5 },
                { IntegracaoResource.IndicadorRegimeIsenta, IntegracaoResource.TagRegimeTributarioEContador6 }
            };
        }
    }
}
