using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class ConcessaoAppServiceHandler : IConcessaoAppServiceHandler
    {
        /// <summary>
        /// The limit date is the end of the acquisition period plus one year, minus a number of
        /// days chosen by the mode. Example: an end of 31/12/2018 with SessentaDias gives
        /// 31/12/2019 minus 60 days, which is 01/11/2019.
        /// </summary>
        public DateTime RetornarConcessao(DateTime periodoAquisitivoFim, double saldo, ConcessaoLimite concessaoLimite)
        {
            if (periodoAquisitivoFim == DateTime.MinValue)
            {
                throw new ArgumentNullException(nameof(periodoAquisitivoFim));
            }

            // A negative balance is rejected only in Saldo mode, and Origem also subtracts saldo
            // without this check. A negative value there moves the date later: with saldo −5, the
            // result is 5 days past the one-year mark.
            if (concessaoLimite == ConcessaoLimite.Saldo && saldo < 0)
            {
                throw new ArgumentException("Saldo inválido", nameof(saldo));
            }

            switch (concessaoLimite)
            {
                case ConcessaoLimite.Origem:
                case ConcessaoLimite.Saldo:
                    // Example: an end of 31/12/2018 with a balance of 10 gives 31/12/2019 minus 10
                    // days, which is 21/12/2019. Fractional balances shift the time of day as
                    // well, because AddDays accepts a double.
                    return periodoAquisitivoFim.AddYears(1).AddDays(saldo * -1);
                case ConcessaoLimite.TrintaDias:
                    return periodoAquisitivoFim.AddYears(1).AddDays(-30);
                case ConcessaoLimite.SessentaDias:
                    return periodoAquisitivoFim.AddYears(1).AddDays(-60);
                default:
                    throw new ArgumentOutOfRangeException(nameof(concessaoLimite), concessaoLimite, "Tipo de concessão não implementada");
            }
        }
    }
}
