/*
 * Registers the bus handler and bus query handler implementations against their interfaces on a
 * CoreInjector, returning that injector so setup calls can chain.
 */
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Infra.CrossCutting.Bus;

namespace Telvorix.Core.Infra.CrossCutting.IoC.Bus
{
    public static class BusInjector
    {
        public static CoreInjector AddBus(this CoreInjector coreInjector)
        {
            // A null injector skips registration and is returned as null.
            if (coreInjector != null)
            {
                coreInjector
                    .Register<IBusHandler, BusHandler>()
                    .Register<IBusQueryHandler, BusQueryHandler>();
            }

            return coreInjector;
        }
    }
}
