/*
 * Declares an empty public class with no members or behavior.
 */
namespace Telvorix.AnalirLight.Contracts.Services
{
    public class ISchedulerService
    {
    }
}
