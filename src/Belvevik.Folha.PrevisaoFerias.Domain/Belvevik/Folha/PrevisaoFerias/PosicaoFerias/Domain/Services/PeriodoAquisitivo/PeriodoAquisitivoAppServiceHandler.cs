/*
 * Builds the ordered list of acquisition periods for one employee: complete periods first, then
 * proportional ones unless the requested type is Vencido, all streamed through one iterator. A
 * single boolean carried across both loops marks at most one period as Pendente, and only when the
 * type is Origem. The proportional lookup takes PeriodoInicio and PeriodoFim from the
 * complete-period handler, so it runs only after the complete periods have been listed.
 */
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
        /// <summary>
        /// Because this is an iterator, nothing here runs until the caller starts enumerating the
        /// result, and that includes the null check.
        /// </summary>
        public IEnumerable<FeriasPosicaoViewModel> RetornarPeriodoAquisitivo(string diretorioDirG, string diretorioTamplate, string usuarioGap, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            var result = _periodoCompletoAppServiceHandler.RetornarPeriodoCompleto(diretorioDirG, diretorioTamplate, usuarioGap, empresa, funcionario, parameter).ToList();
            // The flag starts true only for Origem. For any other type MarcarPendente returns
            // false at once and no item is changed.
            var pendente = parameter.FeriasTipo == Enums.FeriasPosicaoTipo.Origem;
            foreach (var item in result)
            {
                pendente = MarcarPendente(item, pendente);
                yield return item;
            }

            if (parameter.FeriasTipo != Enums.FeriasPosicaoTipo.Vencido)
            {
                // These are read only after the complete-period results were fully enumerated by
                // ToList above.
                var periodoInicio = _periodoCompletoAppServiceHandler.PeriodoInicio;
                var periodoFim = _periodoCompletoAppServiceHandler.PeriodoFim;

                var result2 = _periodoProporcionalAppServiceHandler.RetornarPeriodoProporcional(diretorioDirG, diretorioTamplate, usuarioGap, periodoInicio, periodoFim, empresa, funcionario, parameter);
                foreach (var item in result2)
                {
                    pendente = MarcarPendente(item, pendente);
                    yield return item;
                }
            }
        }

        // Origem: the oldest period with a balance still to be granted is the pending one.
        private static bool MarcarPendente(FeriasPosicaoViewModel item, bool marcar)
        {
            // An item with no positive balance, or already at Pendente or beyond, is skipped and
            // the flag stays set, so the search moves on to the next item. For example, balances
            // of 0, 12 and 30 mark only the second item.
            if (!marcar || item.Saldo <= 0 || item.Situacao >= SituacaoFerias.Pendente)
                return marcar;
            item.Situacao = SituacaoFerias.Pendente;
            return false;
        }
    }
}
