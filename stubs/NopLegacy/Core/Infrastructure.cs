// Stand-in for the older host platform: the type finder over the host's and the suite's
// assemblies, the dependency registrars, the Autofac container behind the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core.Infrastructure.DependencyManagement;

namespace Nop.Core.Infrastructure
{
    public interface ITypeFinder
    {
        IList<Assembly> GetAssemblies();
        IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true);
        IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true);
    }

    /// <summary>
    /// Finds types in the loaded assemblies whose names start with "Nop" or "ObneRia"; those of
    /// the application's bin folder are loaded first.
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        /// <summary>
        /// Only assemblies with these name prefixes are scanned. The platform's finder takes every
        /// assembly except those its skip pattern excludes, such as system and framework
        /// assemblies.
        /// </summary>
        private static bool IsMatch(string assemblyName)
        {
            return assemblyName.StartsWith("Nop", StringComparison.Ordinal) || assemblyName.StartsWith("ObneRia", StringComparison.Ordinal);
        }

        public IList<Assembly> GetAssemblies()
        {
            var folder = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToList();
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                var name = AssemblyName.GetAssemblyName(file);
                if (IsMatch(name.Name) && !loaded.Contains(name.Name))
                    Assembly.Load(name);
            }
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && IsMatch(a.GetName().Name))
                .GroupBy(a => a.GetName().Name).Select(g => g.First())
                .ToList();
        }

        public IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true)
        {
            return FindClassesOfType(typeof(T), onlyConcreteClasses);
        }

        public IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true)
        {
            foreach (var assembly in GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!type.IsClass || (onlyConcreteClasses && type.IsAbstract))
                        continue;
                    if (assignTypeFrom.IsAssignableFrom(type) ||
                        (assignTypeFrom.IsGenericTypeDefinition && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == assignTypeFrom)))
                        yield return type;
                }
            }
        }
    }

    public interface IEngine
    {
        ContainerManager ContainerManager { get; }
        void Initialize();
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        T[] ResolveAll<T>();
    }

    /// <summary>
    /// Builds the container from every dependency registrar (by Order) and makes it MVC's
    /// dependency resolver.
    /// </summary>
    public class NopEngine : IEngine
    {
        public ContainerManager ContainerManager { get; private set; }

        /// <summary>
        /// Unlike the platform's engine, this one runs no startup tasks after building the
        /// container.
        /// </summary>
        public void Initialize()
        {
            var typeFinder = new AppDomainTypeFinder();
            Nop.Core.Plugins.PluginManager.Initialize(typeFinder);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(this).As<IEngine>().SingleInstance();
            builder.RegisterInstance(typeFinder).As<ITypeFinder>().SingleInstance();
            foreach (var registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>()
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t))
                .OrderBy(r => r.Order))
                registrar.Register(builder, typeFinder);
            var container = builder.Build();
            ContainerManager = new ContainerManager(container);
            DependencyResolver.SetResolver(new AutofacDependencyResolver(container));
        }

        public T Resolve<T>() where T : class
        {
            return ContainerManager.Resolve<T>();
        }

        public object Resolve(Type type)
        {
            return ContainerManager.Resolve(type);
        }

        public T[] ResolveAll<T>()
        {
            return ContainerManager.ResolveAll<T>();
        }
    }

    public class EngineContext
    {
        /// <summary>
        /// There is no lock here, unlike the platform's synchronized method, so two first calls at
        /// once can each build and initialize an engine.
        /// </summary>
        public static IEngine Initialize(bool forceRecreate)
        {
            if (Current == null || forceRecreate)
            {
                Current = new NopEngine();
                Current.Initialize();
            }
            return Current;
        }

        public static IEngine Current { get; private set; }
    }
}

namespace Nop.Core.Infrastructure.DependencyManagement
{
    public interface IDependencyRegistrar
    {
        void Register(ContainerBuilder builder, ITypeFinder typeFinder);
        int Order { get; }
    }

    /// <summary>
    /// Resolves from the current request's scope, or outside a request from a scope of its own.
    /// </summary>
    public class ContainerManager
    {
        public ContainerManager(IContainer container)
        {
            Container = container;
        }

        public IContainer Container { get; private set; }

        public ILifetimeScope Scope()
        {
            var resolver = DependencyResolver.Current as AutofacDependencyResolver;
            if (HttpContext.Current != null && resolver != null && resolver.Container == Container)
                return resolver.RequestLifetimeScope;
            return Container.BeginLifetimeScope(AutofacDependencyResolver.RequestLifetimeScopeTag);
        }

        public T Resolve<T>(string key = "") where T : class
        {
            return string.IsNullOrEmpty(key) ? Scope().Resolve<T>() : Scope().ResolveNamed<T>(key);
        }

        public object Resolve(Type type)
        {
            return Scope().Resolve(type);
        }

        public T[] ResolveAll<T>()
        {
            return Scope().Resolve<IEnumerable<T>>().ToArray();
        }

        /// <summary>
        /// Creates a type that is not registered, its constructor's arguments resolved.
        /// </summary>
        public object ResolveUnregistered(Type type)
        {
            var scope = Scope();
            // Constructors with the most parameters are tried first, whereas the platform tries
            // them in reflection order. When none fits, this stub throws InvalidOperationException
            // rather than the platform's own exception type.
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                if (parameters.All(p => scope.IsRegistered(p.ParameterType)))
                    return constructor.Invoke(parameters.Select(p => scope.Resolve(p.ParameterType)).ToArray());
            }
            throw new InvalidOperationException("No constructor of " + type.FullName + " has only registered arguments.");
        }
    }
}
