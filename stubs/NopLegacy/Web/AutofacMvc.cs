// Stand-in for Autofac's MVC integration, which no registry serves for Autofac 4.9.4: a lifetime
// scope per HTTP request (ended by the HTTP module), registrations for one request, controllers,
// and MVC's dependency resolver over the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.Mvc
{
    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> InstancePerHttpRequest<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration)
        {
            return registration.InstancePerMatchingLifetimeScope(AutofacDependencyResolver.RequestLifetimeScopeTag);
        }

        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterControllers(
            this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .InstancePerDependency();
        }
    }

    public class AutofacDependencyResolver : IDependencyResolver
    {
        public static readonly object RequestLifetimeScopeTag = "AutofacWebRequest";
        private static readonly object ScopeKey = typeof(ILifetimeScope);

        public AutofacDependencyResolver(ILifetimeScope container)
        {
            Container = container;
        }

        public ILifetimeScope Container { get; private set; }

        public static AutofacDependencyResolver Current
        {
            // Gives null when MVC's resolver is not this class, whereas Autofac's Current throws
            // an InvalidOperationException.
            get { return DependencyResolver.Current as AutofacDependencyResolver; }
        }

        /// <summary>
        /// The scope of the current request, begun at its first use.
        /// </summary>
        public ILifetimeScope RequestLifetimeScope
        {
            get
            {
                // Outside an HTTP request HttpContext.Current is null, so this throws a
                // NullReferenceException; Autofac's provider throws an InvalidOperationException
                // saying the HttpContext is not available.
                var items = HttpContext.Current.Items;
                var scope = items[ScopeKey] as ILifetimeScope;
                if (scope == null)
                    items[ScopeKey] = scope = Container.BeginLifetimeScope(RequestLifetimeScopeTag);
                return scope;
            }
        }

        public object GetService(Type serviceType)
        {
            return RequestLifetimeScope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return ((IEnumerable<object>)RequestLifetimeScope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).ToList();
        }

        internal static void EndRequest(HttpContext context)
        {
            var scope = context.Items[ScopeKey] as ILifetimeScope;
            if (scope != null)
            {
                context.Items.Remove(ScopeKey);
                scope.Dispose();
            }
        }
    }

    public class RequestLifetimeHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) => AutofacDependencyResolver.EndRequest(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }
    }
}
