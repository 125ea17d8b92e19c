/*
 * Direction constants built from their own names in lower case: IN is "in" and OUT is "out".
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public static class MessageDirection
    {
        public static string IN { get; } = nameof(IN).ToLowerInvariant();

        public static string OUT { get; } = nameof(OUT).ToLowerInvariant();
    }
}
