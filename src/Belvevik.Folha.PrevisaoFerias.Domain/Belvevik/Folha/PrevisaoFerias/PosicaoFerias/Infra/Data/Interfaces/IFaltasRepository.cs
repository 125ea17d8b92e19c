/*
 * Declares absence lookups for one company code and employee code of a given FaltasTipo, filtered
 * either by a date range or by a whole year. It also converts a ValorMensalViewModel into absence
 * records.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces
{
    public interface IFaltasRepository
    {
        IEnumerable<FaltasViewModel> RetornarFaltas(string diretorioGps, string diretorioTemplate, string empresa, string funcionario, FaltasTipo tipo,
                                                     DateTime periodoInicio, DateTime periodoFim);

        IEnumerable<FaltasViewModel> RetornarFaltas(string diretorioGps, string diretorioTemplate, string empresa, string funcionario, FaltasTipo tipo,
                                                    int ano);

        /// <summary>
        /// This method takes no directories or codes, so it works only on the monthly value passed
        /// in.
        /// </summary>
        IEnumerable<FaltasViewModel> ConvertBtr(ValorMensalViewModel valorMensal);
    }
}
