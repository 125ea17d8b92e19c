/*
 * Wraps a single Simple Injector container and forwards registration, lookup and resolution calls
 * to it. Callers reach the container itself only through the Register(Action<Container>) overload.
 * Create builds the instance, and Dispose releases the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleInjector;
using Telvorix.Core.Domain.Interfaces.Config;

namespace Telvorix.Core.Infra.CrossCutting.IoC.Service
{
    public sealed class Locator : IContainer, IDisposable
    {
        private Container _container;

        private Locator(CoreInjectorOptions options)
        {
            // Create the container as usual.
            _container = new Container();
            // The container's default scoped lifestyle is set only when Scope is Lifestyle.Scoped;
            // any other Scope leaves it unset, and DefaultScopedLifestyle is then ignored.
            if (options.Scope == Lifestyle.Scoped)
                _container.Options.DefaultScopedLifestyle = options.DefaultScopedLifestyle;
        }

        public static Locator Create(CoreInjectorOptions options) => new Locator(options);

        public bool Any(Type type)
        {
            // Matches on the exact service type among current registrations, so an implementation
            // registered under an interface is not found by its concrete type.
            return _container.GetCurrentRegistrations().Any(c => c.ServiceType == type);
        }

        public bool Any<TService>() where TService : class
        {
            return Any(typeof(TService));
        }

        public void Register<TService>(Func<TService> p, Lifestyle life) where TService : class
        {
            _container.Register(p, life);
        }

        public void Dispose()
        {
            // A second Dispose does nothing, because the field is cleared and the call is
            // null-conditional.
            _container?.Dispose();
            _container = null;
        }

        public TService GetService<TService>() where TService : class
        {
            return _container.GetInstance<TService>();
        }

        public TService GetService<TService>(Type type) where TService : class
        {
            // Resolves by runtime type, and the cast throws InvalidCastException if the instance
            // is not a TService.
            return (TService) _container.GetInstance(type);
        }

        public void Register(Type type)
        {
            _container.Register(type);
        }

        public void Register(Type openGenericServiceType, IEnumerable<Assembly> assemblies)
        {
            // This overload always uses Singleton, whatever the configured Scope is.
            _container.Register(openGenericServiceType, assemblies, Lifestyle.Singleton);
        }

        public void Register<TConcrete>(Lifestyle scope) where TConcrete : class
        {
            _container.Register<TConcrete>(scope);
        }

        public void Register(Type openGenericServiceType, IEnumerable<Assembly> assemblies, Lifestyle scope)
        {
            _container.Register(openGenericServiceType, assemblies, scope);
        }

        public void Register<TService, TImplementation>(Lifestyle scope)
            where TService : class
            where TImplementation : class, TService
        {
            _container.Register<TService, TImplementation>(scope);
        }


        public void RegisterDecorator<TService, TDecorator>(Lifestyle scope)
            where TService : class
            where TDecorator : class, TService
        {
            _container.RegisterDecorator<TService, TDecorator>(scope);
        }


        public void Register(Action<Container> action)
        {
            action.Invoke(_container);
        }
    }
}
