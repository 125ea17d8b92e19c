/*
 * Looks up an employee's latest vacation record through the repository and turns it into a
 * vacation-position row. The two public entry points differ only in the repository query,
 * GetUltimoPeriodoFim or GetUltimoPeriodoInicio, each bounded by the reference date. Both hand the
 * record to RetornarPeriodo, which delegates the figures to the with-vacation handler and then
 * sets the flags.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoFeriasAppServiceHandler : IPeriodoFeriasAppServiceHandler
    {
        private readonly IFeriasRepository _feriasRepository;
        private readonly IPeriodoAquisitivoComFeriasAppServiceHandler _periodoAquisitivoComFeriasAppServiceHandler;

        public PeriodoFeriasAppServiceHandler(
            IFeriasRepository feriasRepository,
            IPeriodoAquisitivoComFeriasAppServiceHandler periodoAquisitivoComFeriasAppServiceHandler)
        {
            _feriasRepository = feriasRepository;
            _periodoAquisitivoComFeriasAppServiceHandler = periodoAquisitivoComFeriasAppServiceHandler;
        }

        /// <summary>
        /// Throws ArgumentNullException when funcionario is null; empresa is only passed on.
        /// </summary>
        public FeriasPosicaoViewModel RetornarFeriasAVencer(
            string diretorioGps,
            string diretorioTemplate,
            string usuarioGap,
            EmpresaViewModel empresa, 
            FeriasPosicaoFuncionarioViewModel funcionario,
            ConcessaoLimite concessaoLimite, 
            DateTime dataReferencia)
        {
            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty,"Objeto de funcionario não foi preenchido.");
            }

            var feria = _feriasRepository.GetUltimoPeriodoFim(diretorioGps, diretorioTemplate, funcionario.EmpresaCodigo, funcionario.FuncionarioCodigo, dataReferencia);

            return RetornarPeriodo(diretorioGps, diretorioTemplate, usuarioGap, feria, empresa, funcionario, concessaoLimite, dataReferencia);
        }

        public FeriasPosicaoViewModel RetornarFeriasVencida(
            string diretorioGps,
            string diretorioTemplate,
            string usuarioGap,
            EmpresaViewModel empresa,
            FeriasPosicaoFuncionarioViewModel funcionario,
            ConcessaoLimite concessaoLimite,
            DateTime dataReferencia)
        {
            if (funcionario == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto funcionário não foi preenchido.");
            }

            // RetornarPeriodoCompleto uses this variant to place its first window after the latest
            // vacation.
            var feria = _feriasRepository.GetUltimoPeriodoInicio(diretorioGps, diretorioTemplate, funcionario.EmpresaCodigo, funcionario.FuncionarioCodigo, dataReferencia);

            return RetornarPeriodo(diretorioGps, diretorioTemplate, usuarioGap, feria, empresa, funcionario, concessaoLimite, dataReferencia);
        }

        public FeriasPosicaoViewModel RetornarPeriodo(
            string diretorioGps,
            string diretorioTemplate,
            string usuarioGap,
            FeriasViewModel ferias,
            EmpresaViewModel empresa,
            FeriasPosicaoFuncionarioViewModel funcionario, 
            ConcessaoLimite concessaoLimite, 
            DateTime dataReferencia)
        {
            // A missing record yields an empty model whose PossuiFerias is not set to true, so
            // RetornarPeriodoCompleto keeps its window at admission.
            if (ferias == null)
                return new FeriasPosicaoViewModel();

            var feriasPosicao = _periodoAquisitivoComFeriasAppServiceHandler.RetornarPeriodoAquisitivoComFerias(diretorioGps, diretorioTemplate, usuarioGap, ferias, empresa, funcionario, concessaoLimite, dataReferencia);
            // Both flags are set after the delegated call, so they override whatever that handler
            // put there. The row is marked for adding only when the record still has days left;
            // SaldoDias 0 leaves it out.
            feriasPosicao.PossuiFerias = true;
            feriasPosicao.AdicionarFerias = ferias.SaldoDias > 0;

            return feriasPosicao;
        }
    }
}
