/*
 * Service container contract that resolves services by generic or runtime type, registers one type
 * or an open generic across assemblies, and reports whether a type is registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Telvorix.Core.Domain.Interfaces.Config
{
    public interface IContainer
    {
        TService GetService<TService>() where TService : class;

        TService GetService<TService>(Type type) where TService : class;
        
        void Register(Type openGenericServiceType, IEnumerable<Assembly> assemblies);

        void Register(Type type);
        
        bool Any(Type type);
        
        bool Any<TService>() where TService : class;

    }
}
