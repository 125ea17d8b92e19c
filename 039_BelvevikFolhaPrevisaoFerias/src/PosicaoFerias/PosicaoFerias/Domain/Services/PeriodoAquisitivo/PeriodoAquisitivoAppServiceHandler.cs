using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoAquisitivoAppServiceHandler : IPeriodoAquisitivoAppServiceHandler
    {
        private readonly IPeriodoProporcionalAppServiceHandler _periodoProporcionalAppServiceHandler;
        private readonly IPeriodoCompletoAppServiceHandler _periodoCompletoAppServiceHandler;
        public PeriodoAquisitivoAppServiceHandler(
            IPeriodoProporcionalAppServiceHandler periodoProporcionalAppServiceHandler,
            IPeriodoCompletoAppServiceHandler periodoCompletoAppServiceHandler)
        {
            _periodoProporcionalAppServiceHandler = periodoProporcionalAppServiceHandler;
            _periodoCompletoAppServiceHandler = periodoCompletoAppServiceHandler;
        }
        public IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoAquisitivo(string diretorioDirG, string diretorioTamplate, string usuarioGap, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            var result = _periodoCompletoAppServiceHandler.RetornarPeriodoCompleto(diretorioDirG, diretorioTamplate, usuarioGap, empresa, funcionario, parameter).ToList();
            foreach (var item in result)
            {
                yield return item;
            }

            if (parameter.FeriasTipo != TipoFerias.Normal)
            {
                var periodoInicio = _periodoCompletoAppServiceHandler.PeriodoInicio;
                var periodoFim = _periodoCompletoAppServiceHandler.PeriodoFim;

                var result2 = _periodoProporcionalAppServiceHandler.RetornarPeriodoProporcional(diretorioDirG, diretorioTamplate, usuarioGap, periodoInicio, periodoFim, empresa, funcionario, parameter);
                foreach (var item in result2)
                {
                    yield return item;
                }
            }
        }
    }
}
