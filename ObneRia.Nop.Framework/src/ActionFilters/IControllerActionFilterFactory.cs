using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Framework.ActionFilters
{
    /// <summary>
    /// Names the controller and action a filter is attached to; an empty name matches every one.
    /// </summary>
    public interface IControllerActionFilterFactory
    {
        string ControllerName { get; }

        string ActionName { get; }

        ActionFilterAttribute GetActionFilterAttribute();
    }
}
