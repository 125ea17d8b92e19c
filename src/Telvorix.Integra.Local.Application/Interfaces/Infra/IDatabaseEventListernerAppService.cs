/*
 * Adds no members to IEventListenerAppService and only names a distinct service type.
 */
namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IDatabaseEventListernerAppService
        : IEventListenerAppService
    {
    }
}
