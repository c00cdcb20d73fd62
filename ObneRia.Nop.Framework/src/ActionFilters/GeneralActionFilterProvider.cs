using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ObneRia.Nop.Framework.ActionFilters
{
    /// <summary>
    /// This action filter provider add general action filter for each action that is provided from general action filters container.
    /// </summary>
    public partial class GeneralActionFilterProvider : IFilterProvider
    {
        /// <summary>
        /// Yields last-scope filters, order 0, for registered entries whose controller and action
        /// names match exactly. The comparison is case-sensitive.
        /// </summary>
        public IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            if (!GeneralActionFiltersContainer.GetGeneralActionFilters().Any())
            {
                yield break;
            }
            foreach (var generalActionFilterProvider in GeneralActionFiltersContainer.GetGeneralActionFilters())
            {
                // Throws if the route data has no controller value.
                if (generalActionFilterProvider.ControllerName == controllerContext.RouteData.Values["controller"].ToString() &&
                    generalActionFilterProvider.ActionName == actionDescriptor.ActionName)
                    yield return new Filter(generalActionFilterProvider.GetActionFilterAttribute(), FilterScope.Last, 0);
            }
        }
    }
}
