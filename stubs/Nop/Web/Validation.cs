// Stand-in for the host platform: an action's bound models are checked by their FluentValidation
// validators, whose errors go to the model state.
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Nop.Web.Framework.Validators
{
    public class ValidatorsActionFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            foreach (var argument in context.ActionArguments.Values.Where(a => a != null))
            {
                if (context.HttpContext.RequestServices.GetService(typeof(IValidator<>).MakeGenericType(argument.GetType())) is not IValidator validator)
                    continue;
                foreach (var error in (await validator.ValidateAsync(new ValidationContext<object>(argument))).Errors)
                    context.ModelState.AddModelError(error.PropertyName, error.ErrorMessage);
            }
            await next();
        }
    }
}
