/*
 * Converts an employee's hour-based absences in a period into whole days. A parameter-table flag
 * is checked first; when it is off, the result is zero and no argument is validated. Otherwise the
 * hour absences are read from the repository, summed, and scaled by the monthly hour base to a
 * 30-day month.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;
using System.Linq;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Faltas
{
    public class FaltasHorasAppServiceHandler : IFaltasHorasAppServiceHandler
    {
        private readonly IFaltasRepository _faltasRepository;
        private readonly IFeriasTabelaParametrosRepository _feriasTabelaParametrosRepository;

        public FaltasHorasAppServiceHandler(IFaltasRepository faltasRepository,
                                            IFeriasTabelaParametrosRepository feriasTabelaParametrosRepository)
        {
            _faltasRepository = faltasRepository;
            _feriasTabelaParametrosRepository = feriasTabelaParametrosRepository;
        }

        public decimal RetornarHorasDias(string diretorioGps, string diretorioTemplate, string usuarioGap,
                                         string empresa, string funcionario, DateTime periodoInicio, DateTime periodoFim,
                                         decimal horaBaseMes)
        {
            var indicadorDeduzFaltasHoras = _feriasTabelaParametrosRepository.GetIndicadorDeduzFaltasHoras(diretorioGps, diretorioTemplate, usuarioGap);
            if (!indicadorDeduzFaltasHoras)
                return decimal.Zero;

            // DateTime.MinValue stands for an unset date and is rejected.
            if (periodoInicio == DateTime.MinValue)
                throw new ArgumentNullException("periodoInicio", "Período de início não informado.");

            if (periodoFim == DateTime.MinValue)
                throw new ArgumentNullException("periodoFim", "Período fim não informado.");

            if (string.IsNullOrEmpty(empresa))
                throw new ArgumentNullException("empresa");

            if (string.IsNullOrEmpty(funcionario))
                throw new ArgumentNullException("funcionario");

            // Only Horas records are requested; an empty result sums to zero.
            var quantidade = _faltasRepository
                .RetornarFaltas(diretorioGps, diretorioTemplate, empresa, funcionario, Extensions.Enums.FaltasTipo.Horas, periodoInicio, periodoFim)
                .Sum(item => item.Quantidade);

            return this.ConverterHorasDias(quantidade, horaBaseMes);
        }

        private decimal ConverterHorasDias(decimal faltasHora, decimal horaBaseMes)
        {
            // A zero base would divide by zero, so 220 hours is used instead.
            horaBaseMes = horaBaseMes == decimal.Zero ? 220 : horaBaseMes;
            // Example: 33 hours over 220 is 0.15 month, and 0.15 times 30 gives 4.5. Math.Round
            // rounds halves to even, so 4.5 alone would give 4; the tiny addend lifts the value
            // past the half and yields 5. The Int32 result means only whole days are returned.
            return Convert.ToInt32(Math.Round(Convert.ToDouble(faltasHora / horaBaseMes) * 30 + 0.00000025));
        }
    }
}
