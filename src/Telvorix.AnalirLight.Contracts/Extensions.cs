/*
 * DateTime helper that drops sub-second precision.
 */
using System;

namespace Telvorix.AnalirLight.Contracts
{
    public static class Extensions
    {
        public static DateTime TrimMilliseconds(this DateTime dt)
        {
            // Rebuilding from components drops all sub-second ticks and keeps Kind.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Kind);
        }
    }
}
