/*
 * After the category action runs, turns off the stock price-range and specification filters in the
 * returned category model whenever any of the four plugin filters is enabled in settings.
 */
using System.Web.Mvc;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.ActionFilters
{
    public class CategoryActionFilterAttribute : ActionFilterAttribute
    {
        private NopAjaxFiltersSettings categoryDetails;

        /// <summary>
        /// Resolves the plugin settings from the engine container on first access and caches them
        /// in the field for later calls on this attribute instance.
        /// </summary>
        private NopAjaxFiltersSettings CategoryDetails
        {
            get
            {
                if (this.categoryDetails == null)
                {
                    this.categoryDetails = EngineContext.Current.Resolve<IConfigurationProvider<NopAjaxFiltersSettings>>().Settings;
                }

                return this.categoryDetails;
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (this.CategoryDetails.EnableAttributesFilter || this.CategoryDetails.EnableManufacturersFilter || this.CategoryDetails.EnablePriceRangeFilter || this.CategoryDetails.EnableSpecificationsFilter)
            {
                var viewResult = filterContext.Result as ViewResult;
                // Redirects, JSON and other non-view results pass through unchanged.
                if (viewResult == null)
                {
                    return;
                }

                var model = viewResult.Model as CategoryModel;

                if (model != null)
                {
                    // Only these two built-in filters are switched off; the rest of the paging
                    // context is left as is.
                    model.PagingFilteringContext.PriceRangeFilter.Enabled = false;
                    model.PagingFilteringContext.SpecificationFilter.Enabled = false;
                }
            }
        }
    }
}
