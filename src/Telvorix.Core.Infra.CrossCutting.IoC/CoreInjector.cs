/*
 * Builds a Simple Injector container wrapper through a fluent API. Init checks the options and
 * runs the private constructor, which creates a Locator, registers it as IContainer, and scans the
 * configured assemblies for handler implementations. Every Register overload returns the same
 * injector, so calls can be chained. The overloads without a lifestyle fall back to Option.Scope.
 * All work goes to the single Locator held in _locator, which owns the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleInjector;
using Telvorix.Core.Domain.Interfaces.Config;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;
using Telvorix.Core.Infra.CrossCutting.IoC.Service;

namespace Telvorix.Core.Infra.CrossCutting.IoC
{
    public sealed class CoreInjector
    {
        private readonly Locator _locator;

        private CoreInjector(CoreInjectorOptions options)
        {
            // Option must be set before any Register call below, because the overloads without a
            // lifestyle read Option.Scope.
            Option = options;
            _locator = Locator.Create(options);
            // Resolving IContainer yields this same Locator instance rather than a new one.
            _locator.Register<IContainer>(() => _locator, Lifestyle.Singleton);

            // Domain helpers
            Register<INotificationHandler<DomainNotification>, DomainNotificationHandler>();

            // Command Handlers
            if (options.DomainAssemblies.Any())
            {
                // Closed implementations of each open handler interface found in DomainAssemblies
                // are registered with Option.Scope, and scanning is skipped when no assemblies are
                // given.
                Register(typeof(IHandler<,>), options.DomainAssemblies);
                Register(typeof(IHandler<>), options.DomainAssemblies);
            }

            // Query Handlers
            if (options.RepositoryAssemblies.Any())
            {
                // Query handlers are looked up only in RepositoryAssemblies, separately from the
                // command handlers.
                Register(typeof(IQueryHandler<,>), options.RepositoryAssemblies);
            }
        }

        public CoreInjectorOptions Option { get; }

        #region [ Static ]

        /// <summary>
        /// Init is the only way to build an injector, and the constructor already performs the
        /// default registrations.
        /// </summary>
        public static CoreInjector Init(CoreInjectorOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            return new CoreInjector(options);
        }

        #endregion

        public CoreInjector Register<TConcrete>()
            where TConcrete : class
        {
            return Register<TConcrete>(Option.Scope);
        }

        public CoreInjector Register<TConcrete>(Lifestyle scope) where TConcrete : class
        {
            _locator.Register<TConcrete>(scope);
            return this;
        }

        public CoreInjector Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            return Register<TService, TImplementation>(Option.Scope);
        }

        public CoreInjector Register<TService, TImplementation>(Lifestyle scope)
            where TService : class
            where TImplementation : class, TService
        {
            _locator.Register<TService, TImplementation>(scope);
            return this;
        }

        public CoreInjector Register<TService>(Func<TService> instanceCreator)
            where TService : class
        {
            return Register(instanceCreator, Option.Scope);
        }

        public CoreInjector Register<TService>(Func<TService> instanceCreator, Lifestyle scope) where TService : class
        {
            _locator.Register(instanceCreator, scope);
            return this;
        }

        public CoreInjector Register(Type openGenericServiceType, IEnumerable<Assembly> assemblies)
        {
            return Register(openGenericServiceType, assemblies, Option.Scope);
        }

        public CoreInjector Register(Type openGenericServiceType, IEnumerable<Assembly> assemblies, Lifestyle scope)
        {
            _locator.Register(openGenericServiceType, assemblies, scope);
            return this;
        }

        public CoreInjector RegisterDecorator<TService, TDecorator>(Type openGenericServiceType,
            IEnumerable<Assembly> assemblies)
            where TService : class
            where TDecorator : class, TService
        {
            // Wraps every resolved TService in a TDecorator, using Option.Scope for the decorator.
            _locator.RegisterDecorator<TService, TDecorator>(Option.Scope);
            return this;
        }

        public CoreInjector RegisterConfiguration<TService>(Func<TService> instanceCreator)
            where TService : class
        {
            _locator.Register(instanceCreator, Option.Scope);
            return this;
        }

        /// <summary>
        /// Simple Injector locks the container on its first resolution, so all registrations should
        /// come before the first call.
        /// </summary>
        public TService GetService<TService>() where TService : class
        {
            return _locator.GetService<TService>();
        }

        /// <summary>
        /// Gives direct access to the underlying container for registrations the wrapper does not
        /// expose.
        /// </summary>
        public CoreInjector Register(Action<Container> action)
        {
            _locator.Register(action);
            return this;
        }
    }
}
