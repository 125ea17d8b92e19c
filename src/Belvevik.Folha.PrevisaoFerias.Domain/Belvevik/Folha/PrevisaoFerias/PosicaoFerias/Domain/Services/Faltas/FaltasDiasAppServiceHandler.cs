/*
 * Adds up the Quantidade of every day-type absence the repository returns for one employee of one
 * company between two dates. Dates equal to DateTime.MinValue and empty company or employee codes
 * are rejected before the repository is queried. The directory arguments are passed through
 * unchecked.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;
using System.Linq;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Faltas
{
    public class FaltasDiasAppServiceHandler : IFaltasDiasAppServiceHandler
    {
        public FaltasDiasAppServiceHandler(IFaltasRepository faltasRepository)
        {
            _faltasRepository = faltasRepository;
        }

        public decimal RetornarFaltasDias(string diretorioGps,
                                                string diretorioTemplate,
                                                string empresa,
                                                string funcionario,
                                                DateTime periodoInicio,
                                                DateTime periodoFim)
        {
            // Because DateTime cannot be null, MinValue is used as the "not filled" marker here
            // and is reported as an ArgumentNullException.
            if (periodoInicio == DateTime.MinValue)
            {
                throw new ArgumentNullException(nameof(periodoInicio));
            }

            if (periodoFim == DateTime.MinValue)
            {
                throw new ArgumentNullException(nameof(periodoFim));
            }

            if (string.IsNullOrEmpty(empresa))
            {
                throw new ArgumentNullException(nameof(empresa));
            }

            if (string.IsNullOrEmpty(funcionario))
            {
                throw new ArgumentNullException(nameof(funcionario));
            }

            // Only FaltasTipo.Dias records are requested. An empty result sums to zero, so an
            // employee with no absences gets 0 and not an exception.
            return _faltasRepository
                       .RetornarFaltas(diretorioGps, diretorioTemplate, empresa,
                                     funcionario, FaltasTipo.Dias, periodoInicio, periodoFim)
                       .Sum(item => item.Quantidade);
        }

        private readonly IFaltasRepository _faltasRepository;
    }
}
