// Stand-in for the host platform: model validation helpers and the form-button action parameter.
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Nop.Web.Framework.Validators
{
    public static class ValidatorExtensions
    {
        /// <summary>The message is the awaited text, a localized resource.</summary>
        public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Task<string> message) =>
            rule.WithMessage(message.GetAwaiter().GetResult());
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Sets the action's bool parameter to whether the form holds the named button.</summary>
    public class ParameterBasedOnFormNameAttribute : ActionFilterAttribute
    {
        private readonly string _formKeyName;
        private readonly string _actionParameterName;

        public ParameterBasedOnFormNameAttribute(string formKeyName, string actionParameterName)
        {
            _formKeyName = formKeyName;
            _actionParameterName = actionParameterName;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var request = context.HttpContext.Request;
            context.ActionArguments[_actionParameterName] = request.HasFormContentType && request.Form.Keys.Any(k => k.Equals(_formKeyName, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
