/*
 * Gets the month count for a period from the provisional-measure suspension service. The dates are
 * sent as yyyyMMdd text, along with the directories, codes and the new-period-end flag. The
 * service's TotalAvosFerias is returned as the count.
 */
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos;
using System;
using System.Globalization;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Avos
{
    public class AvosComSuspensaoAppServiceHandler : IAvosComSuspensaoAppServiceHandler
    {
        /// <summary>
        /// Source of the suspension data; it is injected once and never replaced.
        /// </summary>
        private readonly IInformacaoMedidaProvisoria936AppService _iInformacaoMedidaProvisoria936AppService;

        public AvosComSuspensaoAppServiceHandler(IInformacaoMedidaProvisoria936AppService iInformacaoMedidaProvisoria936AppService)
        {
            _iInformacaoMedidaProvisoria936AppService = iInformacaoMedidaProvisoria936AppService;
        }

        public int Calcular(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime inicio, DateTime fim,
                            bool gerarNovoPeriodoFim)
        {
            // Builds yyyyMMdd text; for example, 2021-03-05 becomes "20210305".
            var inicioConvertido = string.Concat(inicio.Year, inicio.Month.ToString("D2", CultureInfo.CurrentCulture), inicio.Day.ToString("D2", CultureInfo.CurrentCulture));
            var fimConvertido = string.Concat(fim.Year, fim.Month.ToString("D2", CultureInfo.CurrentCulture), fim.Day.ToString("D2", CultureInfo.CurrentCulture));

            var suspensao = _iInformacaoMedidaProvisoria936AppService.RetornarFuncionarioSuspenso(diretorioGps, diretorioTemplate, empresaCodigo, funcionarioCodigo, inicioConvertido, fimConvertido, gerarNovoPeriodoFim);

            // When no suspension record is found, 12 is returned with no further calculation.
            if (suspensao is null) return 12;

            return suspensao.TotalAvosFerias;
        }
    }
}
