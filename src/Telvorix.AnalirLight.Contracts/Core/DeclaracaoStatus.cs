/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Telvorix.AnalirLight.Contracts.Core
{
    internal class DeclaracaoStatus
    {
    }
}
