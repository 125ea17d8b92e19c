/*
 * Works out each employee's vacation acquisition period and grant deadline and saves it through
 * the repository. ProcessarAutomacaoPrevisaoFerias loops over the incoming models, calls
 * ProcessarIntegracaoPrevisaoFerias for each and saves only successful results. The per-employee
 * method loads automation data, builds company, employee and query view models, asks
 * IPosicaoFerias for vacation positions, picks one and copies its period into a new model. When no
 * position fits, it falls back to the acquisition period stored in the repository.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telvorix.Core.Application.Interfaces;

namespace Belvevik.OnPremises.EContador.Domain.Services
{
    public class PosicaoFeriasService : IPosicaoFeriasService
    {
        private readonly IPosicaoFerias _posicaoFerias;
        private readonly IIntegracaoPrevisaoFeriasRepository _repository;
        private readonly ILogging _logging;
        private readonly IUnitOfWork _unitOfWork;

        public PosicaoFeriasService(IPosicaoFerias posicaoFerias, IIntegracaoPrevisaoFeriasRepository repository, ILogging logging, IUnitOfWork unitOfWork)
        {
            this._posicaoFerias = posicaoFerias;
            this._repository = repository;
            this._logging = logging;
            this._unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Does nothing when the config is null or models is null or empty. A model that fails is
        /// skipped and the loop moves on. Each saved result is committed in its own transaction
        /// before the next model is processed.
        /// </summary>
        public void ProcessarAutomacaoPrevisaoFerias(ProempConfig proemp, IEnumerable<IntegracaoPrevisaoFerias> models)
        {
            if(proemp == null || models == null || !models.Any())
                return;

            foreach (var model in models)
            {
                _logging.Success(GetType().Name, $"Analisando Posição Férias Funcionário: {model.EmpresaExternoId}-{model.FuncionarioExternoId} ...");

                (var success, IntegracaoPrevisaoFerias previsaoFerias) = this.ProcessarIntegracaoPrevisaoFerias(proemp, model);
                if(success)
                {
                    _unitOfWork.BeginTransaction();
                    _repository.Incluir(previsaoFerias);
                    _unitOfWork.Commit();
                }
            }
        }

        /// <summary>
        /// The flag tells whether the second item holds a result. Early returns give back the input
        /// model unchanged; after an exception the partly built copy is returned.
        /// </summary>
        public (bool, IntegracaoPrevisaoFerias) ProcessarIntegracaoPrevisaoFerias(ProempConfig proemp, IntegracaoPrevisaoFerias model)
        {
            var success = false;

            if(proemp == null || model == null)
                return (success, model);

            // The new object starts with identifiers only; period fields come from the chosen
            // position or from the repository fallback.
            var modelTransformacao = new IntegracaoPrevisaoFerias
            {
                Id = model.Id,
                EmpresaExternoId = model.EmpresaExternoId,
                FuncionarioExternoId = model.FuncionarioExternoId
            };

            var modelAutomacao = _repository.RetornaDadosAutomacao(proemp.Proemp, model.EmpresaExternoId, model.FuncionarioExternoId);
            if(modelAutomacao == null)
                return (success, model);

            var empresa = new EmpresaViewModel
            {
                CodigoEmpresa = modelAutomacao.EmpresaExternoId,
                RazaoSocial = modelAutomacao.Razao,
                CnpjCpf = modelAutomacao.CnpjCpf,
            };

            var funcionario = new FeriasPosicaoFuncionarioViewModel
            {
                EmpresaCodigo = modelAutomacao.EmpresaExternoId,
                FuncionarioCodigo = modelAutomacao.FuncionarioExternoId,
                FuncionarioNome = modelAutomacao.Nome,
                CpfNumero = modelAutomacao.Cpf,
                DivisaoRH = modelAutomacao.DepartamentoExternoId,
                Condicao = (Condicao)modelAutomacao.CondicaoFuncionario,
                HorasBaseMes = modelAutomacao.HoraBase,
                AdmissaoData = modelAutomacao.Admissao
            };

            // This is a difference of calendar years, not days: admission in December 2023 and a
            // current date in January 2024 give 1. It chooses the selection rule below.
            int diasMinimosDireitoFerias = modelAutomacao.DataAtual.Year - modelAutomacao.Admissao.Year;
            var paramFeriasConsulta = new FeriasPosicaoParameter
            {
                DataReferencia = modelAutomacao.DataAtual,
                ConcessaoLimite = ConcessaoLimite.Origem,
                FeriasTipo = FeriasPosicaoTipo.Origem,
                IntegrarProtocolo = false,
                ProtocoloHistoricoCodigo = "305"
            };

            try
            {
                // The query runs under pt-BR culture. Afterwards the thread culture is set to
                // invariant, not back to its earlier value, and an exception skips that step.
                CultureInfo cultureAmericana = new CultureInfo("pt-BR");
                Thread.CurrentThread.CurrentCulture = cultureAmericana;
                // Only positions whose Situacao comes before EmGozo in the enum are kept.
                var feriasPosicao = _posicaoFerias.GetFeriasPosicao(proemp.EnderecoLogicoProemp, proemp.EnderecoLogicoBelvevikWin, modelAutomacao.CodigoOperador, empresa, funcionario, paramFeriasConsulta)
                                        .Where(w => w.Situacao < SituacaoFerias.EmGozo)
                                        .ToList();

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                // With no usable position, the stored acquisition period is used only if start,
                // end and due date are all present. ConcederAte is cleared because no grant
                // deadline is known.
                if(feriasPosicao == null || !feriasPosicao.Any())
                {
                    modelTransformacao = _repository.RetornarPeriodoAquisitivo(modelTransformacao.EmpresaExternoId, modelTransformacao.FuncionarioExternoId);
                    if(modelTransformacao == null || modelTransformacao.AquisitivoDe == null || modelTransformacao.AquisitivoAte == null || modelTransformacao.Vencimento == null)
                    {
                        return (success, model);
                    }

                    modelTransformacao.ConcederAte = null;
                    return (true, modelTransformacao);
                }

                FeriasPosicaoViewModel feriasSelecionado = default;

                // At one year or more, a single position is taken as is; with several, the first
                // Pendente one is taken, which may be none. Under one year the first position is
                // taken. Example: two positions, neither Pendente, give null and lead to the
                // fallback below.
                if(diasMinimosDireitoFerias >= 1)
                    feriasSelecionado = feriasPosicao.Count == 1 ? feriasPosicao.FirstOrDefault() : feriasPosicao.FirstOrDefault(f => f.Situacao == SituacaoFerias.Pendente);
                else
                    feriasSelecionado = feriasPosicao.FirstOrDefault();

                // Same fallback as the empty case, reached when none of several positions is
                // Pendente.
                if(feriasSelecionado == null)
                {
                    modelTransformacao = _repository.RetornarPeriodoAquisitivo(modelTransformacao.EmpresaExternoId, modelTransformacao.FuncionarioExternoId);
                    if(modelTransformacao == null || modelTransformacao.AquisitivoDe == null || modelTransformacao.AquisitivoAte == null || modelTransformacao.Vencimento == null)
                    {
                        return (success, model);
                    }

                    modelTransformacao.ConcederAte = null;
                    return (true, modelTransformacao);
                }

                modelTransformacao.AquisitivoDe = feriasSelecionado.PeriodoAquisitivoInicio;
                modelTransformacao.AquisitivoAte = feriasSelecionado.PeriodoAquisitivoFim;
                // Vencimento takes the end of the acquisition period, the same value as
                // AquisitivoAte.
                modelTransformacao.Vencimento = feriasSelecionado.PeriodoAquisitivoFim;
                modelTransformacao.ConcederAte = feriasSelecionado.DataConcessao;

                success = true;
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so success stays false and the caller
                // does not save.
                _logging.TrackException(GetType().Name, ex);
            }

            return (success, modelTransformacao);
        }
    }
}
