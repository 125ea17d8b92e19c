/*
 * Declares no members, so an instance carries only its type.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class EnvironmentDataBaseConnectionTestModel
    {
    }
}
