using System;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    /// <summary>
    /// Repositório de data e hora
    /// </summary>
    public class DateTimeRepository : IDateTimeRepository
    {
        /// <summary>
        /// Obtém a data atual
        /// </summary>
        public DateTime GetToday()
        {
            // Local date with time of day zero.
            return DateTime.Today;
        }

        /// <summary>
        /// Obtém a data hora atual
        /// </summary>
        public DateTime GetNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Obtém a datahora atual em UTC
        /// </summary>
        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
