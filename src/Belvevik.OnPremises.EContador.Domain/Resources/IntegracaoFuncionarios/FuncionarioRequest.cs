namespace Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoFuncionarios
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using Newtonsoft.Json;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Funcionarios;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Btrieve;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoFuncionarios;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;

    /// <summary>
    /// Camada que define as propriedades que serao usadas para fazer a interface entre as propriedades do Belvevik RM e API do ContadorVirtual.
    /// </summary>
    public class FuncionarioRequest : IFuncionarioRequest
    {
        /// <summary>
        /// Rows are matched by Tipo: 1 is payment method, 2 civil status, 3 state (used for both
        /// birthplace and state) and 4 sex.
        /// </summary>
        private readonly IList<TabelaGapeContador> _gapeContadorList;
        private readonly IMapper _mapper;
        private readonly IGpsJornSemanalRepository _gpsJornSemanalRepository;

      public FuncionarioRequest(IMapper mapper, IGpsJornSemanalRepository gpsJornSemanalRepository)
      {
         // The table is read from the embedded resource once per instance. Every lookup below
         // scans this list.
         _gapeContadorList = JsonConvert.DeserializeObject<IList<TabelaGapeContador>>(IntegracaoResource.TabelaGAPxEContador);
         _mapper = mapper;
         _gpsJornSemanalRepository = gpsJornSemanalRepository;
      }

      ///<summary>
      /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
      /// Retornando assim a model utilizada na integração com a API.
      /// </summary>
      /// <param name="funcionario">Model do Belvevik Win do Funcionario.</param>
      /// <returns>Retorna a ApiFuncionariosAfastarRequest com as propriedades necessarias para fazer a chamada da API afastar um funcionario.</returns>
      public ApiFuncionariosAfastarRequest RetornarFuncionarioAfastarRequest(IntegracaoFuncionario funcionario)
      {
         if (funcionario == null)
         {
            return null;
         }

         var afastar = new ApiFuncionariosAfastarRequest
         {
            EmpresaExternoId = funcionario.EmpresaExternoId,
            ExternoId = funcionario.ExternoId,
            AfastamentoDescricao = funcionario.AfastamentoDescricao
         };

         // The "-03:00" offset is literal text, not a conversion. The value's clock time is
         // written unchanged, so 14:05 becomes "...T14:05:00.0000000-03:00" whatever its
         // DateTimeKind.
         if (funcionario.Afastamento.HasValue)
         {
            afastar.Afastamento = funcionario.Afastamento.HasValue ? funcionario.Afastamento.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'") : null;
         }

         if (funcionario.Retorno.HasValue)
         {
            afastar.Retorno = funcionario.Retorno.HasValue ? funcionario.Retorno.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'") : null;
         }

         return afastar;
      }

      ///<summary>
      /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
      /// Retornando assim a model utilizada na integração com a API.
      /// </summary>
      /// <param name="funcionario">Tipo que será enviado no JSON.</param>
      /// <returns>Retorna a ApiFuncionariosCadastroRequest com as propriedades necessarias para fazer a chamada da API criar e/ou editar o cadastro de um funcionario.</returns>
      public ApiFuncionariosCadastroRequest RetornarFuncionarioCadastroRequest(ProempConfig proempConfig, IntegracaoFuncionario funcionario)
      {
         // Both arguments are required. Without the config, the schedule files cannot be located.
         if (proempConfig == null || funcionario == null)
         {
            return null;
         }

         // If the mapper returns null, an empty request is used, so the fields below are always
         // set on a real object.
         var funcionarioJson = _mapper.Map<ApiFuncionariosCadastroRequest>(funcionario) ?? new ApiFuncionariosCadastroRequest();

         // The repository logs its own failures and returns a default Horarios instead of
         // throwing, so a missing schedule does not stop the registration.
         funcionarioJson.Horarios = this._gpsJornSemanalRepository.RetornarHorario(proempConfig.EnderecoLogicoBelvevikWin, proempConfig.EnderecoLogicoProemp, funcionario.EmpresaCodigo, funcionario.JornadaCodigo);

         if (funcionario.Afastamento != null)
         {
            funcionarioJson.Afastamento = funcionario.Afastamento?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
         }

         if (funcionario.Retorno != null)
         {
            funcionarioJson.Retorno = funcionario.Retorno?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
         }

         // A code with no row in the table yields null rather than passing the raw value through.
         funcionarioJson.FormaDePagamento = _gapeContadorList.FirstOrDefault(f => f.Tipo == 1 && f.CodigoGap == funcionario.FormaDePagamento)?.CodigoEContador;
         funcionarioJson.EstadoCivil = _gapeContadorList.FirstOrDefault(f => f.Tipo == 2 && f.CodigoGap == funcionario.EstadoCivil)?.CodigoEContador;
         funcionarioJson.Sexo = _gapeContadorList.FirstOrDefault(f => f.Tipo == 4 && f.CodigoGap == funcionario.Sexo)?.CodigoEContador;
         // If Naturalidade is empty, the state is used, so birthplace is looked up in the same
         // Tipo 3 rows as Estado.
         var naturalidade = string.IsNullOrEmpty(funcionario.Naturalidade) ? funcionario.Estado : funcionario.Naturalidade;
         funcionarioJson.Naturalidade = _gapeContadorList.FirstOrDefault(f => f.Tipo == 3 && f.CodigoGap == naturalidade)?.CodigoEContador;
         funcionarioJson.Estado = _gapeContadorList.FirstOrDefault(f => f.Tipo == 3 && f.CodigoGap == funcionario.Estado)?.CodigoEContador;
         // When no issue date is mapped, the current time is used, shifted by -3 hours so it
         // matches the literal offset. For example, 15:00 UTC becomes
         // "...T12:00:00.0000000-03:00".
         funcionarioJson.EmissaoIdentidade = string.IsNullOrEmpty(funcionarioJson.EmissaoIdentidade) ? DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'") : funcionarioJson.EmissaoIdentidade;
         funcionarioJson.Nacionalidade = funcionario.Nacionalidade != "105" ? "105" : funcionario.Nacionalidade;
         // The value is one day before admission with the time kept. An admission on day 10 gives
         // day 9.
         funcionarioJson.Estabilidade = funcionario.DataAdmissao.AddDays(-1).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");

         // Optional experience dates stay null when absent instead of being formatted.
         if (funcionario.VencimentoExperiencia != null)
         {
            funcionarioJson.VencimentoExperiencia = funcionario.VencimentoExperiencia?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
         }

         if (funcionario.ProrrogacaoExperiencia != null)
         {
            funcionarioJson.ProrrogacaoExperiencia = funcionario.ProrrogacaoExperiencia?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'");
         }

         return funcionarioJson;
      }

        /// <summary>
        /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
        /// Retornando assim a model utilizada na integração com a API.
        /// </summary>
        /// <param name="funcionario">Model do Belvevik Win do Funcionario.</param>
        /// <returns>Retorna a ApiFuncionariosDemitirRequest com as propriedades necessarias para fazer a chamada da API desativar/demitir um funcionario.</returns>
        public ApiFuncionariosDemitirRequest RetornarFuncionarioDemitirRequest(IntegracaoFuncionario funcionario)
        {
            if (funcionario == null)
            {
                return null;
            }

            return new ApiFuncionariosDemitirRequest
            {
                EmpresaExternoId = funcionario.EmpresaExternoId,
                ExternoId = funcionario.ExternoId,
                Demissao = funcionario.Demissao
            };
        }

        /// <summary>
        /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
        /// Retornando assim a model utilizada na integração com a API.
        /// </summary>
        /// <param name="funcionario">Model do Belvevik Win do Funcionario.</param>
        /// <returns>Retorna a ApiFuncionariosCadastroRequest com as propriedades necessarias para fazer a chamada da API excluir um funcionario.</returns>
        public ApiFuncionariosCadastroRequest RetornarFuncionarioExcluirRequest(IntegracaoFuncionario funcionario)
        {
            if (funcionario == null)
            {
                return null;
            }

            // Deletion reuses the registration type with only identifiers set. All other fields
            // are left at their defaults.
            return new ApiFuncionariosCadastroRequest
            {
                EmpresaExternoId = funcionario.EmpresaExternoId,
                ExternoId = funcionario.ExternoId,
                Codigo = funcionario.Codigo
            };
        }
    }
}
