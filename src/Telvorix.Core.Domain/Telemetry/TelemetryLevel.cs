/*
 * Spaced numeric telemetry levels, from Dependency at 0 up to None at 9.
 */
namespace Telvorix.Core.Domain.Telemetry
{
    public enum TelemetryLevel
    {
        Dependency = 0,
        Message = 2,
        Warnings = 4,
        Exception = 6,
        None = 9
    }
}
