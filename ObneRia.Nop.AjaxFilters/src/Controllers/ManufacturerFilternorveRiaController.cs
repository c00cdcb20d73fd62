/*
 * Renders the manufacturer filter for a category as a child action. The filter model is built by
 * the custom manufacturer service and cached per category and working language, so later renders
 * reuse it. A model whose CategoryId is 0 produces no output at all; otherwise the model goes to
 * the manufacturer filter partial view.
 */
using System.Web.Mvc;

using Nop.Core;
using Nop.Core.Caching;

using ObneRia.Nop.AjaxFilters.Cache;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.Models.ManufacturerFilter;
using ObneRia.Nop.Services.Catalog;

namespace ObneRia.Nop.AjaxFilters.Controllers
{
    /// <summary>
    /// Controller for the category manufacturer filter.
    /// </summary>
    public class ManufacturerFilternorveRiaController : Controller
    {
        #region Fields

        private IManufacturerServicenorveRia manufacturerServicenorveRia;

        private NopAjaxFiltersSettings nopAjaxFiltersSettings;

        private ICacheManager cacheManager;

        private IWorkContext workContext;

        #endregion

        #region Property

        /// <summary>
        /// Private wrappers over the injected fields. The constructor sets them once and the action
        /// reads them.
        /// </summary>
        private IManufacturerServicenorveRia ManufacturerService
        {
            get
            {
                return this.manufacturerServicenorveRia;
            }
            set
            {
                this.manufacturerServicenorveRia = value;
            }
        }

        private NopAjaxFiltersSettings Settings
        {
            get
            {
                return this.nopAjaxFiltersSettings;
            }
            set
            {
                this.nopAjaxFiltersSettings = value;
            }
        }

        private ICacheManager CacheManager
        {
            get
            {
                return this.cacheManager;
            }
            set
            {
                this.cacheManager = value;
            }
        }

        private IWorkContext WorkContext
        {
            get
            {
                return this.workContext;
            }
            set
            {
                this.workContext = value;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturerFilternorveRiaController"/> class.
        /// </summary>
        /// <param name="manufacturerServicenorveRia">The manufacturer service.</param>
        /// <param name="nopAjaxFiltersSettings">The nop ajax filters settings.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="workContext">The work context.</param>
        public ManufacturerFilternorveRiaController(
            IManufacturerServicenorveRia manufacturerServicenorveRia,
            NopAjaxFiltersSettings nopAjaxFiltersSettings,
            ICacheManager cacheManager,
            IWorkContext workContext)
        {
            this.ManufacturerService = manufacturerServicenorveRia;
            this.Settings = nopAjaxFiltersSettings;
            this.CacheManager = cacheManager;
            this.WorkContext = workContext;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the manufacturer filter.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <returns>PartialView with the <see cref="ManufacturerFilterModelnorveRia"/>.</returns>
        [ChildActionOnly]
        public ActionResult GetManufacturerFilter(int categoryId)
        {

            // The working language id is part of the key, so each language gets its own cached
            // model for the same category.
            var cacheKey = string.Format(
                                        NopAjaxFiltersModelCacheEventConsumer.NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_MODEL_KEY, 
                                        categoryId, 
                                        this.WorkContext.WorkingLanguage.Id);

            // The model is built only when the key has no cached value.
            var model = this.CacheManager.Get(cacheKey, () =>
                this.ManufacturerService.PrepareManufacturerFiltersModel(categoryId));

            // A CategoryId of 0 on the model means nothing should be shown, so an empty result is
            // returned and no markup is rendered.
            if (model.CategoryId == 0)
            {
                return new EmptyResult();
            }

            return PartialView("Public.Controller/ManufacturerFilternorveRia.PartialView", model);
        }
        #endregion
    }
}
