/*
 * Clock contract that supplies today's date, the local time and the UTC time.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IDateTimeRepository
    {
        DateTime GetToday();
        DateTime GetNow();
        DateTime GetUtcNow();
    }
}
