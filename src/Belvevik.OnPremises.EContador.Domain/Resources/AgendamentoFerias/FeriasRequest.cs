/*
 * Converts vacation-schedule data between an external API response and the internal
 * IntegracaoFerias model, and from that model back into the request shapes the API expects.
 * ConverterApiParaPerva fills in the acquisition period and the internal company and employee ids
 * from the repository, marks the record as not analysed with an add command, and validates it
 * before returning. The two reverse methods share one date format. One also sends an abono block,
 * and the other returns an anonymous object without it.
 */
namespace Belvevik.OnPremises.EContador.Domain.Resources.AgendamentoFerias
{
    using System.Collections.Generic;
    using System.Linq;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.AgendamentoFerias;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias;
    using FluentValidation;

    public class FeriasRequest : IFeriasRequest
    {
      private readonly ILogging _logging;
      private readonly IValidator<IntegracaoFerias> _validator;
      private readonly IIntegracaoPrevisaoFeriasRepository _integracaoPrevisaoFeriasRepository;

      public FeriasRequest(ILogging logging, IValidator<IntegracaoFerias> validator, IIntegracaoPrevisaoFeriasRepository integracaoPrevisaoFeriasRepository)
      {
         _logging = logging;
         _validator = validator;
         _integracaoPrevisaoFeriasRepository = integracaoPrevisaoFeriasRepository;
      }

      public IntegracaoFerias ConverterApiParaPerva(ApiFeriasResponse response)
      {
         if (response == null)
         {
            return null;
         }

         // If the repository finds no period, an empty IntegracaoPrevisaoFerias is used, so
         // AquisitivoDe, AquisitivoAte, EmpresaId and FuncionarioId keep their default values and
         // the validator decides whether that is acceptable.
         IntegracaoPrevisaoFerias previsao = _integracaoPrevisaoFeriasRepository.RetornarPeriodoAquisitivo(response.Empresa.EmpresaCodigo, response.Funcionario.FuncionarioCodigo) ?? new IntegracaoPrevisaoFerias();

         // AbonoData is the day after the enjoyed period ends, so a period ending on the 20th
         // gives the 21st. Pagamento is set to the start of that period.
         IntegracaoFerias model = new IntegracaoFerias
         {
            AbonoData = response.UsufruidoAte?.AddDays(1),
            Pagamento = response.UsufruidoDe,
            AquisitivoDe = previsao.AquisitivoDe,
            AquisitivoAte = previsao.AquisitivoAte,
            AbonoDias = response.AbonoDias,
            Adiantamento13 = response.Adiantamento13,
            Anotacao = response.Anotacao,
            Observacao = response.Observacao,
            UsufruidoDe = response.UsufruidoDe,
            UsufruidoAte = response.UsufruidoAte,
            EmpresaCodigo = response.Empresa.EmpresaCodigo,
            FuncionarioCodigo = response.Funcionario.FuncionarioCodigo,
            FeriasIntegradorId = response.Id,
            StatusIntegradorId = FeriasStatus.NaoAnalisado,
            IntegracaoComandoId = FeriasComandos.Adicionar,
            EmpresaId = previsao.EmpresaId,
            FuncionarioId = previsao.FuncionarioId
         };

         // Validation runs on the fully built model, so rules can check fields taken from both the
         // response and the repository.
         var results = _validator.Validate(model);

         if (!results.IsValid)
         {
            // All messages are logged as one entry under the class name, joined by '|'; errors "A"
            // and "B" become "A|B". The caller only sees null.
            List<string> erros = results.Errors.Select(erro => erro.ErrorMessage).ToList();
            _logging.TrackException(GetType().Name, string.Join("|", erros));
            return null;
         }

         return model;
      }

      public ApiFeriasConfirmarRequest ConverterPervaParaApi(IntegracaoFerias model)
      {
         if (model == null)
         {
            return null;
         }

         // Dates are written with seven fractional digits and the text '-03:00' appended as a
         // literal; the DateTime value itself is not converted to that offset.
         return new ApiFeriasConfirmarRequest
         {
            Id = model.FeriasIntegradorId,
            Adiantamento13 = model.Adiantamento13 ? 1 : 0,
            Abono = new ApiFeriasConfirmarAbono
            {
               Data = model.AbonoData?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'") ?? model.UsufruidoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
               Dias = model.AbonoDias
            },
            Pagamento = model.Pagamento?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
            Aquisitivo = new ApiPrevisaoFeriasAquisitivo
            {
               De = model.AquisitivoDe?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
               Ate = model.AquisitivoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'")
            },
            Usufruido = new ApiPrevisaoFeriasAquisitivo
            {
               De = model.UsufruidoDe?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
               Ate = model.UsufruidoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'")
            },
            Observacoes = model.Observacao
         };
      }

      /// <summary>
      /// Returns an anonymous object with the same fields as ConverterPervaParaApi except Abono, so
      /// the serialized body has no abono section; the result is typed as object, so callers cannot
      /// read its members without reflection or serialization.
      /// </summary>
      public object ConverterPervaParaApiConfitmarAgendamento(IntegracaoFerias model)
      {
         if (model == null)
         {
            return null;
         }

         return new
         {
            Id = model.FeriasIntegradorId,
            Adiantamento13 = model.Adiantamento13 ? 1 : 0,
            Pagamento = model.Pagamento?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
            Aquisitivo = new ApiPrevisaoFeriasAquisitivo
            {
               De = model.AquisitivoDe?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
               Ate = model.AquisitivoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'")
            },
            Usufruido = new ApiPrevisaoFeriasAquisitivo
            {
               De = model.UsufruidoDe?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'"),
               Ate = model.UsufruidoAte?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'-03:00'")
            },
            Observacoes = model.Observacao
         };
      }
   }
}
