using System.Web.Mvc;

namespace ObneRia.Nop.Framework.ActionFilters
{
    /// <summary>
    /// Gives the action filter to run on one controller's action.
    /// </summary>
    public interface IControllerActionFilterFactory
    {
        string ControllerName { get; }

        string ActionName { get; }

        ActionFilterAttribute GetActionFilterAttribute();
    }
}
