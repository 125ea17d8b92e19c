/*
 * Resolves an IQueryHandler for the query and result types from the container and returns its
 * result synchronously. If none resolves, it throws ArgumentNullException with the fixed parameter
 * name "query".
 */
using System;
using Telvorix.Core.Domain.Interfaces.Config;
using Telvorix.Core.Domain.Interfaces.Queries;

namespace Telvorix.Core.Infra.CrossCutting.Bus
{
    public class BusQueryHandler : IBusQueryHandler
    {
        private readonly IContainer _serviceProvider;

        public BusQueryHandler(IContainer serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public TResult SendQuery<TQuery, TResult>(TQuery query)
        {
            var commandService = _serviceProvider.GetService<IQueryHandler<TQuery, TResult>>() ??
                                 throw new ArgumentNullException("query");

            return commandService.Handle(query);
        }
    }
}
