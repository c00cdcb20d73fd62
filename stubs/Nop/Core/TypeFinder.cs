// Stand-in for the host platform: finds types in the host's and the suite's assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Nop.Core.Infrastructure
{
    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true);
        IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true);
        IList<Assembly> GetAssemblies();
    }

    /// <summary>The stand-in's own assembly and every ObneRia* assembly beside it.</summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        private readonly Lazy<IList<Assembly>> _assemblies = new(LoadAssemblies);

        private static IList<Assembly> LoadAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "ObneRia*.dll"))
            {
                var name = AssemblyName.GetAssemblyName(file);
                if (AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetName().Name != name.Name))
                    Assembly.Load(name);
            }
            // Only the host and ObneRia* assemblies are searched; the host searches every loaded
            // assembly its skip pattern allows.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name == "Nop" || a.GetName().Name!.StartsWith("ObneRia", StringComparison.Ordinal))
                .OrderBy(a => a.GetName().Name)
                .ToList();
        }

        public IList<Assembly> GetAssemblies() => _assemblies.Value;

        public IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true) => FindClassesOfType(typeof(T), onlyConcreteClasses);

        public IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true)
        {
            foreach (var type in GetAssemblies().SelectMany(GetTypes))
            {
                if (type.IsInterface || (onlyConcreteClasses && (type.IsAbstract || !type.IsClass)))
                    continue;
                if (assignTypeFrom.IsAssignableFrom(type) ||
                    (assignTypeFrom.IsGenericTypeDefinition && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == assignTypeFrom)))
                    yield return type;
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The host throws here, listing the loader errors.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
