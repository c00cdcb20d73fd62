/*
 * After an action runs, this looks for a view result and, if roll-over is enabled, has the
 * roll-over service prepare pictures for every item in the view model's Products member. The
 * service is resolved from the engine container on first use and then cached in this attribute
 * instance.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.RollOver;

namespace ObneRia.Nop.Framework.ActionFilters.ThemesActionFilters
{
    public class ModelWithProductsActionFilterAttribute : ActionFilterAttribute
    {
        #region Fields

        private IRollOverService _rollOverService;

        #endregion

        /// <summary>
        /// The service is resolved on first access and the same instance is reused afterwards.
        /// </summary>
        internal IRollOverService RollOverService
        {
            get
            {
                if (_rollOverService == null)
                {
                    _rollOverService = EngineContext.Current.Resolve<IRollOverService>();
                }

                return _rollOverService;
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            EngineContext.Current.Resolve<IRollOverService>();
            var viewResult = filterContext.Result as ViewResult;

            if (viewResult != null)
            {
                if (RollOverService.IsRollOverEnabled())
                {
                    // Products is bound at run time, so the model must expose an enumerable
                    // Products member.
                    dynamic model = viewResult.Model;

                    if (model != null)
                    {
                        foreach (var item in model.Products)
                        {
                            RollOverService.PrepareProductPictures(item);
                        }
                    }
                }
            }

            base.OnActionExecuted(filterContext);
        }
    }
}
