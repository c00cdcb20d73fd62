/*
 * Holds the action filter factories given to a provider and selects those that match the
 * provider's controller and action names. The provider forwards each added factory to its own
 * container, which keeps them in the order they were added. GetGeneralActionFilters then filters
 * that list, treating a null or empty name on the container's side as a wildcard.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Framework.ActionFilters
{
    public partial class GeneralActionFilterProvider
    {
        /// <summary>
        /// The factories added to this provider.
        /// </summary>
        private readonly GeneralActionFiltersContainer GeneralActionFiltersContainer;

        public GeneralActionFilterProvider()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Empty names leave the provider unbound; otherwise only factories of that controller and
        /// action are used.
        /// </summary>
        public GeneralActionFilterProvider(string controllerName, string actionName)
        {
            this.GeneralActionFiltersContainer = new GeneralActionFiltersContainer(controllerName, actionName);
        }

        public void Add(IControllerActionFilterFactory controllerActionFilterFactory)
        {
            this.GeneralActionFiltersContainer.Add(controllerActionFilterFactory);
        }
    }

    public class GeneralActionFiltersContainer
    {
        private readonly string _controllerName;
        private readonly string _actionName;
        private readonly List<IControllerActionFilterFactory> _factories = new List<IControllerActionFilterFactory>();

        public GeneralActionFiltersContainer(string controllerName, string actionName)
        {
            _controllerName = controllerName;
            _actionName = actionName;
        }

        public void Add(IControllerActionFilterFactory controllerActionFilterFactory)
        {
            _factories.Add(controllerActionFilterFactory);
        }

        public IEnumerable<IControllerActionFilterFactory> GetGeneralActionFilters()
        {
            // Names are compared case-sensitively; for example, a container made with ("Catalog",
            // "") returns every factory whose ControllerName is "Catalog", whatever its action,
            // but not one named "catalog". The result is lazy, so it reflects the factories added
            // before it is enumerated, and a factory added twice comes out twice.
            return _factories.Where(f => (string.IsNullOrEmpty(_controllerName) || f.ControllerName == _controllerName) &&
                                         (string.IsNullOrEmpty(_actionName) || f.ActionName == _actionName));
        }
    }
}
