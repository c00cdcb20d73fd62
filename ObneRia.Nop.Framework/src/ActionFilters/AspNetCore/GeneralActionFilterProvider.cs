using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Framework.ActionFilters
{
    /// <summary>
    /// Adds the filter of each added factory to the actions whose controller and action names match
    /// the factory's, and the provider's own names, ignoring case; an empty name matches all.
    /// </summary>
    public class GeneralActionFilterProvider : IFilterProvider
    {
        private readonly string _controllerName;
        private readonly string _actionName;
        private readonly List<IControllerActionFilterFactory> _factories = new List<IControllerActionFilterFactory>();

        public GeneralActionFilterProvider(string controllerName, string actionName)
        {
            _controllerName = controllerName;
            _actionName = actionName;
        }

        public int Order => 0;

        public void Add(IControllerActionFilterFactory factory)
        {
            _factories.Add(factory);
        }

        private static bool Matches(string name, string value)
        {
            return string.IsNullOrEmpty(name) || string.Equals(name, value, StringComparison.OrdinalIgnoreCase);
        }

        public void OnProvidersExecuting(FilterProviderContext context)
        {
            if (context.ActionContext.ActionDescriptor is not ControllerActionDescriptor action ||
                !Matches(_controllerName, action.ControllerName) || !Matches(_actionName, action.ActionName))
            {
                return;
            }

            foreach (var factory in _factories.Where(f => Matches(f.ControllerName, action.ControllerName) && Matches(f.ActionName, action.ActionName)))
            {
                var attribute = factory.GetActionFilterAttribute();

                // The filters are asked for again on later requests; one of a type is enough.
                if (context.Results.Any(r => r.Descriptor.Filter.GetType() == attribute.GetType()))
                {
                    continue;
                }

                context.Results.Add(new FilterItem(new FilterDescriptor(attribute, FilterScope.Last), attribute));
            }
        }

        public void OnProvidersExecuted(FilterProviderContext context)
        {
        }
    }
}
