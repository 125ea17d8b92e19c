/*
 * Answers suspension questions by chaining three Btrieve-backed repositories. The parameters
 * record supplies the suspension occurrence code (OcorrenciaCodigo13). The occurrence table row
 * for that code holds the flag that says whether its period is disregarded. The employee
 * occurrence records carrying that code are the suspension periods themselves. Parameter checks
 * are delegated to the validations object, and date and fraction arithmetic to the resources
 * object. A missing record or empty code yields false or an empty sequence. A null parameters
 * object behaves differently per method: it throws in the repositories for
 * RetornarDesconsideraPeriodoSuspensao, but gives an empty sequence in
 * RetornarAfastamentoSuspensao because validation runs first.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Resources;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Services;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Validations;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Services
{
    public class ServicesMedidaProvisoria936 : IServicesMedidaProvisoria936
    {
        private readonly IGpsTabocoRepository _iGpsTabocoRepository;
        private readonly IGpsFunc04Repository _iGpsFunc04Repository;
        private readonly IGpsProOcorrenciasRepository _iGpsProOcorrencia;
        private readonly IValidationsMedidaProvisoria936 _iValidations;
        private readonly IResourcesCalculos _iResourcesCalculos;

        public ServicesMedidaProvisoria936(IGpsTabocoRepository iGpsTabocoRepository,
                                           IGpsFunc04Repository iGpsFunc04Repository,
                                           IGpsProOcorrenciasRepository iGpsProOcorrenciaRepository,
                                           IValidationsMedidaProvisoria936 iValidacoes,
                                           IResourcesCalculos iResourcesCalculos)
        {
            _iGpsTabocoRepository = iGpsTabocoRepository;
            _iGpsFunc04Repository = iGpsFunc04Repository;
            _iGpsProOcorrencia = iGpsProOcorrenciaRepository;
            _iValidations = iValidacoes;
            _iResourcesCalculos = iResourcesCalculos;
        }

        /// <summary>
        /// Reads the first parameters record and takes the suspension code from it. With no record
        /// at all, the answer is false and the occurrence table is never opened.
        /// </summary>
        public bool RetornarDesconsideraPeriodoSuspensao(ParametrosViewModel parametros)
        {
            var proOcorrenciaEntity = _iGpsProOcorrencia.GetProOcorrencias(parametros);
            if (proOcorrenciaEntity == null)
            {
                return false;
            }

            return RetornarConsiderarCodigoSuspensao(parametros, proOcorrenciaEntity.OcorrenciaCodigo13);
        }

        /// <summary>
        /// Returns true only when the occurrence table row for the code has its flag equal to the
        /// string "1". A null or empty code returns false without any read. A missing row, "0",
        /// blank or any other value also gives false.
        /// </summary>
        public bool RetornarConsiderarCodigoSuspensao(ParametrosViewModel parametros, string eventoCodigoSuspensao)
        {
            if (string.IsNullOrEmpty(eventoCodigoSuspensao))
            {
                return false;
            }

            var tabocoEntity = _iGpsTabocoRepository.GetTabelaOcorrencias(parametros, eventoCodigoSuspensao);
            if (tabocoEntity == null)
            {
                return false;
            }

            // The comparison is an exact string match, so values such as " 1" or "S" count as
            // false.
            return tabocoEntity.DesconsidarPeriodoSuspensoContrato == "1";
        }

        public SuspensaoViewModel RetornarSuspensaoViewModel(ParametrosViewModel parametros, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao)
        {
            var novoPeriodoAquisicao = _iResourcesCalculos.RetornarNovoPeriodoAquisitivoSuspensao(parametros, periodoTemSuspensao);
            // Both calculations receive the same sequence and parameters. TotalAvosFerias comes
            // from the suspension total. The other three fields come from the recalculated
            // acquisition period.
            var totalAvosSuspensao = _iResourcesCalculos.TotalizarAvosSuspensao(parametros, periodoTemSuspensao);
            return new SuspensaoViewModel
            {
                TotalAvosFerias = totalAvosSuspensao,
                PossuiSuspensaoNoPeriodoAquisitivo = novoPeriodoAquisicao.PeriodoSuspensao,
                NovoInicioPeriodoAquisitivo = novoPeriodoAquisicao.DataInicioAquisicao,
                NovoFimPeriodoAquisitivo = novoPeriodoAquisicao.DataFimAquisicao
            };
        }

        /// <summary>
        /// Validation runs before any file is opened. The parameters record is read again here
        /// rather than reused from RetornarDesconsideraPeriodoSuspensao.
        /// </summary>
        public IEnumerable<GpsFunc04ViewModel> RetornarAfastamentoSuspensao(ParametrosViewModel parametros)
        {
            if (!_iValidations.ValidarParametrosPeriodoAquisitivoInicioFimComSuspensao(parametros))
            {
                return Enumerable.Empty<GpsFunc04ViewModel>();
            }

            var proOcorrenciaEntity = _iGpsProOcorrencia.GetProOcorrencias(parametros);
            if (proOcorrenciaEntity == null)
            {
                return Enumerable.Empty<GpsFunc04ViewModel>();
            }

            // Passes OcorrenciaCodigo13 as the filter even when it is empty. Only
            // RetornarConsiderarCodigoSuspensao checks it for emptiness.
            return _iGpsFunc04Repository.GetFunc04PeriodoAquisitivoInicioFimComSuspensao(parametros, proOcorrenciaEntity.OcorrenciaCodigo13);
        }
    }
}
