using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Framework.ActionFilters
{
    /// <summary>
    /// The one filter provider MVC knows of; it asks every provider the plugins add to it.
    /// </summary>
    public class GlobalActionFiltersProvider : IFilterProvider
    {
        public IList<IFilterProvider> Providers { get; } = new List<IFilterProvider>();

        public int Order => 0;

        public void OnProvidersExecuting(FilterProviderContext context)
        {
            foreach (var provider in Providers)
            {
                provider.OnProvidersExecuting(context);
            }
        }

        public void OnProvidersExecuted(FilterProviderContext context)
        {
            foreach (var provider in Providers)
            {
                provider.OnProvidersExecuted(context);
            }
        }
    }
}
