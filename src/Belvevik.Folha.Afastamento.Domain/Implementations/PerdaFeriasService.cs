/*
 * Validates a vacation-loss request, builds the GPS and template directories from Proemp and
 * BelvevikWin, and passes the occurrences found for the period to ICalculosOcorrencias, which
 * produces the final absence information.
 */
using FluentValidation;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using Belvevik.Folha.Afastamento.Domain.Interfaces;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    public class PerdaFeriasService : IPerdaFeriasService
    {
        private readonly IValidator<PerdaFeriasParam> _validator;
        private readonly IOcorrenciasService _ocorrenciasService;
        private readonly ICalculosOcorrencias _calculosOcorrencias;

        public PerdaFeriasService(IValidator<PerdaFeriasParam> validator
              , IOcorrenciasService ocorrenciasService
              , ICalculosOcorrencias calculosOcorrencias)
        {
            _validator = validator;
            _ocorrenciasService = ocorrenciasService;
            _calculosOcorrencias = calculosOcorrencias;
        }

        #region Métodos Públicos
        /// <summary>
        /// Returns null for null or invalid parameters. Otherwise the result comes from
        /// RetornarDadosAfastamento, which receives an empty list when no employee, days
        /// configuration or occurrence is found.
        /// </summary>
        public AfastamentoInformacao RetornarPerdaFerias(PerdaFeriasParam perdaFeriasParam)
        {
            if (perdaFeriasParam is null || !_validator.Validate(perdaFeriasParam).IsValid)
                return null;

            var dirEmpresa = perdaFeriasParam.Proemp + "\\GPS\\";
            var dirTemplate = perdaFeriasParam.BelvevikWin + "\\TemplateBTR\\";

            // The period bounds are passed directly as dates, and true is forwarded as
            // validarData.
            var listaOcorrencias = _ocorrenciasService.GetPerdaFerias(dirEmpresa, dirTemplate, perdaFeriasParam.EmpresaCodigo, perdaFeriasParam.FuncionarioCodigo, perdaFeriasParam.PeriodoInicial, perdaFeriasParam.PeriodoFinal, true);

            return _calculosOcorrencias.RetornarDadosAfastamento(perdaFeriasParam.EmpresaCodigo, perdaFeriasParam.FuncionarioCodigo, listaOcorrencias);
        }
        #endregion Métodos Públicos
    }
}
