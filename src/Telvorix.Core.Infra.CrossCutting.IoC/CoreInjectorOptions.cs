/*
 * Holds the settings that CoreInjector and Locator read: the lifestyle for registrations without
 * an explicit one, the scoped lifestyle handed to the container, and the assemblies scanned for
 * handlers, which default to empty so scanning is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleInjector;

namespace Telvorix.Core.Infra.CrossCutting.IoC
{
    public class CoreInjectorOptions
    {
        public CoreInjectorOptions()
        {
            DomainAssemblies = Enumerable.Empty<Assembly>();
            RepositoryAssemblies = Enumerable.Empty<Assembly>();
        }

        public CoreInjectorOptions(ScopedLifestyle scoped)
            : this()
        {
            DefaultScopedLifestyle = scoped;
        }

        public Lifestyle Scope { get; set; }

        public ScopedLifestyle DefaultScopedLifestyle { get; set; }

        public IEnumerable<Assembly> DomainAssemblies { get; set; }

        public IEnumerable<Assembly> RepositoryAssemblies { get; set; }
    }
}
