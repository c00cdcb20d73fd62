// Stand-in for the older host's web application: its own registrations. A controller is made anew
// for each action, child actions included (one instance can't execute twice).
using System.Linq;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace NopLegacy.Web
{
    public class HostDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterControllers(typeFinder.GetAssemblies().ToArray());
        }

        public int Order
        {
            get { return 1000; }
        }
    }
}
